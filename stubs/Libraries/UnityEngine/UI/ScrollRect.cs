// Stand-in for Unity UI's ScrollRect: content and viewport, normalized positions computed from their stored
// rectangles, onValueChanged raised in LateUpdate when the content moved (as Unity does), velocity kept.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, ICanvasElement, ILayoutElement, ILayoutGroup
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        private RectTransform contentRect;
        private ScrollRectEvent changed = new ScrollRectEvent();
        private Vector2 prevPosition;
        private bool dragging;
        private Vector2 dragStartPointer, dragStartContent;

        public RectTransform content { get => contentRect; set => contentRect = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get => changed; set => changed = value; }

        protected RectTransform viewRect => transform as RectTransform;

        // The view's and the content's rectangles, in the view's local space.
        private Bounds ViewBounds { get { var r = viewRect.rect; return new Bounds(r.center, r.size); } }

        private Bounds ContentBounds
        {
            get
            {
                if (contentRect == null) return new Bounds();
                var corners = new Vector3[4];
                contentRect.GetWorldCorners(corners);
                var b = new Bounds(viewRect.InverseTransformPoint(corners[0]), Vector3.zero);
                for (int i = 1; i < 4; i++) b.Encapsulate(viewRect.InverseTransformPoint(corners[i]));
                return b;
            }
        }

        private float GetNormalized(int axis)
        {
            var view = ViewBounds; var c = ContentBounds;
            if (c.size[axis] <= view.size[axis] || Mathf.Approximately(c.size[axis], view.size[axis]))
                return view.min[axis] > c.min[axis] ? 1 : 0;
            return (view.min[axis] - c.min[axis]) / (c.size[axis] - view.size[axis]);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (contentRect == null) return;
            var view = ViewBounds; var c = ContentBounds;
            float hidden = c.size[axis] - view.size[axis];
            float contentMin = view.min[axis] - value * hidden;
            var local = contentRect.localPosition;
            float target = local[axis] + contentMin - c.min[axis];
            if (Mathf.Abs(local[axis] - target) > 0.01f)
            {
                local[axis] = target;
                contentRect.localPosition = local;
                velocity = new Vector2(axis == 0 ? 0 : velocity.x, axis == 1 ? 0 : velocity.y);
            }
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalizedPosition(value, 1); }
        private void SetHorizontalNormalizedPosition(float value) => SetNormalizedPosition(value, 0);
        private void SetVerticalNormalizedPosition(float value) => SetNormalizedPosition(value, 1);

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (contentRect == null) return;
            if (!horizontal) position.x = contentRect.anchoredPosition.x;
            if (!vertical) position.y = contentRect.anchoredPosition.y;
            contentRect.anchoredPosition = position;
        }

        protected override void OnEnable() { if (contentRect != null) prevPosition = contentRect.anchoredPosition; }

        protected virtual void LateUpdate()
        {
            if (contentRect == null) return;
            // Velocity is never taken from dragging here, so inertia only carries on a velocity
            // set from outside; Unity's LateUpdate measures it from the content's movement while a
            // drag is in progress.
            if (!dragging && inertia && velocity != Vector2.zero)
            {
                float dt = Time.unscaledDeltaTime;
                var v = velocity;
                v *= Mathf.Pow(decelerationRate, dt);
                if (Mathf.Abs(v.x) < 1) v.x = 0;
                if (Mathf.Abs(v.y) < 1) v.y = 0;
                velocity = v;
                SetContentAnchoredPosition(contentRect.anchoredPosition + v * dt);
            }
            // Only Clamped content is pushed back into view; Unity's Elastic mode also springs
            // out-of-bounds content back over time, which this stub does not do.
            if (movementType == MovementType.Clamped) ClampContent();
            if (contentRect.anchoredPosition != prevPosition)
            {
                prevPosition = contentRect.anchoredPosition;
                changed.Invoke(normalizedPosition);
            }
        }

        private void ClampContent()
        {
            var view = ViewBounds; var c = ContentBounds;
            var offset = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                if (c.size[axis] <= view.size[axis]) continue;
                if (c.min[axis] > view.min[axis]) offset[axis] = view.min[axis] - c.min[axis];
                else if (c.max[axis] < view.max[axis]) offset[axis] = view.max[axis] - c.max[axis];
            }
            if (offset != Vector2.zero) contentRect.anchoredPosition += offset;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (contentRect == null || !IsActive()) return;
            dragging = true;
            dragStartPointer = eventData.position;
            dragStartContent = contentRect.anchoredPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || contentRect == null) return;
            // The raw screen offset of the pointer moves the content; Unity maps the pointer into
            // the view's local space, ignores non-left buttons and damps overshoot in Elastic
            // mode.
            SetContentAnchoredPosition(dragStartContent + (eventData.position - dragStartPointer));
        }

        public virtual void OnEndDrag(PointerEventData eventData) => dragging = false;

        public virtual void OnScroll(PointerEventData data)
        {
            if (contentRect == null || !IsActive()) return;
            var delta = data.scrollDelta;
            delta.y *= -1;
            if (vertical && !horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0; }
            if (horizontal && !vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0; }
            SetContentAnchoredPosition(contentRect.anchoredPosition + delta * scrollSensitivity);
        }

        /// <summary>
        /// Empty here; Unity's ScrollRect uses Rebuild to refresh its bounds and scrollbars after
        /// layout.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => -1;
        public virtual float preferredWidth => -1;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => -1;
        public virtual float preferredHeight => -1;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => -1;
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }
}
