// Stand-in for UniRx's ReactiveDictionary<TKey, TValue>: a dictionary that reports adds, removes,
// replaces, resets and count changes as observables (with the DictionaryXxxEvent structs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public readonly struct DictionaryAddEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue Value { get; }
        public DictionaryAddEvent(TKey key, TValue value) { Key = key; Value = value; }
        public override string ToString() => $"Key:{Key} Value:{Value}";
    }

    public readonly struct DictionaryRemoveEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue Value { get; }
        public DictionaryRemoveEvent(TKey key, TValue value) { Key = key; Value = value; }
        public override string ToString() => $"Key:{Key} Value:{Value}";
    }

    public readonly struct DictionaryReplaceEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue OldValue { get; }
        public TValue NewValue { get; }
        public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue) { Key = key; OldValue = oldValue; NewValue = newValue; }
        public override string ToString() => $"Key:{Key} OldValue:{OldValue} NewValue:{NewValue}";
    }

    // Newtonsoft.Json reads and writes it as a JSON object, as any IDictionary<TKey, TValue>.
    [Serializable]
    public class ReactiveDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>, IDisposable
    {
        private readonly Dictionary<TKey, TValue> inner;
        [NonSerialized] private Subject<DictionaryAddEvent<TKey, TValue>> add;
        [NonSerialized] private Subject<DictionaryRemoveEvent<TKey, TValue>> remove;
        [NonSerialized] private Subject<DictionaryReplaceEvent<TKey, TValue>> replace;
        [NonSerialized] private Subject<Unit> reset;
        /// <summary>
        /// No method here hands out this subject, so count changes are never reported in this stub;
        /// UniRx's ReactiveDictionary reports them through ObserveCountChanged.
        /// </summary>
        [NonSerialized] private Subject<int> countChanged;
        [NonSerialized] private bool disposed;

        public ReactiveDictionary() { inner = new Dictionary<TKey, TValue>(); }
        public ReactiveDictionary(IEqualityComparer<TKey> comparer) { inner = new Dictionary<TKey, TValue>(comparer); }
        // Uses the given dictionary as its store, as UniRx does.
        public ReactiveDictionary(Dictionary<TKey, TValue> innerDictionary) { inner = innerDictionary ?? new Dictionary<TKey, TValue>(); }

        public TValue this[TKey key]
        {
            get => inner[key];
            set
            {
                if (inner.TryGetValue(key, out var old))
                {
                    inner[key] = value;
                    replace?.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, old, value));
                }
                else
                {
                    inner[key] = value;
                    add?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
                    countChanged?.OnNext(Count);
                }
            }
        }

        public int Count => inner.Count;
        public Dictionary<TKey, TValue>.ValueCollection Values => inner.Values;
        /// <summary>
        /// This stub has no public Keys property, unlike UniRx, so the keys are reached only
        /// through an IDictionary or IReadOnlyDictionary cast.
        /// </summary>
        ICollection<TKey> IDictionary<TKey, TValue>.Keys => inner.Keys;
        ICollection<TValue> IDictionary<TKey, TValue>.Values => inner.Values;
        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => inner.Keys;
        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => inner.Values;
        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            inner.Add(key, value);
            add?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
            countChanged?.OnNext(Count);
        }

        public bool Remove(TKey key)
        {
            if (!inner.TryGetValue(key, out var old)) return false;
            inner.Remove(key);
            remove?.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, old));
            countChanged?.OnNext(Count);
            return true;
        }

        public void Clear()
        {
            int before = Count;
            inner.Clear();
            reset?.OnNext(Unit.Default);
            if (before > 0) countChanged?.OnNext(Count);
        }

        public bool ContainsKey(TKey key) => inner.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => inner.TryGetValue(key, out value);
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => inner.GetEnumerator();
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => inner.GetEnumerator();

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item);
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item) && Remove(item.Key);

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() => Observe(ref add);
        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() => Observe(ref remove);
        public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace() => Observe(ref replace);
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
            Complete(ref add); Complete(ref remove); Complete(ref replace); Complete(ref reset); Complete(ref countChanged);
        }

        private static void Complete<TEvent>(ref Subject<TEvent> subject)
        {
            subject?.OnCompleted();
            subject?.Dispose();
            subject = null;
        }
    }
}
