/*
 * Extends a dropdown option so that dashboard item data shows a delete-class button wired to the
 * item's DeleteClassAction, and hides that button when the action is null.
 */
using BetterUnityDropdown;
using ALVERIX.UI.Screens.TeachersTool.Header;
using UnityEngine;
using UnityEngine.UI;

public class DashboardDropdownOption : OptionScript
{
    [SerializeField] private Button _deleteClassButton;

    public override void Init(int id, DropdownItemData data)
    {
        base.Init(id, data);
        if (data is DashboardDropdownItemData dashboardData)
        {
            var isDeleteClassVisible = dashboardData.DeleteClassAction != null;
            if (isDeleteClassVisible)
            {
                _deleteClassButton.onClick.AddListener(dashboardData.DeleteClassAction);
            }
            _deleteClassButton.gameObject.SetActive(isDeleteClassVisible);
        }
        else
        {
            // Any other data type is logged as an error and leaves the delete button's visibility
            // and listeners as they were.
            Debug.LogError(new MissingReferenceException("Wrong data type."));
        }
    }
}
