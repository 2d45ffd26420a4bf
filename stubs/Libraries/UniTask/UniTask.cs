// Stand-in for UniTask's UniTask, UniTask<T> (with Forget), UniTaskVoid and their async method builders, over System.Threading.Tasks.Task.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus { Pending = 0, Succeeded = 1, Faulted = 2, Canceled = 3 }

    internal static class TaskStatusOf
    {
        public static UniTaskStatus Of(Task t) =>
            !t.IsCompleted ? UniTaskStatus.Pending : t.IsCanceled ? UniTaskStatus.Canceled : t.IsFaulted ? UniTaskStatus.Faulted : UniTaskStatus.Succeeded;
    }

    // An awaitable over a Task (default: completed). Awaits capture the current SynchronizationContext,
    // so on the player's thread they resume on EngineLoop.MainContext, as in Unity.
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        private readonly Task task;

        public UniTask(Task task) { this.task = task; }

        internal Task Inner => task ?? Task.CompletedTask;
        public UniTaskStatus Status => TaskStatusOf.Of(Inner);
        public Awaiter GetAwaiter() => new Awaiter(Inner);
        public override string ToString() => Status.ToString();

        // Runs on; an exception it ends with is logged through Debug.LogException (cancellation is not).
        public void Forget() => UnobservedExceptions.Observe(Inner);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task task;
            public Awaiter(Task task) { this.task = task; }
            public bool IsCompleted => task.IsCompleted;
            /// <summary>
            /// A Task may be awaited and read any number of times here, while UniTask allows a
            /// single await of each UniTask.
            /// </summary>
            public void GetResult() => task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => task.GetAwaiter().OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => task.GetAwaiter().UnsafeOnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> task;

        public UniTask(Task<T> task) { this.task = task; }
        public UniTask(T result) { task = Task.FromResult(result); }

        internal Task<T> Inner => task ?? Task.FromResult(default(T));
        public UniTaskStatus Status => TaskStatusOf.Of(Inner);
        public Awaiter GetAwaiter() => new Awaiter(Inner);
        public static implicit operator UniTask(UniTask<T> t) => new UniTask(t.Inner);
        public override string ToString() => Status.ToString();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task<T> task;
            public Awaiter(Task<T> task) { this.task = task; }
            public bool IsCompleted => task.IsCompleted;
            public T GetResult() => task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => task.GetAwaiter().OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => task.GetAwaiter().UnsafeOnCompleted(continuation);
        }
    }

    // The return type of fire-and-forget async methods: their exceptions are logged (cancellation is not).
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    internal static class UnobservedExceptions
    {
        public static void Observe(Task task)
        {
            if (task.IsCompleted) ReportFault(task);
            else task.ContinueWith(ReportFault, TaskContinuationOptions.ExecuteSynchronously);
        }

        private static void ReportFault(Task task)
        {
            if (task.IsFaulted) Report(task.Exception.InnerExceptions[0]);
        }

        public static void Report(Exception e)
        {
            if (e is AggregateException agg && agg.InnerExceptions.Count == 1) e = agg.InnerExceptions[0];
            if (e is OperationCanceledException) return;
            UnityEngine.Debug.LogException(e);
        }
    }
}

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder inner;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult() => inner.SetResult();
        public void SetException(Exception exception) => inner.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private AsyncTaskMethodBuilder<T> inner;

        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { inner = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult(T result) => inner.SetResult(result);
        public void SetException(Exception exception) => inner.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        private AsyncTaskMethodBuilder inner;

        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult() => inner.SetResult();

        public void SetException(Exception exception)
        {
            UnobservedExceptions.Report(exception);
            inner.SetResult();
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
