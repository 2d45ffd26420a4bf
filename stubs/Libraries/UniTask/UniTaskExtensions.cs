// Stand-in for UniTask's extension methods: AsTask, Select (to UniTasks), AsUniTask, ToUniTask (AsyncOperation, IObservable)
// and awaiting an AsyncOperation or ResourceRequest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskExtensions
    {
        public static Task<T> AsTask<T>(this UniTask<T> task) => task.Inner;
        public static UniTask AsUniTask(this Task task, bool useCurrentSynchronizationContext = true) => new UniTask(task);
        public static UniTask<T> AsUniTask<T>(this Task<T> task, bool useCurrentSynchronizationContext = true) => new UniTask<T>(task);
    }

    // Lets `UniTask.WhenAll(list.Select(x => x.DoAsync()))` compile without System.Linq.
    public static class EnumerableAsyncExtensions
    {
        public static IEnumerable<UniTask> Select<T>(this IEnumerable<T> source, Func<T, UniTask> selector) => Enumerable.Select(source, selector);
    }

    public static class UnityAsyncExtensions
    {
        // Completes when the operation is done; the await resumes on the awaiting thread's context.
        public static UniTask ToUniTask(this AsyncOperation asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            // progress is never reported and timing is not read, whereas UniTask reports progress
            // on each frame at that timing.
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            if (asyncOperation.isDone) return UniTask.CompletedTask;
            var source = new TaskCompletionSource();
            asyncOperation.completed += _ => source.TrySetResult();
            if (asyncOperation.isDone) source.TrySetResult();
            if (cancellationToken.CanBeCanceled) cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            return new UniTask(source.Task);
        }

        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        // Awaiting a ResourceRequest gives its asset.
        public static UniTask<Object> ToUniTask(this ResourceRequest asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            var done = ((AsyncOperation)asyncOperation).ToUniTask(progress, timing, cancellationToken).Inner;
            return new UniTask<Object>(done.ContinueWith(t => { t.GetAwaiter().GetResult(); return asyncOperation.asset; }, TaskContinuationOptions.ExecuteSynchronously));
        }

        public static UniTask<Object>.Awaiter GetAwaiter(this ResourceRequest asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();
    }

    public static class UniTaskObservableExtensions
    {
        // With useFirstValue, completes with the first value; otherwise with the last one when the sequence ends.
        public static UniTask<T> ToUniTask<T>(this IObservable<T> source, bool useFirstValue = false, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return new UniTask<T>(Task.FromCanceled<T>(cancellationToken));
            var observer = new FirstOrLastObserver<T>(useFirstValue);
            observer.Subscription = source.Subscribe(observer);
            if (observer.Source.Task.IsCompleted) observer.Subscription.Dispose();
            if (cancellationToken.CanBeCanceled)
                cancellationToken.Register(() => { observer.Subscription?.Dispose(); observer.Source.TrySetCanceled(cancellationToken); });
            return new UniTask<T>(observer.Source.Task);
        }

        private sealed class FirstOrLastObserver<T> : IObserver<T>
        {
            public readonly TaskCompletionSource<T> Source = new TaskCompletionSource<T>();
            public IDisposable Subscription;
            private readonly bool useFirstValue;
            private bool hasValue;
            private T last;

            public FirstOrLastObserver(bool useFirstValue) { this.useFirstValue = useFirstValue; }

            public void OnNext(T value)
            {
                if (useFirstValue)
                {
                    if (Source.TrySetResult(value)) Subscription?.Dispose();
                    return;
                }
                hasValue = true;
                last = value;
            }

            public void OnError(Exception error) => Source.TrySetException(error);

            public void OnCompleted()
            {
                if (hasValue) Source.TrySetResult(last);
                else Source.TrySetException(new InvalidOperationException("Exception: no elements"));
            }
        }
    }
}
