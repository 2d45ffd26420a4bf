// Stand-in for UniTask's UniTaskCompletionSource and UniTaskCompletionSource<T>, over TaskCompletionSource.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    // Continuations run synchronously when the result is set on the thread they awaited on (as UniTask's do).
    public class UniTaskCompletionSource
    {
        private readonly TaskCompletionSource source = new TaskCompletionSource();

        public UniTask Task => new UniTask(source.Task);
        public bool TrySetResult() => source.TrySetResult();
        public bool TrySetException(Exception exception) => source.TrySetException(exception);
    }

    public class UniTaskCompletionSource<T>
    {
        private readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>();

        public UniTask<T> Task => new UniTask<T>(source.Task);
        public bool TrySetResult(T result) => source.TrySetResult(result);
        public bool TrySetException(Exception exception) => source.TrySetException(exception);
    }
}
