/*
 * Character animation states; each name is also the Animator trigger name.
 */
namespace MelvoRio.CantWaitToLearn.Interactions.Shared.Feedback
{
    public enum CharacterAnim
    {
        Idle,
        Talk,
        Happy,
        Sad,
        Bounce,
    }
}
