/*
 * Avatar step: Next stays disabled until the avatar container reports a non-null selection. Next
 * then stores the chosen avatar id and advances to the study program step. After advancing it
 * requests the parental gate, unless SkipParentalGate was set, in which case the flag is cleared
 * and the gate is skipped this once.
 */
using _UkraineMath.Scripts.Registration.Controller;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.StudentRegistration.View.Avatar;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.StudentRegistration.View {
    public class StepAvatarSelection : StudentRegistrationStep {
        public Button Next;
        public bool SkipParentalGate { get; set; }
        [SerializeField] private AvatarContainer _avatarContainer;

        public override void Initialize(RegistrationProcessController manager) {
            base.Initialize(manager);
            _avatarContainer.Initialize();
            // Next starts disabled on every Initialize and is enabled again only through
            // OnAvatarSelected.
            Next.interactable = false;
        }

        private void OnNextClicked() {
            if (NotValid()) {
                return;
            }

            Manager.StudentForm.AvatarId = _avatarContainer.selectedAvatar.GetAvatarId();
            Manager.OnOptionSelected(Manager._stepSelectStudyProgramm);
            
            if (SkipParentalGate) {
                SkipParentalGate = false;
                return;
            }
            
            // Requested after OnOptionSelected, so the gate appears once the step change has been
            // issued.
            Manager.ShowParentalGate(true);
        }

        public bool NotValid() {
            var result = InputValidator
                        .IsNotNull(_avatarContainer.selectedAvatar, "Please choose avatar")
                        .Result();

            if (!result.IsValid) {
                // Unlike the text steps, failures here go to the manager's shared error panel
                // rather than an inline hint.
                Manager.ShowErrorPanel(result.ErrorMessages);
                return true;
            }

            Manager.HideErrorPanel();
            return false;
        }

        private void Awake() {
            Next.onClick.AddListener(OnNextClicked);
            _avatarContainer.AvatarSelected += OnAvatarSelected;
        }

        private void OnDestroy() {
            Next.onClick.RemoveListener(OnNextClicked);
            _avatarContainer.AvatarSelected -= OnAvatarSelected;
        }

        private void OnAvatarSelected(AvatarItemView view) {
            Next.interactable = view != null;
        }
    }
}
