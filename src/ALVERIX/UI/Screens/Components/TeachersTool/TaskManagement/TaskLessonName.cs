/*
 * A label that shows one lesson name by handing a localization key to its localized text.
 */
using Polyglot;
using TMPro;
using UnityEngine;

namespace ALVERIX.UI.Screens.Components.TeachersTool.TaskManagement
{
    public class TaskLessonName : MonoBehaviour
    {
        [SerializeField] private LocalizedTextMeshProUGUI _localizedName;

        public void SetLocalizedKey(string key)
        {
            _localizedName.Key = key;
        }
    }
}
