/*
 * Cache of Unity objects keyed by path, with get, has, set and clear.
 */
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Content
{
    public interface IContentCache<T> where T : Object
    {
        T GetContent(string path);
        bool HasContent(string path);
        void SetContent(string path, T media);
        void Clear();
    }
}
