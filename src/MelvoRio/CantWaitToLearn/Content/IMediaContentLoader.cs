/*
 * Loads Unity objects by path asynchronously, checks whether content exists, and resets.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Content
{
    public interface IMediaContentLoader<T> where T : Object
    {
        UniTask<T> LoadContent(string path);
        UniTask<bool> HasContent(string path);
        UniTask Reset();
    }
}
