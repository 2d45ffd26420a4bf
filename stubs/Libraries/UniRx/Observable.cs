// Stand-in for UniRx's Observable (factories, frame and time operators, Subscribe), in namespace UniRx as
// the code imports them. The time-based ones are System.Reactive's, run on Scheduler.MainThread (the
// player's virtual time) unless given another scheduler. The core operators are in Operators.cs.
using System;
using System.Reactive.Concurrency;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // Factories (the synchronous ones are plain: they emit at once, on the subscriber's thread)
        public static IObservable<T> Return<T>(T value) => Create<T>(o => { o.OnNext(value); o.OnCompleted(); return Disposable.Empty; });
        public static IObservable<T> Empty<T>() => Create<T>(o => { o.OnCompleted(); return Disposable.Empty; });

        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, Scheduler.MainThread);

        // Emits 0, 1, 2... once a frame (after Update), from the frame after the subscription. A handler
        // that throws ends it (the exception is logged), as with UniRx's frame loop.
        public static IObservable<long> EveryUpdate() => Create<long>(observer =>
        {
            long count = 0;
            IDisposable registration = null;
            registration = UniRxLoop.EveryFrame(() =>
            {
                try { observer.OnNext(count++); }
                catch { registration?.Dispose(); throw; }
            });
            return registration;
        });

        // Ends the sequence when the object is destroyed.
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target) =>
            source.TakeUntil(Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(target));
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) =>
            source.TakeUntil(Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(target));

        // Time, on virtual time by default
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, Scheduler.MainThread);
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler) => Rx.Delay(source, dueTime, scheduler);
        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval) => Rx.Sample(source, interval, Scheduler.MainThread);
    }

    // Subscribe overloads, as UniRx has them in its own namespace. System.Reactive has the same ones in
    // namespace System: each one here ends in an optional parameter that no caller passes, so where both
    // namespaces are imported C# prefers System's (no ambiguity), and where only UniRx is, these are used.
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, NotPassed _ = null) =>
            System.ObservableExtensions.Subscribe(source);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, NotPassed _ = null) =>
            System.ObservableExtensions.Subscribe(source, onNext);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, NotPassed _ = null) =>
            System.ObservableExtensions.Subscribe(source, onNext, onError);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted, NotPassed _ = null) =>
            System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted, NotPassed _ = null) =>
            System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
    }

    // The type of the never-passed parameter above.
    public sealed class NotPassed { private NotPassed() { } }
}
