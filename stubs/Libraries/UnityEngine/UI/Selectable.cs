// Stand-in for Unity UI's selectables (Selectable, Button, Toggle, ToggleGroup, Slider): state and
// events as Unity runs them; a click reaches a Button or Toggle only when it is active, enabled and
// interactable (its own flag and every CanvasGroup above it); colour tints and sprite swaps are applied to the
// target graphic.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock : IEquatable<ColorBlock>
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255), highlightedColor = new Color32(245, 245, 245, 255),
            pressedColor = new Color32(200, 200, 200, 255), selectedColor = new Color32(245, 245, 245, 255),
            disabledColor = new Color32(200, 200, 200, 128), colorMultiplier = 1f, fadeDuration = 0.1f,
        };

        public bool Equals(ColorBlock o) => normalColor == o.normalColor && highlightedColor == o.highlightedColor && pressedColor == o.pressedColor
            && selectedColor == o.selectedColor && disabledColor == o.disabledColor && colorMultiplier == o.colorMultiplier && fadeDuration == o.fadeDuration;
        public override bool Equals(object obj) => obj is ColorBlock o && Equals(o);
        public override int GetHashCode() => HashCode.Combine(normalColor, pressedColor, disabledColor, colorMultiplier);
        public static bool operator ==(ColorBlock a, ColorBlock b) => a.Equals(b);
        public static bool operator !=(ColorBlock a, ColorBlock b) => !a.Equals(b);
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    [Serializable]
    public class AnimationTriggers : ICloneableStandIn
    {
        object ICloneableStandIn.CloneForCopy() => MemberwiseClone();
        public string normalTrigger { get; set; } = "Normal";
        public string highlightedTrigger { get; set; } = "Highlighted";
        public string pressedTrigger { get; set; } = "Pressed";
        public string selectedTrigger { get; set; } = "Selected";
        public string disabledTrigger { get; set; } = "Disabled";
    }

    [Serializable]
    public struct Navigation : IEquatable<Navigation>
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
        public bool Equals(Navigation o) => mode == o.mode && selectOnUp == o.selectOnUp && selectOnDown == o.selectOnDown && selectOnLeft == o.selectOnLeft && selectOnRight == o.selectOnRight;
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        private static readonly List<Selectable> all = new List<Selectable>();
        static Selectable() { EngineLoop.ResetHooks += () => all.Clear(); }

        private bool isInteractable = true;
        private Graphic target;
        private bool targetSearched;
        private Transition selectableTransition = Transition.ColorTint;
        private ColorBlock colorBlock = ColorBlock.defaultColorBlock;
        private SpriteState sprites;
        private AnimationTriggers triggers = new AnimationTriggers();
        private Navigation nav = Navigation.defaultNavigation;
        private bool pointerInside, pointerDown, hasSelection;

        public bool interactable
        {
            get => isInteractable;
            set { if (isInteractable == value) return; isInteractable = value; if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null); OnSetProperty(); }
        }

        // Unity's scenes wire targetGraphic to the selectable's own Graphic (a Toggle's to its background child):
        // unless code set it, the stand-in takes that one, and gives a blank selectable an Image, as Unity's
        // standard controls have.
        public Graphic targetGraphic
        {
            // Unity's getter only returns the field and never adds an Image; here the search runs
            // once, so a graphic added or destroyed after the first read is not picked up.
            get
            {
                if (target == null && !targetSearched && gameObject != null)
                {
                    targetSearched = true;
                    target = GetComponent<Graphic>() ?? GetComponentInChildren<Graphic>(true) ?? gameObject.AddComponent<Image>();
                }
                return target;
            }
            set { target = value; targetSearched = true; OnSetProperty(); }
        }

        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

        // The graphic transitions apply to, without making one.
        private Graphic TransitionTarget => target != null ? target : targetSearched ? null : GetComponent<Graphic>();
        public Transition transition { get => selectableTransition; set { selectableTransition = value; OnSetProperty(); } }
        public ColorBlock colors { get => colorBlock; set { colorBlock = value; OnSetProperty(); } }
        public SpriteState spriteState { get => sprites; set { sprites = value; OnSetProperty(); } }
        public Navigation navigation { get => nav; set => nav = value; }
        public Animator animator => GetComponent<Animator>();

        // Interactable, and no enabled CanvasGroup above (up to one that ignores its parents) forbids it.
        public virtual bool IsInteractable() => isInteractable && GroupsAllowInteraction(transform);

        internal static bool GroupsAllowInteraction(Transform from)
        {
            for (var t = from; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (pointerDown) return SelectionState.Pressed;
                if (hasSelection) return SelectionState.Selected;
                if (pointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        protected override void Awake() { }
        protected override void OnEnable() { if (!all.Contains(this)) all.Add(this); DoStateTransition(currentSelectionState, true); }
        protected override void OnDisable() { all.Remove(this); InstantClearState(); }
        protected override void OnCanvasGroupChanged() => OnSetProperty();
        protected override void OnDidApplyAnimationProperties() => OnSetProperty();
        private void OnSetProperty() { if (gameObject != null && isActiveAndEnabled) DoStateTransition(currentSelectionState, false); }

        protected virtual void InstantClearState()
        {
            pointerInside = pointerDown = hasSelection = false;
            DoStateTransition(SelectionState.Normal, true);
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!isActiveAndEnabled) return;
            switch (transition)
            {
                case Transition.ColorTint:
                    var c = state switch
                    {
                        SelectionState.Highlighted => colors.highlightedColor,
                        SelectionState.Pressed => colors.pressedColor,
                        SelectionState.Selected => colors.selectedColor,
                        SelectionState.Disabled => colors.disabledColor,
                        _ => colors.normalColor,
                    };
                    TransitionTarget?.CrossFadeColor(c * colors.colorMultiplier, instant ? 0f : colors.fadeDuration, true, true);
                    break;
                case Transition.SpriteSwap:
                    if (!(TransitionTarget is Image img)) break;
                    img.overrideSprite = state switch
                    {
                        SelectionState.Highlighted => spriteState.highlightedSprite,
                        SelectionState.Pressed => spriteState.pressedSprite,
                        SelectionState.Selected => spriteState.selectedSprite,
                        SelectionState.Disabled => spriteState.disabledSprite,
                        _ => null,
                    };
                    break;
                case Transition.Animation:
                    var anim = animator;
                    if (anim == null || !anim.isActiveAndEnabled) break;
                    foreach (var t in new[] { triggers.normalTrigger, triggers.highlightedTrigger, triggers.pressedTrigger, triggers.selectedTrigger, triggers.disabledTrigger })
                        anim.ResetTrigger(t);
                    anim.SetTrigger(state switch
                    {
                        SelectionState.Highlighted => triggers.highlightedTrigger,
                        SelectionState.Pressed => triggers.pressedTrigger,
                        SelectionState.Selected => triggers.selectedTrigger,
                        SelectionState.Disabled => triggers.disabledTrigger,
                        _ => triggers.normalTrigger,
                    });
                    break;
            }
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Empty: move events leave the selection where it is, whereas Unity's Selectable selects
        /// the neighbour its navigation settings point to.
        /// </summary>
        public virtual void OnMove(AxisEventData eventData) { }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            pointerDown = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            pointerDown = false;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { pointerInside = true; DoStateTransition(currentSelectionState, false); }
        public virtual void OnPointerExit(PointerEventData eventData) { pointerInside = false; DoStateTransition(currentSelectionState, false); }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; DoStateTransition(currentSelectionState, false); }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; DoStateTransition(currentSelectionState, false); }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => clicked; set => clicked = value; }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            clicked.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
            if (!IsActive() || !IsInteractable()) return;
            // Unity then returns the button to its current state after the fade duration; here the
            // Pressed look stays until the next state change.
            DoStateTransition(SelectionState.Pressed, false);
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler, ICanvasElement
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        private bool on;
        private ToggleGroup toggleGroup;
        private ToggleEvent changed = new ToggleEvent();

        public ToggleEvent onValueChanged { get => changed; set => changed = value; }
        public ToggleGroup group { get => toggleGroup; set => SetToggleGroup(value, true); }

        public bool isOn { get => on; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(toggleGroup, false);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            base.OnDidApplyAnimationProperties();
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (toggleGroup != null) toggleGroup.UnregisterToggle(this);
            if (setMemberValue) toggleGroup = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && on && IsActive()) newGroup.NotifyToggleOn(this);
        }

        private void Set(bool value, bool sendCallback)
        {
            if (on == value) return;
            on = value;
            if (toggleGroup != null && toggleGroup.isActiveAndEnabled && IsActive())
            {
                if (on || (!toggleGroup.AnyTogglesOn() && !toggleGroup.allowSwitchOff))
                {
                    on = true;
                    toggleGroup.NotifyToggleOn(this, sendCallback);
                }
            }
            // Unity also shows or hides the toggle's checkmark graphic at this point; this stub
            // has no such graphic, so only the value and the event change.
            if (sendCallback) changed.Invoke(on);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
    }

    public class ToggleGroup : UIBehaviour
    {
        private bool switchOff;
        protected List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get => switchOff; set => switchOff = value; }

        protected override void Start() { EnsureValidState(); base.Start(); }
        protected override void OnEnable() { EnsureValidState(); base.OnEnable(); }

        private void Validate(Toggle toggle)
        {
            if (toggle == null || !m_Toggles.Contains(toggle))
                throw new ArgumentException($"Toggle {toggle} is not part of ToggleGroup {this}");
        }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            Validate(toggle);
            foreach (var t in m_Toggles.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }

        public void EnsureValidState()
        {
            m_Toggles.RemoveAll(t => t == null);
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0)
            {
                m_Toggles[0].isOn = true;
                NotifyToggleOn(m_Toggles[0]);
            }
            var active = ActiveToggles().ToList();
            if (active.Count > 1)
            {
                var first = GetFirstActiveToggle();
                foreach (var t in active) if (t != first) t.isOn = false;
            }
        }

        public bool AnyTogglesOn() => m_Toggles.Any(t => t != null && t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t != null && t.isOn).ToList();
        public Toggle GetFirstActiveToggle() => ActiveToggles().FirstOrDefault();
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler, ICanvasElement
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        private float current;
        private SliderEvent changed = new SliderEvent();

        public SliderEvent onValueChanged { get => changed; set => changed = value; }

        public virtual float value { get => current; set => Set(value); }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private float Clamp(float input)
        {
            // Always 0 to 1 here; Unity's Slider clamps to its minValue and maxValue (0 and 1 by
            // default) and rounds when wholeNumbers is set.
            return Mathf.Clamp01(input);
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = Clamp(input);
            if (current == v) return;
            current = v;
            if (sendCallback) changed.Invoke(v);
        }

        /// <summary>
        /// Empty: dragging, like a press, leaves the value as it is, whereas Unity's Slider sets it
        /// from the pointer's position along its track.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
    }
}
