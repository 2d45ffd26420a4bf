/*
 * Onboarding event state: started or completed.
 */
namespace MelvoRio.CantWaitToLearn.NarrativeCutscene.Events
{
    public enum OnboardingEventState
    {
        Started,
        Completed
    }
}
