/*
 * Before-and-after star counts of one exercise, which UpdateStars returns and publishes.
 */
namespace MelvoRio.CantWaitToLearn.Score
{
    public class ScoreUpdateResult
    {
        public string ExerciseId;
        public int PreviousStars;
        public int Stars;
        public bool IsImproved => Stars > PreviousStars;
    }
}
