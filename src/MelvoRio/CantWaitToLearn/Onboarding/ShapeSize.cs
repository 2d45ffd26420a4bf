/*
 * Two shape sizes: Small is 0 and Large is 1.
 */
namespace MelvoRio.CantWaitToLearn.Onboarding
{
    public enum ShapeSize
    {
        Small = 0,
        Large = 1,
    }
}
