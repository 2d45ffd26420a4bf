// Stand-in for UniRx's ReactiveProperty<T> (with IReactiveProperty<T>, IReadOnlyReactiveProperty<T>):
// a value that notifies its subscribers when it changes, and gives its current value on subscribe.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    // Newtonsoft.Json writes it as {"Value": ...} and reads it back through Value.
    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        private T value;
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        private bool disposed;

        private bool hasValue;

        // A property made without a value publishes nothing on subscribe until one is set, as in UniRx.
        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { value = initialValue; hasValue = true; }

        protected virtual IEqualityComparer<T> EqualityComparer => EqualityComparer<T>.Default;

        public T Value
        {
            get => value;
            set
            {
                if (hasValue && EqualityComparer.Equals(this.value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public bool HasValue => hasValue;

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            hasValue = true;
            if (disposed) return;
            foreach (var o in Snapshot()) o.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            if (disposed) { observer.OnCompleted(); return Disposable.Empty; }
            lock (observers) observers.Add(observer);
            if (hasValue) observer.OnNext(value);
            return Disposable.Create(() => { lock (observers) observers.Remove(observer); });
        }

        private IObserver<T>[] Snapshot() { lock (observers) return observers.ToArray(); }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            var current = Snapshot();
            lock (observers) observers.Clear();
            foreach (var o in current) o.OnCompleted();
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }
}
