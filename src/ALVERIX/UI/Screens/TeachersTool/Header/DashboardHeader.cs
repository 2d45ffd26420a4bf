/*
 * Adds class management to the class header. Init sets the dropdown's option template and wires
 * the create-class button. Each dropdown item carries a delete action that raises
 * DeleteClassClicked with its class. RemoveClass rebuilds the list through SetClasses. If the
 * removed class was active, the first remaining class becomes active; otherwise the active one
 * stays. ClassChanged fires either way while any class remains.
 */
using System;
using System.Linq;
using BetterUnityDropdown;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.UI.Screens.TeachersTool.Header
{
    /// <summary>
    /// Dashboard header: the class dropdown with a delete button per class, and the create-class
    /// button.
    /// </summary>
    public class DashboardHeader : ClassHeader
    {
        [SerializeField] private Button _createClassButton;
        [SerializeField] private DashboardDropdownOption _optionPrefab;

        public event Action CreateClassClicked;
        public event Action<ClassDTO> DeleteClassClicked;

        public GameObject Dropdown => _dropdown.gameObject;

        public override void Init()
        {
            // The base wires the sidebar button and the dropdown's value handler; this runs first.
            base.Init();
            _dropdown.OptionTemplate = _optionPrefab;
            _createClassButton.onClick.AddListener(() => CreateClassClicked?.Invoke());
        }

        public void RemoveClass(string classId)
        {
            // Example: classes A, B, C with B active. Removing B selects A; removing C keeps B.
            SetClasses(_classes.Where(c => c.ClassId != classId).ToList());
        }

        /// <summary>
        /// Each item's action captures its own class, so the delete button reports the row clicked.
        /// </summary>
        protected override DropdownItemData CreateItem(ClassDTO classInfo)
            => new DashboardDropdownItemData(classInfo.Name, classInfo.ClassId)
            {
                DeleteClassAction = () => DeleteClassClicked?.Invoke(classInfo)
            };
    }
}
