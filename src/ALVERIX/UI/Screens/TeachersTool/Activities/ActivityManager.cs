/*
 * Adds figure rows under this object. Each AddText adds a localized label copy, then a value copy,
 * as consecutive children. Both are recorded so Clear can destroy them together.
 */
using System.Collections.Generic;
using Polyglot;
using TMPro;
using UnityEngine;

namespace ALVERIX.UI.Screens.TeachersTool.Activities
{
    /// <summary>
    /// List of activity figures: a localized label and its value per row.
    /// </summary>
    public class ActivityManager : MonoBehaviour
    {
        [SerializeField] private LocalizedTextMeshProUGUI _labelPrefab;
        [SerializeField] private TextMeshProUGUI _valuePrefab;

        private readonly List<GameObject> _rows = new List<GameObject>();

        public void Clear()
        {
            // Destroys each recorded label and value object.
            _rows.ForEach(Destroy);
            _rows.Clear();
        }

        public void AddText(string key, string value)
        {
            var label = Instantiate(_labelPrefab, transform);
            // Sets the localization key; the label then shows that key's translation.
            label.Key = key;
            var valueText = Instantiate(_valuePrefab, transform);
            valueText.text = value;
            _rows.Add(label.gameObject);
            _rows.Add(valueText.gameObject);
        }
    }
}
