using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Overworld
{
    /// <summary>
    /// The marker of a point of interest's exercise: open or done, with its score.
    /// </summary>
    public class ExerciseStateView : MonoBehaviour
    {
        public bool IsUnlocked { get; private set; }
        public float Score { get; private set; }

        public void SetState(bool isUnlocked, float score, bool animate = false)
        {
            IsUnlocked = isUnlocked;
            Score = score;
        }
    }
}
