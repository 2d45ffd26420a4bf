// Stand-in for UniTask's player-loop waits (PlayerLoopTiming, DelayType, Delay/DelayFrame/Yield/WaitUntil),
// run on the engine stand-in's frames and virtual time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Initialization = 0, LastInitialization = 1, EarlyUpdate = 2, LastEarlyUpdate = 3, FixedUpdate = 4, LastFixedUpdate = 5,
        PreUpdate = 6, LastPreUpdate = 7, Update = 8, LastUpdate = 9, PreLateUpdate = 10, LastPreLateUpdate = 11,
        PostLateUpdate = 12, LastPostLateUpdate = 13, TimeUpdate = 14, LastTimeUpdate = 15,
    }

    public enum DelayType { DeltaTime, UnscaledDeltaTime, Realtime }

    // Waits checked once a frame in the engine hook of their timing: EarlyUpdate (initialization to
    // pre-update), PreUpdate (update), PostUpdate (pre-late-update), PostLateUpdate (post-late and time update).
    internal static class FrameWaits
    {
        private sealed class Wait
        {
            public int Phase;
            public Func<bool> Step;   // true when done
            public Func<bool> Busy;   // true while it will finish by itself
            public CancellationToken Token;
            public readonly TaskCompletionSource Source = new TaskCompletionSource();
        }

        private static readonly List<Wait> waits = new List<Wait>();
        private static bool installed;

        private static void Install()
        {
            lock (waits)
            {
                if (installed) return;
                installed = true;
            }
            EngineLoop.EarlyUpdate += () => Run(0);
            EngineLoop.PreUpdate += () => Run(1);
            EngineLoop.PostUpdate += () => Run(2);
            EngineLoop.PostLateUpdate += () => Run(3);
            EngineLoop.BusySources.Add(IsBusy);
            EngineLoop.ResetHooks += () => { lock (waits) waits.Clear(); };
        }

        /// <summary>
        /// FixedUpdate and LastFixedUpdate fall to phase 0, so waits on them are checked once a
        /// frame in EarlyUpdate. In Unity that timing runs once per fixed step, which can be zero
        /// or several times in one frame.
        /// </summary>
        private static int PhaseOf(PlayerLoopTiming timing) => timing switch
        {
            PlayerLoopTiming.Update or PlayerLoopTiming.LastUpdate => 1,
            PlayerLoopTiming.PreLateUpdate or PlayerLoopTiming.LastPreLateUpdate => 2,
            PlayerLoopTiming.PostLateUpdate or PlayerLoopTiming.LastPostLateUpdate or PlayerLoopTiming.TimeUpdate or PlayerLoopTiming.LastTimeUpdate => 3,
            _ => 0,
        };

        public static UniTask Add(PlayerLoopTiming timing, CancellationToken token, bool cancelImmediately, Func<bool> step, Func<bool> busy)
        {
            if (token.IsCancellationRequested) return UniTask.FromCanceled(token);
            Install();
            var w = new Wait { Phase = PhaseOf(timing), Step = step, Busy = busy, Token = token };
            lock (waits) waits.Add(w);
            if (cancelImmediately && token.CanBeCanceled)
                token.Register(() => { lock (waits) waits.Remove(w); w.Source.TrySetCanceled(token); });
            return new UniTask(w.Source.Task);
        }

        private static bool IsBusy()
        {
            Wait[] all;
            lock (waits) all = waits.ToArray();
            return all.Any(w => w.Token.IsCancellationRequested || w.Busy());
        }

        private static void Run(int phase)
        {
            Wait[] due;
            lock (waits) due = waits.Where(w => w.Phase == phase).ToArray();
            foreach (var w in due)
            {
                if (w.Source.Task.IsCompleted) { Remove(w); continue; }
                if (w.Token.IsCancellationRequested) { Remove(w); w.Source.TrySetCanceled(w.Token); continue; }
                bool done;
                try { done = w.Step(); }
                catch (Exception e) { Remove(w); w.Source.TrySetException(e); continue; }
                if (done) { Remove(w); w.Source.TrySetResult(); }
            }
        }

        private static void Remove(Wait w) { lock (waits) waits.Remove(w); }
    }

    public readonly partial struct UniTask
    {
        public static readonly UniTask CompletedTask = default;

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);
        public static UniTask FromCanceled(CancellationToken cancellationToken = default) =>
            new UniTask(Task.FromCanceled(cancellationToken.IsCancellationRequested ? cancellationToken : new CancellationToken(true)));

        // Waits the given virtual time, counted from the next frame (so a zero delay still waits a frame).
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken, cancelImmediately);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken, cancelImmediately);

        public static UniTask Delay(int millisecondsDelay, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), delayType, delayTiming, cancellationToken, cancelImmediately);

        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (delayTimeSpan < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(delayTimeSpan), "Delay does not allow minus delay.");
            float seconds = (float)delayTimeSpan.TotalSeconds;
            int startFrame = Time.frameCount;
            float elapsed = 0f;
            return FrameWaits.Add(delayTiming, cancellationToken, cancelImmediately,
                () =>
                {
                    if (Time.frameCount == startFrame) return false;
                    // DelayType.Realtime takes the same branch as UnscaledDeltaTime and sums
                    // unscaled frame times. UniTask measures Realtime with a stopwatch on the real
                    // clock, but here it advances only as frames do.
                    elapsed += delayType == DelayType.DeltaTime ? Time.deltaTime : Time.unscaledDeltaTime;
                    return elapsed >= seconds - 1e-4f;
                },
                () => seconds - elapsed <= EngineLoop.IdleHorizon);
        }

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (delayFrameCount < 0) throw new ArgumentOutOfRangeException(nameof(delayFrameCount), "Delay does not allow minus delayFrameCount.");
            int startFrame = Time.frameCount;
            return FrameWaits.Add(delayTiming, cancellationToken, cancelImmediately, () => Time.frameCount - startFrame >= delayFrameCount, () => true);
        }

        // Resumes at the next run of the given timing (a later frame when that point of this frame has passed).
        public static UniTask Yield() => Yield(PlayerLoopTiming.Update, default);
        /// <summary>
        /// In UniTask, Yield() and Yield(timing) return YieldAwaitable; here they return UniTask,
        /// as the overload with a token does.
        /// </summary>
        public static UniTask Yield(PlayerLoopTiming timing) => Yield(timing, default);

        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken, bool cancelImmediately = false) =>
            FrameWaits.Add(timing, cancellationToken, cancelImmediately, () => true, () => true);

        // May wait forever, so it never keeps the program busy.
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            FrameWaits.Add(timing, cancellationToken, cancelImmediately, predicate, () => false);
    }
}
