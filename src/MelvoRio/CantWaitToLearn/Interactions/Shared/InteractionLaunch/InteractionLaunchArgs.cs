/*
 * Immutable arguments for one interaction launch. The launcher binds them into the scene, and the
 * attempt controller adds BonusLives to the data's lives.
 */
namespace MelvoRio.CantWaitToLearn.Interactions.Shared.InteractionLaunch
{
    public class InteractionLaunchArgs
    {
        public string InteractionId { get; }
        public bool IsFirstInteraction { get; }
        public int BonusLives { get; }
        public bool IsAssessment { get; }

        public InteractionLaunchArgs(string interactionId, bool isFirstInteraction, int bonusLives, bool isAssessment)
        {
            InteractionId = interactionId;
            IsFirstInteraction = isFirstInteraction;
            BonusLives = bonusLives;
            IsAssessment = isAssessment;
        }
    }
}
