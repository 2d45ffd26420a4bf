/*
 * Character roles with fixed values: Zombie 0, Narrator 1, Boss 2.
 */
namespace MelvoRio.CantWaitToLearn.Character
{
    public enum CharacterType
    {
        Zombie = 0,
        Narrator = 1,
        Boss = 2
    }
}
