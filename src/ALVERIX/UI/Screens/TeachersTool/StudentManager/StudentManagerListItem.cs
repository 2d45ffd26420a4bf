/*
 * Represents one student in the class manager, with modes that swap which controls are visible.
 * Delete mode swaps the add-task button for the delete button, and choose mode hides the add-task
 * button and handle to show a selection toggle. Delete clicks are raised as DeleteClicked carrying
 * the student's id.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.UI.Screens.TeachersTool.StudentManager {
    
    public class StudentManagerListItem : ListViewItem {
        [SerializeField] TextMeshProUGUI _studentName;
        [SerializeField] Button _addTask;
        [SerializeField] Button _deleteStudent;
        [SerializeField] GameObject _imgBurger;

        public event Action<string> DeleteClicked;
        public override string SearchKey => _studentName.text;
        public string StudentId { get; private set; }
        
        public void Init(string studentId, string studentName) {
            StudentId = studentId;
            _studentName.text = studentName;
            // The listener is removed again in OnDestroy.
            _deleteStudent.onClick.AddListener(OnDeleteButtonClicked);
        }

        public void SetDeleteMode(bool isDeleteMode) {
            _addTask.gameObject.SetActive(!isDeleteMode);
            // Both mode setters change _addTask, so the most recent call decides whether it is
            // shown.
            _deleteStudent.gameObject.SetActive(isDeleteMode);
        }
        
        public void SetChooseMode(bool isChooseMode) {
            _imgBurger.SetActive(!isChooseMode);
            _addTask.gameObject.SetActive(!isChooseMode);
            Toggle.gameObject.SetActive(isChooseMode);
            // Every change of choose mode also clears the selection.
            Toggle.isOn = false;
        }

        void OnDeleteButtonClicked() {
            DeleteClicked?.Invoke(StudentId);
        }

        void OnDestroy() {
            _deleteStudent.onClick.RemoveListener(OnDeleteButtonClicked);
        }
    }
}
