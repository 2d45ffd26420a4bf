/*
 * Enumerates three escort character types, numbered 0 to 2 in declared order.
 */
namespace ALVERIX.Tutorial
{
    public enum EscortCharacterType
    {
        Male,
        Female,
        Sophia,
    }
}
