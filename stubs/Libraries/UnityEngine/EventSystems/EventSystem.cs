// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem (selection), event data, the handler
// interfaces, ExecuteEvents (sends an event to an object's handlers, or to the first parent that has one),
// raycasters and input modules (no pointer device: the player's commands send the events).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
        protected virtual void Reset() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasGroupChanged() { }
    }

    public class BaseEventData
    {
        private readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance, index;
        public Vector2 screenPosition;
        public bool isValid => module != null && gameObject != null;
        public void Clear() { this = default; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerClick { get; set; }
        public GameObject pointerPress { get => pressed; set { if (pressed != value) { lastPress = pressed; pressed = value; } } }
        private GameObject pressed;
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
        public override string ToString() => $"pointer {pointerId} at {position} press={pointerPress?.name}";
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (!(data is T t)) throw new ArgumentException($"Invalid type: {data?.GetType()} passed to event expecting {typeof(T)}");
            return t;
        }

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        // The components of the object that handle T and are active and enabled.
        private static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (var c in go.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
                if (eventData != null && eventData.used) break;
            }
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private static EventSystem fallback;
        private GameObject selected;
        private bool selecting;

        static EventSystem()
        {
            EngineLoop.ResetHooks += () => { systems.Clear(); fallback = null; };
        }

        // Unity's current is the enabled EventSystem of the scenes; when no scene has one, the stand-in gives
        // one kept outside every scene (so it shows in no tree), so that selection still works.
        public static EventSystem current
        {
            get
            {
                var live = systems.LastOrDefault(s => s != null && s.isActiveAndEnabled);
                if (live != null) return live;
                if (fallback == null) fallback = GameObject.CreatePrefabTemplate("EventSystem").AddComponent<EventSystem>();
                return fallback;
            }
            set { if (value != null) { systems.Remove(value); systems.Add(value); } }
        }

        public GameObject firstSelectedGameObject { get; set; }
        public GameObject currentSelectedGameObject => selected != null ? selected : null;
        public GameObject lastSelectedGameObject { get; private set; }
        public bool alreadySelecting => selecting;

        protected override void OnEnable() { systems.Remove(this); systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        protected override void Start()
        {
            if (firstSelectedGameObject != null && selected == null) SetSelectedGameObject(firstSelectedGameObject);
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting) { Debug.LogError("Attempting to select " + selected?.name + " while already selecting an object."); return; }
            selecting = true;
            try
            {
                if (selected == this.selected) return;
                var previous = this.selected;
                if (previous != null) ExecuteEvents.Execute(previous, pointer, ExecuteEvents.deselectHandler);
                this.selected = selected;
                if (previous != null) lastSelectedGameObject = previous;
                if (selected != null) ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            finally { selecting = false; }
        }

        public override string ToString() => "EventSystem selected=" + currentSelectedGameObject?.name;
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        /// <summary>
        /// A plain BaseInput made with new and never attached to a GameObject. Unity's input
        /// property instead finds a BaseInput component on the module's object, or adds one there,
        /// unless an override is set.
        /// </summary>
        public BaseInput input { get; } = new BaseInput();
    }

    public class BaseInput : UIBehaviour
    {
        /// <summary>
        /// Fixed values in this stub: the mouse is always reported at (0,0) and no touches exist,
        /// unlike Unity's BaseInput, which passes on Input.mousePosition and Input.touchCount.
        /// </summary>
        public virtual Vector2 mousePosition => Vector2.zero;
        public virtual int touchCount => 0;
    }

    public abstract class PointerInputModule : BaseInputModule
    {
    }

    /// <summary>
    /// Empty body: this module reads no device and sends no events, unlike Unity's
    /// StandaloneInputModule, which turns mouse, touch and keyboard input into pointer, navigation
    /// and submit events every frame.
    /// </summary>
    public class StandaloneInputModule : PointerInputModule
    {
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
    }
}
