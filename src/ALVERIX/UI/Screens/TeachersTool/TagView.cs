using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.UI.Screens.TeachersTool
{
    /// <summary>
    /// One navigation tag of the dashboard; clicking it raises Clicked with its id.
    /// </summary>
    public class TagView : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private TextMeshProUGUI _label;

        public event Action<string> Clicked;

        public Button Button => _button;
        public string Id { get; private set; }

        public void Init(string id, string text)
        {
            Id = id;
            _label.text = text;
            _button.onClick.AddListener(() => Clicked?.Invoke(Id));
        }
    }
}
