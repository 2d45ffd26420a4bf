using System;
using System.Collections.Generic;
using System.Linq;
using BetterUnityDropdown;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using UnityEngine;

namespace ALVERIX.UI.Screens.TeachersTool.Header
{
    /// <summary>
    /// Header with a dropdown of the teacher's classes; picking one makes it the active class.
    /// </summary>
    public class ClassHeader : TeachersToolHeader
    {
        [SerializeField] protected BetterDropdown _dropdown;

        protected readonly List<ClassDTO> _classes = new List<ClassDTO>();

        public event Action<ClassDTO> ClassChanged;

        public ClassDTO ActiveClass { get; private set; }

        public override void Init()
        {
            base.Init();
            _dropdown.OnValueChanged += OnDropdownValueChanged;
        }

        /// <summary>
        /// Refills the dropdown and raises ClassChanged for the active class: the previous one
        /// while it is still listed, else the first.
        /// </summary>
        public void SetClasses(IEnumerable<ClassDTO> classes)
        {
            var previousId = ActiveClass?.ClassId;
            var list = classes.ToList();
            _classes.Clear();
            _classes.AddRange(list);
            _dropdown.ClearAll();
            ActiveClass = null;
            foreach (var classInfo in _classes)
            {
                _dropdown.Add(CreateItem(classInfo));
            }

            if (_classes.Count == 0) return;
            var index = Math.Max(0, _classes.FindIndex(c => c.ClassId == previousId));
            _dropdown.Select(index);
        }

        protected virtual DropdownItemData CreateItem(ClassDTO classInfo)
            => new DropdownItemData(classInfo.Name, classInfo.ClassId);

        private void OnDropdownValueChanged(int index)
        {
            ActiveClass = _classes[index];
            ClassChanged?.Invoke(ActiveClass);
        }
    }
}
