/*
 * Starts hidden and, while its object is active, raises OnBlockedTapRX for each pointer click it
 * receives. Activate, Deactivate and DeactivateWithDelay share one pending timer, and each call
 * cancels that timer before acting, so the latest call wins.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MelvoRio.CantWaitToLearn.Exercise
{
    /// <summary>
    /// A screen-wide blocker over the interaction: while active it swallows taps and reports them.
    /// </summary>
    public class ExerciseInteractionBlockView : MonoBehaviour, IPointerClickHandler
    {
        private readonly Subject<Unit> onBlockedTap = new Subject<Unit>();
        private IDisposable pendingDeactivation;

        public IObservable<Unit> OnBlockedTapRX => onBlockedTap;
        public bool IsActive => gameObject.activeSelf;

        private void Awake()
        {
            gameObject.SetActive(false);
        }

        public void Activate()
        {
            pendingDeactivation?.Dispose();
            gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            pendingDeactivation?.Dispose();
            // Unity's null check skips the SetActive call when the component has already been
            // destroyed.
            if (this != null) gameObject.SetActive(false);
        }

        public void DeactivateWithDelay(float seconds)
        {
            pendingDeactivation?.Dispose();
            // AddTo(this) ends the timer along with the component, so a delay still in flight does
            // not fire on a destroyed object.
            pendingDeactivation = Observable.Timer(TimeSpan.FromSeconds(seconds)).Subscribe(_ => Deactivate()).AddTo(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onBlockedTap.OnNext(Unit.Default);
        }
    }
}
