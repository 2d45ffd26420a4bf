// Stand-in for Unity UI's InputField and Dropdown: text kept on one line, events raised as Unity raises them;
// SimulateTyping and SimulateSelect do what a user's typing (then leaving the field) and picking a dropdown
// item do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // What InputField and TMP_InputField share: their text, a user's typing into it, and whether a tap can reach
    // a field (or a dropdown).
    public static class InputValidation
    {
        // Sets content to value as a single-line field keeps it; true when it changed.
        internal static bool Set(ref string content, string value)
        {
            value = (value ?? "").Replace("\0", "").Replace("\r", "").Replace("\n", "").Replace("\t", "");
            if (value == content) return false;
            content = value;
            return true;
        }

        // A user's keys: the text is replaced one character at a time through set (each change raises the
        // field's onValueChanged); an empty input clears it.
        internal static void Type(string input, Action<string> set)
        {
            input ??= "";
            if (input.Length == 0) set("");
            for (int i = 1; i <= input.Length; i++) set(input.Substring(0, i));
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

    public class InputField : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ILayoutElement
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        private string content = "";
        private SubmitEvent submitted = new SubmitEvent();
        private EndEditEvent ended = new EndEditEvent();
        private OnChangeEvent changed = new OnChangeEvent();
        private bool focused;

        public SubmitEvent onSubmit { get => submitted; set => submitted = value; }
        public EndEditEvent onEndEdit { get => ended; set => ended = value; }
        public OnChangeEvent onValueChanged { get => changed; set => changed = value; }

        public string text { get => content; set { if (InputValidation.Set(ref content, value)) changed.Invoke(content); } }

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
            InputValidation.Type(input, v => text = v);
            DeactivateInputField();
            if (submit) submitted.Invoke(content);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
            return true;
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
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

    public class Dropdown : Selectable, IPointerClickHandler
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

        private void Set(int input, bool sendCallback)
        {
            if (input == current || options.Count == 0) return;
            current = Mathf.Clamp(input, 0, options.Count - 1);
            if (sendCallback) changed.Invoke(current);
        }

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
