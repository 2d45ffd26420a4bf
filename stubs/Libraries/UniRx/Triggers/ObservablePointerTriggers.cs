// Stand-in for UniRx.Triggers' pointer triggers (OnPointerClick/Down/UpAsObservable): a component added
// on demand that implements the EventSystems handler and emits the PointerEventData it receives.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>
    /// UniRx's ObservableTriggerBase also offers AwakeAsObservable, StartAsObservable and
    /// OnDestroyAsObservable. This base has none of them; in OnDestroy it only completes the
    /// derived trigger's stream.
    /// </summary>
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        private void OnDestroy() => RaiseOnCompletedOnDestroy();
        protected abstract void RaiseOnCompletedOnDestroy();

        internal static T GetOrAdd<T>(GameObject gameObject) where T : Component =>
            gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
    }

    [DisallowMultipleComponent]
    public class ObservablePointerClickTrigger : ObservableTriggerBase, IPointerClickHandler
    {
        private Subject<PointerEventData> onPointerClick;
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) => onPointerClick?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerClickAsObservable() => onPointerClick ??= new Subject<PointerEventData>();
        protected override void RaiseOnCompletedOnDestroy() => onPointerClick?.OnCompleted();
    }

    [DisallowMultipleComponent]
    public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
    {
        private Subject<PointerEventData> onPointerDown;
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => onPointerDown?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerDownAsObservable() => onPointerDown ??= new Subject<PointerEventData>();
        protected override void RaiseOnCompletedOnDestroy() => onPointerDown?.OnCompleted();
    }

    [DisallowMultipleComponent]
    public class ObservablePointerUpTrigger : ObservableTriggerBase, IPointerUpHandler
    {
        private Subject<PointerEventData> onPointerUp;
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) => onPointerUp?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerUpAsObservable() => onPointerUp ??= new Subject<PointerEventData>();
        protected override void RaiseOnCompletedOnDestroy() => onPointerUp?.OnCompleted();
    }

    public static partial class ObservableTriggerExtensions
    {
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component) =>
            component == null || component.gameObject == null ? Observable.Empty<PointerEventData>()
                : ObservableTriggerBase.GetOrAdd<ObservablePointerClickTrigger>(component.gameObject).OnPointerClickAsObservable();

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component) =>
            component == null || component.gameObject == null ? Observable.Empty<PointerEventData>()
                : ObservableTriggerBase.GetOrAdd<ObservablePointerDownTrigger>(component.gameObject).OnPointerDownAsObservable();

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this UIBehaviour component) =>
            component == null || component.gameObject == null ? Observable.Empty<PointerEventData>()
                : ObservableTriggerBase.GetOrAdd<ObservablePointerUpTrigger>(component.gameObject).OnPointerUpAsObservable();
    }
}
