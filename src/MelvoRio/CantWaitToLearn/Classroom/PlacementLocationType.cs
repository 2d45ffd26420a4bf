/*
 * Placement location kinds; Building, with value 1, is the only member.
 */
namespace MelvoRio.CantWaitToLearn.Classroom
{
    public enum PlacementLocationType
    {
        Building = 1
    }
}
