/*
 * Extends the student picker for adding students to a class: it shows the class name and lets the
 * teacher open a search view whose confirmed result becomes a new row.
 */
using System.Linq;
using ALVERIX.UI.Screens.TeacherSearch.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.UI.Screens.TeachersTool.StudentManager {
    
    public class SelectStudentsToClassList : SelectStudentsList {
        [SerializeField] TextMeshProUGUI _classNameLabel = default;

        [SerializeField] Button _findStudentButton;
        [SerializeField] StudentSearchView _studentSearchView;
        /// <summary>
        /// Subscribes in Start and unsubscribes in OnDestroy, so these handlers last for the
        /// object's lifetime rather than its enabled periods.
        /// </summary>
        void Start() {
            _findStudentButton.onClick.AddListener(OnFindStudentButtonPressed);
            _studentSearchView.OnStudentConfirm += OnFindStudent;
        }

        public void Init(string className) {
            _classNameLabel.text = className;
        }
        
        void OnFindStudentButtonPressed() {
            _studentSearchView.gameObject.SetActive(true);
        }

        void OnFindStudent(MelvoRio.CantWaitToLearn.User.Models.ProfileInfo student) {
            // Skips students whose id is already listed, so repeated searches never duplicate a
            // row; the search view closes in both cases.
            if (Items.Any(item => item.StudentId == student.UserId) == false) {
                Add(student.UserId, student.Name, student.AvatarId, student.Age);
            }
            
            _studentSearchView.gameObject.SetActive(false);
        }
        void OnDestroy() {
            _findStudentButton.onClick.RemoveListener(OnFindStudentButtonPressed);
            _studentSearchView.OnStudentConfirm -= OnFindStudent;
        }
    }
}
