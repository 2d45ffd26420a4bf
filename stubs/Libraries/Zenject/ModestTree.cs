// Stand-in for the ModestTree helpers that ship with Zenject (the extension methods the code calls).
using System.Collections.Generic;

namespace ModestTree
{
    public static class LinqExtensions
    {
        // Index of the first element equal to item, or -1.
        public static int IndexOf<T>(this IList<T> list, T item)
        {
            var cmp = EqualityComparer<T>.Default;
            for (int i = 0; i < list.Count; i++)
                if (cmp.Equals(list[i], item)) return i;
            return -1;
        }
    }
}
