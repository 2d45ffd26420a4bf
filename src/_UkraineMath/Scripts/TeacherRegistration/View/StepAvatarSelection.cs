/*
 * Avatar step: container selections enable Next, and Next re-checks that an avatar is chosen
 * before storing its id in the teacher form and moving to the age step. Errors go to the
 * controller's shared error panel rather than a field hint.
 */
using _UkraineMath.Scripts.StudentRegistration.View.Avatar;
using _UkraineMath.Scripts.TeacherRegistration.View;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherRegistration.View
{
    public class StepAvatarSelection : TeacherRegistrationStep
    {
        public Button Next;

        [SerializeField] private AvatarContainer _avatarContainer;

        public override void Initialize(Registration.Controller.RegistrationProcessController manager)
        {
            base.Initialize(manager);
            _avatarContainer.Initialize();
            // Next stays disabled until OnAvatarSelected reports a non-null view.
            Next.interactable = false;
        }

        private void OnNextClicked()
        {
            if (NotValid()) return;

            Manager.TeacherForm.AvatarId = _avatarContainer.selectedAvatar.GetAvatarId();
            Manager.OnOptionSelected(Manager._stepAge);
        }

        public bool NotValid()
        {
            // On failure, all collected messages are passed to the error panel, not just the
            // first.
            var result = InputValidator.IsNotNull(_avatarContainer.selectedAvatar, "Please choose avatar").Result();
            if (!result.IsValid)
            {
                Manager.ShowErrorPanel(result.ErrorMessages);
                return true;
            }

            Manager.HideErrorPanel();
            return false;
        }

        private void Awake()
        {
            Next.onClick.AddListener(OnNextClicked);
            _avatarContainer.AvatarSelected += OnAvatarSelected;
        }

        /// <summary>
        /// Unsubscribes so the container's event no longer calls into a destroyed step.
        /// </summary>
        private void OnDestroy()
        {
            Next.onClick.RemoveListener(OnNextClicked);
            _avatarContainer.AvatarSelected -= OnAvatarSelected;
        }

        private void OnAvatarSelected(AvatarItemView view)
        {
            Next.interactable = view != null;
        }
    }
}
