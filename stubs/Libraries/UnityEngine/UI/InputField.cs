// Stand-in for Unity UI's InputField and Dropdown: text kept with the content type's character validation and
// the character limit, events raised as Unity raises them; SimulateTyping and SimulateSelect do what a user's
// typing (then leaving the field) and picking a dropdown item do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Character validation and typing shared by InputField and TMP_InputField (Unity's rules: ASCII letters
    // for Alphanumeric and e-mail, any letter for names).
    public enum InputValidationKind { None, Integer, Decimal, Alphanumeric, Name, EmailAddress, Digit }

    public static class InputValidation
    {
        private const string EmailSpecials = "!#$%&'*+-/=?^_`{|}~";

        public static char Validate(InputValidationKind kind, string text, int pos, char ch)
        {
            if (kind == InputValidationKind.None) return ch;
            bool digit = ch >= '0' && ch <= '9';
            bool ascii = ch >= 'a' && ch <= 'z' || ch >= 'A' && ch <= 'Z';
            switch (kind)
            {
                case InputValidationKind.Digit: return digit ? ch : '\0';
                case InputValidationKind.Integer:
                    if (digit) return pos == 0 && text.Length > 0 && text[0] == '-' ? '\0' : ch;
                    return ch == '-' && pos == 0 && !text.Contains('-') ? ch : '\0';
                case InputValidationKind.Decimal:
                    if (digit) return pos == 0 && text.Length > 0 && text[0] == '-' ? '\0' : ch;
                    if (ch == '-' && pos == 0 && !text.Contains('-')) return ch;
                    if ((ch == '.' || ch == ',') && !text.Contains('.') && !text.Contains(',')) return ch;
                    return '\0';
                case InputValidationKind.Alphanumeric: return digit || ascii ? ch : '\0';
                case InputValidationKind.Name:
                    if (char.IsLetter(ch))
                    {
                        bool startOfWord = pos == 0 || text[pos - 1] == ' ';
                        return startOfWord ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                    }
                    if (ch == '\'' ) return pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'' && !text.Contains('\'') ? ch : '\0';
                    if (ch == ' ') return pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'' ? ch : '\0';
                    return '\0';
                case InputValidationKind.EmailAddress:
                    if (digit || ascii || EmailSpecials.IndexOf(ch) >= 0) return ch;
                    if (ch == '@') return text.IndexOf('@') == -1 ? ch : '\0';
                    if (ch == '.') return pos > 0 && text[pos - 1] != '.' ? ch : '\0';
                    return '\0';
            }
            return ch;
        }

        // Text as the field would hold it after the given characters were entered one by one.
        public static string Filter(string value, InputValidationKind kind, int characterLimit, bool singleLine, Func<string, int, char, char> custom)
        {
            value = (value ?? "").Replace("\0", "");
            if (singleLine) value = value.Replace("\r", "").Replace("\n", "").Replace("\t", "");
            if (kind == InputValidationKind.None && custom == null)
                return characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
            var sb = new System.Text.StringBuilder();
            foreach (var ch in value)
            {
                if (characterLimit > 0 && sb.Length >= characterLimit) break;
                var current = sb.ToString();
                char c = custom != null ? custom(current, current.Length, ch) : Validate(kind, current, current.Length, ch);
                if (c != '\0') sb.Append(c);
            }
            return sb.ToString();
        }

        // Sets content to value as the field would hold it (validation is the field's own enum, matched to
        // InputValidationKind by name; others validate nothing); true when it changed.
        internal static bool Set(ref string content, string value, Enum validation, int characterLimit, bool singleLine, Func<string, int, char, char> custom)
        {
            Enum.TryParse(validation.ToString(), out InputValidationKind kind);
            var v = Filter(value, kind, characterLimit, singleLine, custom);
            if (v == content) return false;
            content = v;
            return true;
        }

        // A user's keys: the field's text is replaced one character at a time through set (each change is
        // validated and raises onValueChanged); an empty input clears it.
        internal static void Type(string input, Func<string> current, Action<string> set)
        {
            if ((input ?? "").Length == 0) set("");
            var typed = "";
            foreach (var ch in input ?? "")
            {
                typed += ch;
                set(typed);
                typed = current();
            }
        }

        // Whether a real tap could reach the object: active, and no enabled CanvasGroup above blocks raycasts.
        public static bool Reachable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public class InputField : Selectable, IUpdateSelectedHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ISubmitHandler, ICanvasElement, ILayoutElement
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        private string content = "";
        private ContentType kind;
        private CharacterValidation validation;
        private int limit;
        private Text label;
        private Graphic placeholderGraphic;
        private SubmitEvent submitted = new SubmitEvent();
        private EndEditEvent ended = new EndEditEvent();
        private OnChangeEvent changed = new OnChangeEvent();
        private bool focused;

        public Text textComponent { get => label; set { label = value; UpdateLabel(); } }
        public SubmitEvent onSubmit { get => submitted; set => submitted = value; }
        public EndEditEvent onEndEdit { get => ended; set => ended = value; }
        public OnChangeEvent onValueChanged { get => changed; set => changed = value; }
        public OnValidateInput onValidateInput { get; set; }
        public int characterLimit { get => limit; set { limit = Math.Max(0, value); UpdateLabel(); } }
        public LineType lineType { get; set; }
        public InputType inputType { get; set; }
        public bool readOnly { get; set; }
        public bool shouldActivateOnSelect { get; set; } = true;
        public char asteriskChar { get; set; } = '*';

        public ContentType contentType
        {
            get => kind;
            set
            {
                kind = value;
                validation = value switch
                {
                    ContentType.IntegerNumber or ContentType.Pin => CharacterValidation.Integer,
                    ContentType.DecimalNumber => CharacterValidation.Decimal,
                    ContentType.Alphanumeric => CharacterValidation.Alphanumeric,
                    ContentType.Name => CharacterValidation.Name,
                    ContentType.EmailAddress => CharacterValidation.EmailAddress,
                    ContentType.Custom => validation,
                    _ => CharacterValidation.None,
                };
                if (value != ContentType.Custom && value != ContentType.Standard && value != ContentType.Autocorrected) lineType = LineType.SingleLine;
                inputType = value == ContentType.Password || value == ContentType.Pin ? InputType.Password : value == ContentType.Autocorrected ? InputType.AutoCorrect : InputType.Standard;
                UpdateLabel();
            }
        }

        public string text { get => content; set => SetText(value, true); }

        protected virtual void SetText(string value, bool sendCallback)
        {
            if (!InputValidation.Set(ref content, value, validation, limit, lineType == LineType.SingleLine,
                onValidateInput == null ? null : (t, i, c) => onValidateInput(t, i, c))) return;
            UpdateLabel();
            if (sendCallback) changed.Invoke(content);
        }

        private void UpdateLabel()
        {
            if (label != null) label.text = inputType == InputType.Password ? new string(asteriskChar, content.Length) : content;
            if (placeholderGraphic != null) placeholderGraphic.enabled = content.Length == 0;
        }

        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
        protected override void OnDisable() { focused = false; base.OnDisable(); }

        public void ActivateInputField() { if (IsActive() && IsInteractable()) focused = true; }

        public void DeactivateInputField()
        {
            if (!focused) return;
            focused = false;
            ended.Invoke(content);
        }

        // A user's typing: focus, replace the text char by char (each key raises onValueChanged), then leave
        // the field with Enter (onEndEdit, then onSubmit). Returns false when the field can't take input.
        public bool SimulateTyping(string input, bool submit = true)
        {
            if (!IsActive() || !IsInteractable() || !InputValidation.Reachable(gameObject)) return false;
            Select();
            ActivateInputField();
            if (!readOnly) InputValidation.Type(input, () => content, v => SetText(v, true));
            DeactivateInputField();
            if (submit) submitted.Invoke(content);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
            return true;
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); if (shouldActivateOnSelect) ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable() && !focused) ActivateInputField(); }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => label != null ? label.preferredWidth : 0;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => label != null ? label.preferredHeight : 0;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 1;
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        [Serializable]
        public class OptionDataList : ICloneableStandIn
        {
            public OptionDataList() { options = new List<OptionData>(); }
            public List<OptionData> options { get; set; }
            object ICloneableStandIn.CloneForCopy() => new OptionDataList { options = options.Select(o => new OptionData(o.text, o.image)).ToList() };
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        private OptionDataList list = new OptionDataList();
        private DropdownEvent changed = new DropdownEvent();
        private int current;
        private bool expanded;
        private Graphic placeholderGraphic;

        public RectTransform template { get; set; }
        public List<OptionData> options { get => list.options; set { list.options = value ?? new List<OptionData>(); RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => changed; set => changed = value; }
        public bool IsExpanded => expanded;

        public int value { get => current; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool sendCallback)
        {
            if (input == current || options.Count == 0) return;
            current = Mathf.Clamp(input, placeholderGraphic != null ? -1 : 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) changed.Invoke(current);
        }

        public void RefreshShownValue()
        {
            if (placeholderGraphic != null) placeholderGraphic.enabled = options.Count == 0 || current == -1;
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { this.options.AddRange(options.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { this.options.AddRange(options.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); current = placeholderGraphic != null ? -1 : 0; RefreshShownValue(); }

        public void Show() { if (IsActive() && IsInteractable()) expanded = true; }
        public void Hide() => expanded = false;

        // A user's opening the list and picking the item at index. Returns false when it can't be picked.
        public bool SimulateSelect(int index)
        {
            if (!IsActive() || !IsInteractable() || !InputValidation.Reachable(gameObject) || index < 0 || index >= options.Count) return false;
            Show();
            value = index;
            Hide();
            return true;
        }

        protected override void Start() { base.Start(); RefreshShownValue(); }
        protected override void OnDisable() { expanded = false; base.OnDisable(); }
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();
    }
}
