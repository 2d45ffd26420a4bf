// Stand-in for Sirenix.Utilities (Odin's helper extensions): ForEach over any sequence.
using System;
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        // Runs the action on each item in order and returns the sequence, as Odin's ForEach does.
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
            return source;
        }

        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            int i = 0;
            foreach (var item in source) action(item, i++);
            return source;
        }
    }
}
