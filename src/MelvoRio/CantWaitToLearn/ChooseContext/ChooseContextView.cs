/*
 * Start-screen view that wires the student and teacher buttons to the registration flows of
 * ChooseContextController. Each click plays the click sound and then starts its flow without
 * awaiting it.
 */
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Audio;
using Zenject;

namespace MelvoRio.CantWaitToLearn.ChooseContext
{
    public class ChooseContextView : MonoBehaviour
    {
        [SerializeField]
        private Button _studentButton;

        [SerializeField]
        private Button _teacherButton;

        [Inject]
        protected AudioController audioController;

        [Inject]
        protected CursorProvider          cursorProvider;

        private ChooseContextController _chooseContextController;

        /// <summary>
        /// Called from the controller's Start; it also resets the cursor to the default.
        /// </summary>
        public void Initialize(ChooseContextController chooseContextController)
        {
            _chooseContextController = chooseContextController;
            cursorProvider.SetDefaultCursor();
        }

        private void Awake()
        {
            // Listeners are added in Awake, once for the life of the component. The controller
            // reference they use arrives later, through Initialize.
            _studentButton.onClick.AddListener(OnStudentButtonClicked);
            _teacherButton.onClick.AddListener(OnTeacherButtonClicked);
        }

        private void OnStudentButtonClicked()
        {
            audioController.PlayOneShot(AudioIds.Click);

            _chooseContextController.StartRegistrationFlow().Forget();
        }

        private void OnTeacherButtonClicked()
        {
            audioController.PlayOneShot(AudioIds.Click);

            _chooseContextController.StartTeacherRegistrationFlow().Forget();
        }
    }
}
