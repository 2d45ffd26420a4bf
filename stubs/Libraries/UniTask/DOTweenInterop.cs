// Stand-in for UniTask's DOTween integration: awaiting a tween, tween.ToUniTask(...).
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;

namespace Cysharp.Threading.Tasks
{
    public enum TweenCancelBehaviour
    {
        Kill, KillWithCompleteCallback, Complete, CompleteWithSequenceCallback, CancelAwait,
        KillAndCancelAwait, KillWithCompleteCallbackAndCancelAwait, CompleteAndCancelAwait, CompleteWithSequenceCallbackAndCancelAwait,
    }

    public static class DOTweenAsyncExtensions
    {
        // Waits until the tween completes or is killed.
        public static UniTask.Awaiter GetAwaiter(this Tween tween) => tween.ToUniTask().GetAwaiter();

        // When the token is cancelled the tween is killed or completed as the behaviour says; the *CancelAwait
        // behaviours also end the await with OperationCanceledException.
        public static UniTask ToUniTask(this Tween tween, TweenCancelBehaviour tweenCancelBehaviour = TweenCancelBehaviour.Kill,
            CancellationToken cancellationToken = default)
        {
            var finished = tween.WhenFinished();
            if (!cancellationToken.CanBeCanceled || finished.IsCompleted) return new UniTask(finished);
            var source = new TaskCompletionSource();
            finished.ContinueWith(_ => source.TrySetResult(), TaskContinuationOptions.ExecuteSynchronously);
            cancellationToken.Register(() =>
            {
                if (tweenCancelBehaviour >= TweenCancelBehaviour.CancelAwait) source.TrySetCanceled(cancellationToken);
                switch (tweenCancelBehaviour)
                {
                    case TweenCancelBehaviour.Kill: case TweenCancelBehaviour.KillAndCancelAwait: tween.Kill(false); break;
                    case TweenCancelBehaviour.CancelAwait: break;
                    default: tween.Kill(true); break;
                }
            });
            return new UniTask(source.Task);
        }
    }
}
