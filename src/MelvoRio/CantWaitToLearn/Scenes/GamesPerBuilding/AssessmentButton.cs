namespace MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding
{
    /// <summary>
    /// The game of an assessment lesson.
    /// </summary>
    public class AssessmentButton : GameButton
    {
    }
}
