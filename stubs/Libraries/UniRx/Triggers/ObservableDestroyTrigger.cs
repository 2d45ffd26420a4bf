// Stand-in for UniRx.Triggers' ObservableDestroyTrigger and OnDestroyAsObservable: a component that
// tells when its GameObject is destroyed (by OnDestroy, or by a frame sweep for objects never awoken).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    [DisallowMultipleComponent]
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        /// <summary>
        /// UniRx's trigger keeps no such set and relies on OnDestroy alone, which Unity calls only
        /// on objects that were once active. So a GameObject destroyed without ever being active
        /// never reports there. Here each trigger stays tracked until ForceRaiseOnDestroy removes
        /// it.
        /// </summary>
        private static readonly HashSet<ObservableDestroyTrigger> live = new HashSet<ObservableDestroyTrigger>(ReferenceEqualityComparer.Instance);
        private bool calledDestroy;
        private Subject<Unit> onDestroy;
        private CompositeDisposable disposablesOnDestroy;

        internal static ObservableDestroyTrigger GetOrAdd(GameObject gameObject)
        {
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            UniRxLoop.EnsureInstalled();
            if (!trigger.calledDestroy) live.Add(trigger);
            return trigger;
        }

        // Objects destroyed without OnDestroy (never active) are caught here, once a frame.
        internal static void Sweep()
        {
            if (live.Count == 0) return;
            List<ObservableDestroyTrigger> gone = null;
            foreach (var t in live)
                if (t == null) (gone ??= new List<ObservableDestroyTrigger>()).Add(t);
            if (gone == null) return;
            foreach (var t in gone) t.ForceRaiseOnDestroy();
        }

        internal static void ResetAll() => live.Clear();

        private void OnDestroy() => ForceRaiseOnDestroy();

        public void ForceRaiseOnDestroy()
        {
            live.Remove(this);
            if (calledDestroy) return;
            calledDestroy = true;
            disposablesOnDestroy?.Dispose();
            onDestroy?.OnNext(Unit.Default);
            onDestroy?.OnCompleted();
        }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (calledDestroy) { disposable.Dispose(); return; }
            (disposablesOnDestroy ??= new CompositeDisposable()).Add(disposable);
        }

        // Emits once when destroyed; at once if it already is.
        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || calledDestroy) return Observable.Return(Unit.Default);
            return onDestroy ??= new Subject<Unit>();
        }
    }

    public static partial class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Return(Unit.Default);
            return ObservableDestroyTrigger.GetOrAdd(gameObject).OnDestroyAsObservable();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Return(Unit.Default);
            return OnDestroyAsObservable(component.gameObject);
        }
    }
}
