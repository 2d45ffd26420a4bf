/*
 * Two enums: cutscene type, Default or Onboarding, and the hero's screen side, left or right.
 */
namespace MelvoRio.CantWaitToLearn.NarrativeCutscene.Model
{
    public enum NarrativeCutsceneType
    {
        Default,
        Onboarding,
    }

    public enum NarrativeHeroScreenPosition
    {
        Left,
        Right,
    }
}
