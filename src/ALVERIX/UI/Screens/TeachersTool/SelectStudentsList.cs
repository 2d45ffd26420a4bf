/*
 * Lists students as toggles for multi-selection and reports the chosen ids. Add creates an item,
 * fills it and subscribes OnStudentListItemSelectionChanged to its toggle, so every change
 * re-checks whether confirm may be pressed. Confirm raises StudentsSelected when at least one
 * student is on, cancel switches every toggle off, and both then hide the list. Button listeners
 * exist only while the component is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.User;

namespace ALVERIX.UI.Screens.TeachersTool {
    public class SelectStudentsList : ListView<SelectStudentsListItem> {
        [SerializeField] Button _confirmButton;
        [SerializeField] TMPro.TextMeshProUGUI _textConfirm;
        [SerializeField] Button _cancelButton;
        
        public Button ConfirmButton => _confirmButton;
        
        public override void Show() {
            // Updates the button before showing so it reflects toggles left on from earlier use.
            ValidateConfirmButton();
            base.Show();
        }

        public event Action<IEnumerable<string>> StudentsSelected;

        /// <summary>
        /// Lazy query; subscribers that iterate it later read the toggle states at that moment.
        /// </summary>
        public IEnumerable<string> SelectedStudents =>
            Items.Where(item => item.Toggle.isOn).Select(item => item.StudentId);

        public override void ClearAll() {
            foreach (var item in Items) {
                // The listener is a method group, so removing it by reference is enough before the
                // base clears the items.
                item.Toggle.onValueChanged.RemoveListener(OnStudentListItemSelectionChanged);
            }
            
            base.ClearAll();
        }
        
        public void Add(string studentId, string studentName, string avatarId, int age) {
            var item = CreateItem();

            item.Toggle.interactable = true;
            item.Init(studentId, studentName, avatarId, age);
            item.Toggle.onValueChanged.AddListener(OnStudentListItemSelectionChanged);
        }

        public void AddRange(IEnumerable<ProfileDTO> profiles) {
            foreach (var student in profiles) {
                // Maps each profile's uuid, name, avatarId and age onto one new row; duplicates
                // are not filtered here.
                Add(student.uuid, student.name, student.avatarId, student.age);
            }
        }

        public void OnCancelButtonPressed() {
            Items.ForEach(item => {
                item.Toggle.isOn = false;
            });
            
            Hide();
        }
        
        public virtual void OnConfirmButtonPressed() {
            // Nothing is raised for an empty selection, but the list hides either way.
            if (SelectedStudents.Count() > 0) {
                StudentsSelected?.Invoke(SelectedStudents);
            }
            
            Hide();
        }

        void OnStudentListItemSelectionChanged(bool isOn) {
            ValidateConfirmButton();
        }

        void ValidateConfirmButton() {
            var isButtonActive = SelectedStudents.Count() > 0;
            _confirmButton.interactable = isButtonActive;
            // Greys the label text too, so the disabled state shows on the text as well as on the
            // button.
            _textConfirm.color = isButtonActive ? Color.white : Color.grey ;
        }

        void OnEnable() {
            _confirmButton.onClick.AddListener(OnConfirmButtonPressed);
            _cancelButton.onClick.AddListener(OnCancelButtonPressed);
        }

        void OnDisable() {
            _confirmButton.onClick.RemoveListener(OnConfirmButtonPressed);
            _cancelButton.onClick.RemoveListener(OnCancelButtonPressed);
        }
    }
}
