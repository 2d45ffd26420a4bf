// Stand-in for UniTask's Triggers (AsyncDestroyTrigger) and GetCancellationTokenOnDestroy.
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;

namespace Cysharp.Threading.Tasks.Triggers
{
    // A token cancelled once its GameObject is destroyed (checked at the start of each frame).
    public sealed class AsyncDestroyTrigger
    {
        private static readonly Dictionary<GameObject, AsyncDestroyTrigger> triggers = new Dictionary<GameObject, AsyncDestroyTrigger>(ReferenceEqualityComparer.Instance);
        private static bool installed;
        private readonly CancellationTokenSource source = new CancellationTokenSource();
        private readonly GameObject owner;

        private AsyncDestroyTrigger(GameObject owner) { this.owner = owner; }

        public CancellationToken CancellationToken => source.Token;

        public static AsyncDestroyTrigger For(GameObject gameObject)
        {
            if (!installed)
            {
                installed = true;
                EngineLoop.EarlyUpdate += Check;
                EngineLoop.ResetHooks += () => { Check(); triggers.Clear(); };
            }
            if (!triggers.TryGetValue(gameObject, out var t))
            {
                t = new AsyncDestroyTrigger(gameObject);
                if (!gameObject) t.source.Cancel();
                else triggers.Add(gameObject, t);
            }
            return t;
        }

        private static void Check()
        {
            foreach (var t in new List<AsyncDestroyTrigger>(triggers.Values))
            {
                if (t.owner) continue;
                triggers.Remove(t.owner);
                t.source.Cancel();
            }
        }
    }
}

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskCancellationExtensions
    {
    }
}
