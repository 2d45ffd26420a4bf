/*
 * Switches between two states under one root: the settings panel, and a confirm-exit modal shown
 * in its place. Show opens the root on the settings panel with the confirm modal hidden,
 * ShowConfirmExit swaps the two, and Hide closes both. The buttons and the modal's confirm stream
 * are exposed for a controller to wire up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.Exercise
{
    /// <summary>
    /// The exercise's settings: close, leave the exercise (asks to confirm), mute sounds and music.
    /// </summary>
    public class ExerciseSettingsModal : MonoBehaviour
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private Button leaveExerciseButton;
        [SerializeField] private Button sfxButton;
        [SerializeField] private Button musicButton;
        [SerializeField] private GameObject settingsPanel;
        [SerializeField] private ConfirmActionModal confirmExitModal;

        public Button CloseButton => closeButton;
        public Button LeaveExerciseButton => leaveExerciseButton;
        public Button SfxButton => sfxButton;
        public Button MusicButton => musicButton;
        public IObservable<bool> OnActionConfirmed => confirmExitModal.OnActionConfirmed;

        public void Show()
        {
            gameObject.SetActive(true);
            settingsPanel.SetActive(true);
            // Hiding the confirm modal here means reopening always starts on the settings panel,
            // even if the modal was closed during confirmation.
            confirmExitModal.Hide();
        }

        public void ShowConfirmExit()
        {
            settingsPanel.SetActive(false);
            confirmExitModal.Show();
        }

        public void Hide()
        {
            confirmExitModal.Hide();
            gameObject.SetActive(false);
        }
    }
}
