using BetterUnityDropdown;
using UnityEngine.Events;

namespace ALVERIX.UI.Screens.TeachersTool.Header
{
    /// <summary>
    /// Class entry of the dashboard dropdown; a non-null DeleteClassAction shows its delete button.
    /// </summary>
    public class DashboardDropdownItemData : DropdownItemData
    {
        public UnityAction DeleteClassAction;

        public DashboardDropdownItemData(string text, string value) : base(text, value) { }
    }
}
