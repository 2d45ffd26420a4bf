using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Interactions.Shared.Feedback
{
    /// <summary>
    /// The exercise's character; plays its animation states by trigger name.
    /// </summary>
    public class ExerciseCharacterView : MonoBehaviour
    {
        [SerializeField] private Animator animator;

        public CharacterAnim CurrentAnimation { get; private set; }

        public void PlayAnimation(CharacterAnim anim)
        {
            CurrentAnimation = anim;
            if (animator != null) animator.SetTrigger(anim.ToString());
        }
    }
}
