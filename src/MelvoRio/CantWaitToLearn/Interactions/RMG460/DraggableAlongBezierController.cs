/*
 * Moves a UI handle along a Bezier spline as the user drags it, and reports begin, drag, end and
 * tap events through subjects. Pressing the handle's Image starts holding. A per-frame loop then
 * polls the remembered finger, converts its screen position to canvas world space, and snaps the
 * handle to the nearest spline point after adding the finger's movement since the previous frame.
 * Lifting the finger or releasing the pointer ends the drag, and a press released within 0.2
 * seconds also counts as a tap. CurrentNormalizedT holds the handle's spline parameter for
 * listeners.
 */
using System;
using BezierSolution;
using DG.Tweening;
using Syvovo.InputUtils;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.DragAndDrop;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    public class DraggableAlongBezierController : MonoBehaviour
    {
        BezierSpline bezierSpline = null;
        Canvas canvas;
        Image dragTrigger;
        int fingerId;
        bool isHolding;

        bool inited = false;
        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Guarded so it runs once. SetBezierToDragAlong also calls it because it can be reached
        /// before Awake, for example while the object is still inactive.
        /// </summary>
        private void Init()
        {
            if(inited)
            {
                return;
            }
            dragTrigger = GetComponent<Image>();
            canvas = transform.GetComponentInParent<Canvas>();
            Subscribe();
            inited = true;
        }

        private void OnDestroy()
        {
            // Completes the drag stream so subscribers see it end, then drops the pointer
            // subscriptions. The per-frame loop is tied to this object's lifetime instead.
            OnDragEventRX.OnCompleted();
            disposables.Dispose();
        }

        public float CurrentNormalizedT { get; private set; } = 0;

        public void SetBezierToDragAlong(BezierSpline bezierSpline)
        {
            Init();
            this.bezierSpline = bezierSpline;
            previousDragPos = Vector2.zero;
            // Places the handle at the current normalized T on the new spline. CurrentNormalizedT
            // itself is not reset here.
            dragTrigger.transform.position = this.bezierSpline.GetPoint(CurrentNormalizedT);
            dragTrigger.enabled = true;
        }

        public void ForceStopHolding()
        {
            isHolding = false;
            previousDragPos = Vector2.zero;
        }

        public ISubject<DragEventType> OnDragEventRX { get; } = new Subject<DragEventType>();
        public ISubject<Unit> OnTapEventRX { get; } = new Subject<Unit>();

        private float maxDistanceForValidDrag = 300f;

        /// <summary>
        /// Vector2.zero means there is no drag sample yet, so the next held frame records a start
        /// point instead of moving the handle.
        /// </summary>
        private Vector2 previousDragPos = Vector2.zero;

        private bool isEnabled = true;

        private CompositeDisposable disposables = new CompositeDisposable();

        private void Subscribe()
        {
            // Shared through Publish().RefCount(), so the three subscribers below use one
            // pointer-down subscription. Records the press time for tap timing.
            var downRX = dragTrigger.OnPointerDownAsObservable().Select(_ => new
            {
                Time = Time.realtimeSinceStartup,
                PointerPos = TouchInputHelper.GetTouchPosition(fingerId)
            }).Publish().RefCount();

            downRX.Subscribe(x =>
            {
                // Follows the most recent touch, or uses id 0 when there are no touches, such as
                // with a mouse.
                fingerId = Input.touchCount == 0 ? 0 : Input.GetTouch(Input.touchCount - 1).fingerId;
                transform.SetAsLastSibling();
                isHolding = true;
                transform.DOKill();
                OnDragEventRX.OnNext(DragEventType.OnBegin);
            }).AddTo(disposables);

            // While holding, each frame starts, continues or ends the drag depending on whether
            // the finger is still down.
            Observable.EveryUpdate().Where(x => isHolding && isEnabled).Subscribe(x =>
            {
                if(TouchInputHelper.IsDownTouch(fingerId))
                {
                    if(previousDragPos == Vector2.zero)
                    {
                        OnBeginDrag(TouchInputHelper.GetTouchPosition(fingerId));
                    }
                    else
                    {
                        OnDrag(TouchInputHelper.GetTouchPosition(fingerId));
                    }
                }
                else
                {
                    OnDragEnd();
                }
            }).AddTo(this);

            downRX.Where(_ =>
            {
                return isEnabled;
            }).SelectMany(x =>
            {
                // Waits only for the first release after this press and yields the hold time. For
                // example, down at 10.00 s and up at 10.15 s gives 0.15, which counts as a tap.
                return dragTrigger.OnPointerUpAsObservable().Take(1).Select(_ => Time.realtimeSinceStartup - x.Time);
            }).Subscribe(duration =>
            {
                if(duration < 0.2f)
                {
                    OnTapEventRX.OnNext(Unit.Default);
                }
            }).AddTo(disposables);

            dragTrigger.OnPointerUpAsObservable().Where(x => isHolding && isEnabled).Subscribe(x =>
            {
                OnDragEnd();
            }).AddTo(disposables);
        }

        void OnBeginDrag(Vector2 position)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, position, canvas.worldCamera, out var dragPos);
            previousDragPos = canvas.transform.TransformPoint(dragPos);
        }

        void OnDrag(Vector2 position)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, position, canvas.worldCamera, out var dragPos);
            dragPos = canvas.transform.TransformPoint(dragPos);
            var movementVector = dragPos - previousDragPos;
            // Updated before the checks below, so skipped frames do not add their movement to the
            // next frame.
            previousDragPos = dragPos;

            if (!isHolding)
            {
                return;
            }

            // The frame is ignored when the pointer is more than maxDistanceForValidDrag from the
            // handle.
            if (Vector2.Distance(position, dragTrigger.transform.position) > maxDistanceForValidDrag)
            {
                return;
            }

            // Offsets the handle by the finger's world-space movement, then snaps to the nearest
            // spline point. For example, a handle at (100, 0) with movement (5, 2) looks up the
            // point nearest (105, 2) and takes its T.
            var newDragPos = bezierSpline.FindNearestPointTo(dragTrigger.transform.position + (Vector3)movementVector, out var newT);
            CurrentNormalizedT = newT;
            dragTrigger.transform.position = newDragPos;
            OnDragEventRX.OnNext(DragEventType.OnDrag);
        }

        void OnDragEnd()
        {
            isHolding = false;
            previousDragPos = Vector2.zero;
            OnDragEventRX.OnNext(DragEventType.OnEnd);
        }
    }
}
