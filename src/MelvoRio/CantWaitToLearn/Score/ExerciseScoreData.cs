namespace MelvoRio.CantWaitToLearn.Score
{
    /// <summary>
    /// A finished exercise's result, queued until the lesson map records it.
    /// </summary>
    public class ExerciseScoreData
    {
        public string ExerciseId;
        public string BuildingId;
        public string[] RewardId;
        public float Score;
        public int Stars;
        public bool IsAssessment;
    }
}
