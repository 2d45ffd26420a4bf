/*
 * Background layer slots: sky, backgrounds, clouds, foregrounds, extended foreground start and
 * end, and road start, middle and end.
 */
namespace MelvoRio.CantWaitToLearn.Grades
{
    public enum BackgroundLocationType
    {
        Sky,
        Backgrounds,
        Clouds,
        Foregrounds,
        ExtendedForegroundStart,
        ExtendedForegroundEnd,
        RoadStart,
        RoadMid,
        RoadEnd
    }
}
