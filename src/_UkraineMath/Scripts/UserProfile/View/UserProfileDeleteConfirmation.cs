/*
 * Confirmation dialog for deleting a user profile. The yes button calls the OnDeleteConfirm
 * callback that the caller assigned, and the no button only hides the dialog. SetDeleteWarningText
 * picks a localization key for the teacher or the student warning.
 */
using System;
using Polyglot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.UserProfile.View
{
    public class UserProfileDeleteConfirmation : MonoBehaviour
    {
        [SerializeField]
        private LocalizedTextMeshProUGUI _warningText;
        [SerializeField]
        private Button _yesButton;
        [SerializeField]
        private Button _noButton;

        public Action OnDeleteConfirm;

        public void SetDeleteWarningText(bool isTeacher)
        {
            // Sets the key rather than the text, so the localization component resolves the
            // wording.
            _warningText.Key = isTeacher ? "user-profile-warning-teacher" : "user-profile-warning-student";
        }
        
        private void Awake()
        {
            _yesButton.onClick.AddListener(OnYesButtonClicked);
            _noButton.onClick.AddListener(OnNoButtonClicked);
        }

        private void OnYesButtonClicked()
        {
            // Leaves the dialog active. If no callback is set, nothing happens.
            OnDeleteConfirm?.Invoke();
        }

        private void OnNoButtonClicked()
        {
            gameObject.SetActive(false);
        }
        
        private void OnDestroy()
        {
            // Removes the same listeners that Awake added.
            _yesButton.onClick.RemoveListener(OnYesButtonClicked);
            _noButton.onClick.RemoveListener(OnNoButtonClicked);
        }
    }
}
