/*
 * Filters a snapshot of rows by the input field's text. Init stores the rows and applies the
 * current text. After that, every edit filters again. Rows created after Init are not filtered
 * until Init is called again.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace ALVERIX.UI
{
    /// <summary>
    /// Shows only the rows whose search key contains the typed text, ignoring case.
    /// </summary>
    public class ListViewSearch : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _input;

        private List<ListViewItem> _items = new List<ListViewItem>();

        private void Awake()
        {
            _input.onValueChanged.AddListener(Filter);
        }

        public void Init(IEnumerable<ListViewItem> items)
        {
            _items = items.ToList();
            Filter(_input.text);
        }

        private void Filter(string text)
        {
            // Rows destroyed since Init compare equal to null and are skipped.
            foreach (var item in _items.Where(i => i != null))
            {
                // Example: with text "an", "Anna" shows and "Bob" hides. Empty text shows every
                // row. A null key counts as "", so it shows only when the text is empty.
                var visible = string.IsNullOrEmpty(text) ||
                              (item.SearchKey ?? "").IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0;
                item.gameObject.SetActive(visible);
            }
        }
    }
}
