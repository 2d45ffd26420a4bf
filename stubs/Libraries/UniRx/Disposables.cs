// Stand-in for UniRx's disposables: CompositeDisposable, Disposable, and the AddTo extensions.
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = new ActionDisposable(null);
        public static IDisposable Create(Action onDispose) => new ActionDisposable(onDispose);

        private sealed class ActionDisposable : IDisposable
        {
            private Action action;
            public ActionDisposable(Action action) { this.action = action; }
            public void Dispose() => System.Threading.Interlocked.Exchange(ref action, null)?.Invoke();
        }
    }

    // Holds disposables and disposes them together; what is added after Dispose is disposed at once.
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        private readonly List<IDisposable> items = new List<IDisposable>();
        private bool disposed;

        public CompositeDisposable() { }
        public CompositeDisposable(params IDisposable[] disposables) { foreach (var d in disposables) Add(d); }
        public CompositeDisposable(IEnumerable<IDisposable> disposables) { foreach (var d in disposables) Add(d); }

        public int Count { get { lock (items) return items.Count; } }
        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            lock (items)
            {
                if (!disposed) { items.Add(item); return; }
            }
            item.Dispose();
        }

        // Removes and disposes the item, as UniRx does.
        public bool Remove(IDisposable item)
        {
            bool removed;
            lock (items) removed = !disposed && items.Remove(item);
            if (removed) item.Dispose();
            return removed;
        }

        // Disposes the current items; the composite stays usable.
        public void Clear()
        {
            IDisposable[] current;
            lock (items) { current = items.ToArray(); items.Clear(); }
            foreach (var d in current) d.Dispose();
        }

        public void Dispose()
        {
            lock (items)
            {
                if (disposed) return;
                disposed = true;
            }
            Clear();
        }

        public bool Contains(IDisposable item) { lock (items) return items.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { lock (items) items.CopyTo(array, arrayIndex); }
        public IEnumerator<IDisposable> GetEnumerator() { lock (items) return ((IEnumerable<IDisposable>)items.ToArray()).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (container == null) throw new ArgumentNullException(nameof(container));
            container.Add(disposable);
            return disposable;
        }

        // Disposes when the GameObject is destroyed (at once if it is already).
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            ObservableDestroyTrigger.GetOrAdd(gameObject).AddDisposableOnDestroy(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (gameObjectComponent == null) { disposable.Dispose(); return disposable; }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }
    }
}
