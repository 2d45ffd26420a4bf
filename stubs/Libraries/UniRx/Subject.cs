// Stand-in for UniRx's ISubject<T> and Subject<T>, over System.Reactive's Subject<T>.
using System;

namespace UniRx
{
    public interface ISubject<T> : IObserver<T>, IObservable<T> { }

    /// <summary>
    /// UniRx's Subject&lt;T&gt; also has a HasObservers property; this one has none.
    /// </summary>
    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }
}
