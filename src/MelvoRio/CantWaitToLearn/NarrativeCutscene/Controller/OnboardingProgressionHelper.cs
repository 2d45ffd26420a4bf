/*
 * Three onboarding cutscene ids as constants, numbered 000 to 002, one for each named onboarding
 * point.
 */
namespace MelvoRio.CantWaitToLearn.NarrativeCutscene.Controller
{
    public static class OnboardingProgressionHelper
    {
        public const string IntroductionOnboardingAtHandOff = "cutscene-onboarding-000";
        public const string IntroductionOnboardingComplete = "cutscene-onboarding-001";
        public const string GameworldOnboardingComplete = "cutscene-onboarding-002";
    }
}
