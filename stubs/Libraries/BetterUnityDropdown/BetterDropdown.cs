// Stand-in for BetterUnityDropdown (BetterDropdown, OptionScript, DropdownItemData): a dropdown whose
// header shows the picked item's text (or the default text); opening it lists one option row per item,
// and picking a row (or Select(index) from code) raises OnValueChanged.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BetterUnityDropdown
{
    public class DropdownItemData
    {
        public string Text { get; set; }
        public string Value { get; set; }

        public DropdownItemData(string text, string value) { Text = text; Value = value; }

        public override string ToString() => Text;
    }

    // One row of an open dropdown. Clicking its Button (or Select()) picks its item.
    public class OptionScript : MonoBehaviour
    {
        public int Id { get; private set; }
        public DropdownItemData Data { get; private set; }

        public event Action<int> Clicked;

        // The row's caption: a child "Label" text, made if missing.
        public TMP_Text Label
        {
            get
            {
                var label = transform.Find("Label")?.GetComponent<TMP_Text>();
                if (label != null) return label;
                var go = new GameObject("Label");
                go.transform.SetParent(transform, false);
                return go.AddComponent<TextMeshProUGUI>();
            }
        }

        public virtual void Init(int id, DropdownItemData data)
        {
            Id = id;
            Data = data;
            Label.text = data?.Text ?? "";
            var button = GetComponent<Button>() ?? gameObject.AddComponent<Button>();
            button.onClick.RemoveListener(Select);
            button.onClick.AddListener(Select);
        }

        public void Select() => Clicked?.Invoke(Id);
    }

    public class BetterDropdown : MonoBehaviour
    {
        [SerializeField] private string defaultText = "";
        private readonly List<DropdownItemData> items = new List<DropdownItemData>();
        private readonly List<OptionScript> rows = new List<OptionScript>();

        public event Action<int> OnValueChanged;
        public event Action<bool> OnStateChanged;

        // Index of the picked item; -1 while the default text shows.
        public int Value { get; private set; } = -1;
        public bool IsOpen { get; private set; }

        // Copied for each row when the dropdown opens; a plain OptionScript row when unset.
        public OptionScript OptionTemplate { get; set; }

        // The header caption: a child "Label" text, made if missing.
        public TMP_Text Label
        {
            get
            {
                var label = transform.Find("Label")?.GetComponent<TMP_Text>();
                if (label != null) return label;
                var go = new GameObject("Label");
                go.transform.SetParent(transform, false);
                var made = go.AddComponent<TextMeshProUGUI>();
                made.text = Value >= 0 && Value < items.Count ? items[Value].Text : defaultText;
                return made;
            }
        }

        // The header is a button that opens and closes the list.
        private void OnEnable()
        {
            _ = Label;
            var button = GetComponent<Button>() ?? gameObject.AddComponent<Button>();
            button.onClick.RemoveListener(ChangeState);
            button.onClick.AddListener(ChangeState);
        }

        public void Add(DropdownItemData item)
        {
            items.Add(item ?? throw new ArgumentNullException(nameof(item)));
            if (IsOpen) BuildRows();
        }

        public void ClearAll()
        {
            items.Clear();
            DestroyRows();
            SetDefaultText();
        }

        public void SetDefaultText()
        {
            Value = -1;
            Label.text = defaultText;
        }

        // Opens the list when closed, closes it when open.
        public void ChangeState()
        {
            IsOpen = !IsOpen;
            if (IsOpen) BuildRows(); else DestroyRows();
            OnStateChanged?.Invoke(IsOpen);
        }

        // Picks the item at index, as a click on its row does: the list closes, the header shows the item,
        // and OnValueChanged fires unless the item was already the picked one.
        public void Select(int index)
        {
            if (index < 0 || index >= items.Count)
                throw new ArgumentOutOfRangeException(nameof(index), $"{name} has {items.Count} item(s)");
            if (IsOpen) ChangeState();
            if (index == Value) return;
            Value = index;
            Label.text = items[index].Text;
            OnValueChanged?.Invoke(index);
        }

        private void BuildRows()
        {
            DestroyRows();
            var list = transform.Find("Options");
            if (list == null)
            {
                var go = new GameObject("Options");
                go.transform.SetParent(transform, false);
                list = go.transform;
            }
            list.gameObject.SetActive(true);
            for (int i = 0; i < items.Count; i++)
            {
                OptionScript row;
                if (OptionTemplate != null)
                {
                    row = Instantiate(OptionTemplate, list);
                    row.gameObject.SetActive(true);
                }
                else
                {
                    var go = new GameObject("Option" + i);
                    go.transform.SetParent(list, false);
                    row = go.AddComponent<OptionScript>();
                }
                row.name = "Option" + i;
                row.Init(i, items[i]);
                row.Clicked += Select;
                rows.Add(row);
            }
        }

        private void DestroyRows()
        {
            foreach (var row in rows)
                if (row != null) { row.Clicked -= Select; Destroy(row.gameObject); }
            rows.Clear();
            var list = transform.Find("Options");
            if (list != null) list.gameObject.SetActive(false);
        }
    }
}
