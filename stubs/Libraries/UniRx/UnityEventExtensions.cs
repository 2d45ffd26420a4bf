// Stand-in for UniRx's UnityEvent.AsObservable(): each Invoke of the event is an emission.
using System;
using UnityEngine.Events;

namespace UniRx
{
    public static partial class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) => Observable.Create<Unit>(observer =>
        {
            UnityAction handler = () => observer.OnNext(Unit.Default);
            unityEvent.AddListener(handler);
            return Disposable.Create(() => unityEvent.RemoveListener(handler));
        });

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) => Observable.Create<T>(observer =>
        {
            UnityAction<T> handler = observer.OnNext;
            unityEvent.AddListener(handler);
            return Disposable.Create(() => unityEvent.RemoveListener(handler));
        });
    }
}
