using System;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.UI.Screens.TeachersTool.Header
{
    /// <summary>
    /// Top bar of a teachers' tool page, with the button that reopens the sidebar.
    /// </summary>
    public class TeachersToolHeader : MonoBehaviour
    {
        [SerializeField] private Button _showSidebarButton;

        public event Action ShowSidebarClicked;

        public Button ShowSidebarButton => _showSidebarButton;

        public virtual void Init()
        {
            _showSidebarButton.onClick.AddListener(() => ShowSidebarClicked?.Invoke());
        }
    }
}
