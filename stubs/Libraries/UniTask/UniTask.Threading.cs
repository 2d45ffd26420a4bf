// Stand-in for UniTask's thread switches, RunOnThreadPool, WhenAll and WhenAny.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        private static bool OnMainThread => SynchronizationContext.Current is MainThreadContext;

        public static SwitchToMainThreadAwaitable SwitchToMainThread(CancellationToken cancellationToken = default) => new SwitchToMainThreadAwaitable(cancellationToken);
        public static SwitchToThreadPoolAwaitable SwitchToThreadPool() => default;

        // Work on the thread pool counts as I/O in flight, so the player waits for it without spending virtual time.
        public static UniTask RunOnThreadPool(Action action, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            // configureAwait is not read. Awaiting the result resumes on the awaiting thread's
            // context either way, whereas UniTask with false stays on the thread pool. The token
            // is checked only here, before the work is queued.
            cancellationToken.ThrowIfCancellationRequested();
            EngineLoop.BeginIO();
            return new UniTask(Task.Run(() => { try { action(); } finally { EngineLoop.EndIO(); } }));
        }

        public static UniTask<T> RunOnThreadPool<T>(Func<T> func, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            EngineLoop.BeginIO();
            return new UniTask<T>(Task.Run(() => { try { return func(); } finally { EngineLoop.EndIO(); } }));
        }

        public static UniTask WhenAll(params UniTask[] tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.Inner)));
        public static UniTask WhenAll(IEnumerable<UniTask> tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.Inner)));

        // Completes with the index of the first task to end (rethrowing its exception if it failed).
        public static UniTask<int> WhenAny(params UniTask[] tasks) => new UniTask<int>(WhenAnyIndex(tasks.Select(t => t.Inner).ToArray()));

        private static Task<int> WhenAnyIndex(Task[] tasks)
        {
            var source = new TaskCompletionSource<int>();
            for (int i = 0; i < tasks.Length; i++)
            {
                int index = i;
                tasks[i].ContinueWith(t =>
                {
                    if (t.IsFaulted) source.TrySetException(t.Exception.InnerExceptions);
                    else if (t.IsCanceled) source.TrySetCanceled();
                    else source.TrySetResult(index);
                }, TaskContinuationOptions.ExecuteSynchronously);
            }
            return source.Task;
        }
    }

    public readonly struct SwitchToMainThreadAwaitable
    {
        private readonly CancellationToken token;
        public SwitchToMainThreadAwaitable(CancellationToken token) { this.token = token; }
        public Awaiter GetAwaiter() => new Awaiter(token);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly CancellationToken token;
            public Awaiter(CancellationToken token) { this.token = token; }
            public bool IsCompleted => SynchronizationContext.Current is MainThreadContext;
            public void GetResult() => token.ThrowIfCancellationRequested();
            public void OnCompleted(Action continuation) => EngineLoop.MainContext.Post(_ => continuation(), null);
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    public readonly struct SwitchToThreadPoolAwaitable
    {
        public Awaiter GetAwaiter() => default;

        // The part that runs on the pool (up to its next await) counts as I/O in flight.
        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);

            public void UnsafeOnCompleted(Action continuation)
            {
                EngineLoop.BeginIO();
                ThreadPool.UnsafeQueueUserWorkItem(_ => { try { continuation(); } finally { EngineLoop.EndIO(); } }, null);
            }
        }
    }
}
