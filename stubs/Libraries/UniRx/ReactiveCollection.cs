// Stand-in for UniRx's ReactiveCollection<T>: a list that reports adds, removes, replaces, moves,
// resets and count changes as observables (with the CollectionXxxEvent<T> structs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    public readonly struct CollectionAddEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionAddEvent(int index, T value) { Index = index; Value = value; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public readonly struct CollectionRemoveEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionRemoveEvent(int index, T value) { Index = index; Value = value; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public readonly struct CollectionReplaceEvent<T>
    {
        public int Index { get; }
        public T OldValue { get; }
        public T NewValue { get; }
        public CollectionReplaceEvent(int index, T oldValue, T newValue) { Index = index; OldValue = oldValue; NewValue = newValue; }
        public override string ToString() => $"Index:{Index} OldValue:{OldValue} NewValue:{NewValue}";
    }

    public readonly struct CollectionMoveEvent<T>
    {
        public int OldIndex { get; }
        public int NewIndex { get; }
        public T Value { get; }
        public CollectionMoveEvent(int oldIndex, int newIndex, T value) { OldIndex = oldIndex; NewIndex = newIndex; Value = value; }
        public override string ToString() => $"OldIndex:{OldIndex} NewIndex:{NewIndex} Value:{Value}";
    }

    [Serializable]
    public class ReactiveCollection<T> : Collection<T>, IDisposable
    {
        [NonSerialized] private Subject<CollectionAddEvent<T>> add;
        [NonSerialized] private Subject<CollectionRemoveEvent<T>> remove;
        [NonSerialized] private Subject<CollectionReplaceEvent<T>> replace;
        [NonSerialized] private Subject<CollectionMoveEvent<T>> move;
        [NonSerialized] private Subject<Unit> reset;
        /// <summary>
        /// No method here hands out this subject, so count changes are never reported in this stub;
        /// UniRx's ReactiveCollection reports them through ObserveCountChanged.
        /// </summary>
        [NonSerialized] private Subject<int> countChanged;
        [NonSerialized] private bool disposed;

        public ReactiveCollection() { }
        public ReactiveCollection(IEnumerable<T> collection) { foreach (var item in collection) Items.Add(item); }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            add?.OnNext(new CollectionAddEvent<T>(index, item));
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            T old = this[index];
            base.RemoveItem(index);
            remove?.OnNext(new CollectionRemoveEvent<T>(index, old));
            countChanged?.OnNext(Count);
        }

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            base.SetItem(index, item);
            replace?.OnNext(new CollectionReplaceEvent<T>(index, old, item));
        }

        protected override void ClearItems()
        {
            int before = Count;
            base.ClearItems();
            reset?.OnNext(Unit.Default);
            if (before > 0) countChanged?.OnNext(Count);
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => Observe(ref add);
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => Observe(ref remove);
        public IObservable<CollectionReplaceEvent<T>> ObserveReplace() => Observe(ref replace);
        /// <summary>
        /// This stub has no Move method and nothing sends on this subject, so the sequence emits
        /// nothing and only completes on Dispose; in UniRx, Move(oldIndex, newIndex) reports
        /// through it.
        /// </summary>
        public IObservable<CollectionMoveEvent<T>> ObserveMove() => Observe(ref move);
        public IObservable<Unit> ObserveReset() => Observe(ref reset);

        private IObservable<TEvent> Observe<TEvent>(ref Subject<TEvent> subject)
        {
            if (disposed) return Observable.Empty<TEvent>();
            return subject ??= new Subject<TEvent>();
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Complete(ref add); Complete(ref remove); Complete(ref replace);
            Complete(ref move); Complete(ref reset); Complete(ref countChanged);
        }

        private static void Complete<TEvent>(ref Subject<TEvent> subject)
        {
            subject?.OnCompleted();
            subject?.Dispose();
            subject = null;
        }
    }
}
