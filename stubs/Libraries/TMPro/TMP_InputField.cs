// Stand-in for TextMeshPro's TMP_InputField and TMP_Dropdown: text kept with the content type's character
// validation and the character limit, events raised as TextMeshPro raises them; SimulateTyping and
// SimulateSelect do what a user's typing (then Enter) and picking a dropdown item do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IUpdateSelectedHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ISubmitHandler, ICancelHandler, ICanvasElement, ILayoutElement, IScrollHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        private string content = "";
        private ContentType kind;
        private CharacterValidation validation;
        private int limit;
        private TMP_Text label;
        private Graphic placeholderGraphic;
        private SubmitEvent submitted = new SubmitEvent(), ended = new SubmitEvent();
        private OnChangeEvent changed = new OnChangeEvent();
        private SelectionEvent selected = new SelectionEvent();
        private bool focused;
        private string originalText = "";

        public TMP_Text textComponent { get => label; set { label = value; UpdateLabel(); } }
        public SubmitEvent onSubmit { get => submitted; set => submitted = value; }
        public SubmitEvent onEndEdit { get => ended; set => ended = value; }
        public OnChangeEvent onValueChanged { get => changed; set => changed = value; }
        public SelectionEvent onSelect { get => selected; set => selected = value; }
        public OnValidateInput onValidateInput { get; set; }
        public int characterLimit { get => limit; set { limit = Math.Max(0, value); UpdateLabel(); } }
        public LineType lineType { get; set; }
        public InputType inputType { get; set; }
        public bool readOnly { get; set; }
        public bool shouldActivateOnSelect { get; set; } = true;
        public bool restoreOriginalTextOnEscape { get; set; } = true;
        public char asteriskChar { get; set; } = '*';

        public ContentType contentType
        {
            get => kind;
            set
            {
                kind = value;
                validation = value switch
                {
                    ContentType.IntegerNumber => CharacterValidation.Integer,
                    ContentType.Pin => CharacterValidation.Digit,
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

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || focused) return;
            focused = true;
            originalText = content;
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!focused) return;
            focused = false;
            ended.Invoke(content);
        }

        // A user's typing: select the field (onSelect), replace the text key by key (each raises
        // onValueChanged), press Enter (onSubmit), and leave (onEndEdit, onDeselect). Returns false when the
        // field can't take input.
        public bool SimulateTyping(string input, bool submit = true)
        {
            if (!IsActive() || !IsInteractable() || !InputValidation.Reachable(gameObject)) return false;
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject);
            else ActivateInputField();
            if (!focused) ActivateInputField();
            if (!readOnly) InputValidation.Type(input, () => content, v => SetText(v, true));
            if (submit) submitted.Invoke(content);
            if (es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            DeactivateInputField();
            return true;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            selected.Invoke(content);
            if (shouldActivateOnSelect) ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable() && !focused) ActivateInputField(); }
        public virtual void OnCancel(BaseEventData eventData)
        {
            if (!focused) return;
            if (restoreOriginalTextOnEscape) SetText(originalText, true);
            DeactivateInputField();
        }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData eventData) { }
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

    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public OptionData(string text, Sprite image, Color color) { this.text = text; this.image = image; this.color = color; }
            public string text { get; set; }
            public Sprite image { get; set; }
            public Color color { get; set; } = Color.white;
        }

        [Serializable]
        public class OptionDataList : ICloneableStandIn
        {
            public OptionDataList() { options = new List<OptionData>(); }
            public List<OptionData> options { get; set; }
            object ICloneableStandIn.CloneForCopy() => new OptionDataList { options = options.Select(o => new OptionData(o.text, o.image, o.color)).ToList() };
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
