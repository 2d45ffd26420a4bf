// Stand-in for TextMeshPro's TMP_InputField and TMP_Dropdown: text kept on one line (an integer field takes digits), events raised as
// TextMeshPro raises them; SimulateTyping and SimulateSelect do what a user's typing (then Enter) and picking
// a dropdown item do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ILayoutElement
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        public enum ContentType { Standard, IntegerNumber }

        private string content = "";
        private SubmitEvent submitted = new SubmitEvent(), ended = new SubmitEvent();
        private OnChangeEvent changed = new OnChangeEvent();
        private SelectionEvent selected = new SelectionEvent();
        private bool focused;

        public SubmitEvent onSubmit { get => submitted; set => submitted = value; }
        public SubmitEvent onEndEdit { get => ended; set => ended = value; }
        public OnChangeEvent onValueChanged { get => changed; set => changed = value; }
        public SelectionEvent onSelect { get => selected; set => selected = value; }
        public char asteriskChar { get; set; } = '*';
        public ContentType contentType { get; set; }

        public string text { get => content; set { if (InputValidation.Set(ref content, value)) changed.Invoke(content); } }

        protected override void OnDisable() { focused = false; base.OnDisable(); }

        public void ActivateInputField() { if (IsActive() && IsInteractable()) focused = true; }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!focused) return;
            focused = false;
            ended.Invoke(content);
        }

        // A user's typing: select the field (onSelect), replace the text key by key (each raises
        // onValueChanged), press Enter (onSubmit), and leave (onEndEdit). Returns false when the field can't
        // take input.
        public bool SimulateTyping(string input, bool submit = true)
        {
            if (!IsActive() || !IsInteractable() || !InputValidation.Reachable(gameObject)) return false;
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject);
            if (!focused) ActivateInputField();
            // An integer field drops the keys that aren't digits or a leading minus, as its validation does.
            if (contentType == ContentType.IntegerNumber) input = new string((input ?? "").Where((c, i) => char.IsDigit(c) || c == '-' && i == 0).ToArray());
            InputValidation.Type(input, v => text = v);
            if (submit) submitted.Invoke(content);
            if (es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            DeactivateInputField();
            return true;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            selected.Invoke(content);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => 0;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => 0;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 1;
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [Serializable]
        public class OptionDataList : ICloneableStandIn
        {
            public OptionDataList() { options = new List<OptionData>(); }
            public List<OptionData> options { get; set; }
            object ICloneableStandIn.CloneForCopy() => new OptionDataList { options = options.Select(o => new OptionData(o.text)).ToList() };
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        private OptionDataList list = new OptionDataList();
        private DropdownEvent changed = new DropdownEvent();
        private int current;

        public List<OptionData> options => list.options;
        public DropdownEvent onValueChanged { get => changed; set => changed = value; }

        public int value { get => current; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool sendCallback)
        {
            if (input == current || options.Count == 0) return;
            current = Mathf.Clamp(input, 0, options.Count - 1);
            if (sendCallback) changed.Invoke(current);
        }

        public void AddOptions(List<string> options) => this.options.AddRange(options.Select(s => new OptionData(s)));
        public void ClearOptions() { options.Clear(); current = 0; }

        // A user's opening the list and picking the item at index. Returns false when it can't be picked.
        public bool SimulateSelect(int index)
        {
            if (!IsActive() || !IsInteractable() || !InputValidation.Reachable(gameObject) || index < 0 || index >= options.Count) return false;
            value = index;
            return true;
        }

        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}
