using System;
using System.Collections.Generic;

namespace IEnumerableExtensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Pairs each item with its position, starting at 0.
        /// </summary>
        public static IEnumerable<(T, int)> WithIndex<T>(this IEnumerable<T> source)
        {
            var index = 0;
            foreach (var item in source)
            {
                yield return (item, index++);
            }
        }

        /// <summary>
        /// Like Enumerable.TakeWhile; with includeLast the first item that fails the predicate is
        /// returned too.
        /// </summary>
        public static IEnumerable<T> TakeWhile<T>(this IEnumerable<T> source, Func<T, bool> predicate, bool includeLast)
        {
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    yield return item;
                    continue;
                }
                if (includeLast) yield return item;
                yield break;
            }
        }

        /// <summary>
        /// A random item, or the default value when there are none.
        /// </summary>
        public static T RandomOrDefault<T>(this IEnumerable<T> source)
        {
            var items = new List<T>(source);
            return items.Count == 0 ? default : items[UnityEngine.Random.Range(0, items.Count)];
        }
    }
}
