/*
 * Maps interaction events onto the exercise character's animations and records the lives values
 * passed to SetAttempts. When no ExerciseCharacterView is bound, calls only update that state or
 * do nothing.
 */
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.Shared.Feedback
{
    /// <summary>
    /// Answers the child's actions in an interaction with the character's animation.
    /// </summary>
    public class FeedbackSystemController
    {
        /// <summary>
        /// Optional, so scenes without a character can still resolve this controller; Play then
        /// skips the animation.
        /// </summary>
        [InjectOptional] private ExerciseCharacterView character;

        public int CurrentLives { get; private set; }
        public int MaxLives { get; private set; }

        public void OnInstructionsStarted() => Play(CharacterAnim.Talk);
        public void OnInstructionsFinished() => Play(CharacterAnim.Idle);
        public void OnNoInstructions() => Play(CharacterAnim.Idle);
        public void Bounce() => Play(CharacterAnim.Bounce);

        public void GiveFeedBack(bool isCorrect) => Play(isCorrect ? CharacterAnim.Happy : CharacterAnim.Sad);

        public void SetAttempts(int currentLives, int maxLives)
        {
            CurrentLives = currentLives;
            MaxLives = maxLives;
        }

        private void Play(CharacterAnim anim)
        {
            if (character != null) character.PlayAnimation(anim);
        }
    }
}
