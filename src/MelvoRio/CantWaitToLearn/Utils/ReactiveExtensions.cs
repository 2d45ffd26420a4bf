/*
 * Turn a reactive property, dictionary or collection into one change stream of object, so callers
 * can watch different reactive containers the same way.
 */
using System;
using UniRx;

namespace MelvoRio.CantWaitToLearn.Utils
{
    /// <summary>
    /// Streams that emit the changed reactive value itself on every change after subscription
    /// (the current value of a property is not emitted).
    /// </summary>
    public static class ReactiveExtensions
    {
        public static IObservable<object> ObserveAnyChange<T>(this IReadOnlyReactiveProperty<T> property)
        {
            // Skip(1) drops the value a ReactiveProperty sends to each new subscriber at once.
            return property.Skip(1).Select(_ => (object)property);
        }

        public static IObservable<object> ObserveAnyChange<TKey, TValue>(this ReactiveDictionary<TKey, TValue> dictionary)
        {
            // ObserveReset already emits Unit, so only the other streams need AsUnitObservable
            // before the merge.
            return Observable.Merge(
                    dictionary.ObserveAdd().AsUnitObservable(),
                    dictionary.ObserveRemove().AsUnitObservable(),
                    dictionary.ObserveReplace().AsUnitObservable(),
                    dictionary.ObserveReset())
                .Select(_ => (object)dictionary);
        }

        public static IObservable<object> ObserveAnyChange<T>(this ReactiveCollection<T> collection)
        {
            // Unlike the dictionary version, a collection also reports moves.
            return Observable.Merge(
                    collection.ObserveAdd().AsUnitObservable(),
                    collection.ObserveRemove().AsUnitObservable(),
                    collection.ObserveReplace().AsUnitObservable(),
                    collection.ObserveMove().AsUnitObservable(),
                    collection.ObserveReset())
                .Select(_ => (object)collection);
        }
    }
}
