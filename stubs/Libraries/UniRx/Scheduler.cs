// Stand-in for UniRx's Scheduler.MainThread: a System.Reactive IScheduler on the player's frames and
// virtual time (Time.time), so timers, throttles and delays count in the game's time, not real time.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
    public static class Scheduler
    {
        public static IScheduler MainThread => MainThreadScheduler.Instance;
    }

    // Work runs on the main thread once a frame (after Update, where Unity runs coroutines), when its
    // virtual due time has come. One-shot work due soon keeps the player busy; periodic work does not.
    public sealed class MainThreadScheduler : IScheduler, ISchedulerPeriodic, IStopwatchProvider, IServiceProvider
    {
        public static readonly MainThreadScheduler Instance = new MainThreadScheduler();
        private static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        private const float Epsilon = 1e-4f;

        private sealed class Item
        {
            public float Due;
            public float Period; // > 0 for periodic work
            public Action Run;
            public bool Cancelled;
        }

        private readonly List<Item> items = new List<Item>();

        private MainThreadScheduler() { }

        /// <summary>
        /// UniRx's main-thread scheduler reports the system clock as Now. Here Now is a fixed
        /// starting point plus Time.time, so it moves only as Time.time does. For example, with
        /// Time.time at 90 it reads 90 seconds after that start.
        /// </summary>
        public DateTimeOffset Now => Epoch + TimeSpan.FromSeconds(Time.time);

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) =>
            Add(Time.time, 0f, state, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action) =>
            Add(Time.time + (float)Math.Max(0, dueTime.TotalSeconds), 0f, state, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) =>
            Schedule(state, dueTime - Now, action);

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            var current = state;
            float p = Math.Max((float)period.TotalSeconds, 1e-6f);
            var item = new Item { Due = Time.time + p, Period = p };
            item.Run = () => current = action(current);
            return Enqueue(item);
        }

        private IDisposable Add<TState>(float due, float period, TState state, Func<IScheduler, TState, IDisposable> action)
        {
            var inner = new SingleAssignmentDisposable();
            var item = new Item { Due = due, Period = period };
            item.Run = () => inner.Disposable = action(this, state);
            var cancel = Enqueue(item);
            return new CompositeDisposable(cancel, inner);
        }

        private IDisposable Enqueue(Item item)
        {
            UniRxLoop.EnsureInstalled();
            lock (items) items.Add(item);
            return System.Reactive.Disposables.Disposable.Create(() =>
            {
                lock (items) { item.Cancelled = true; items.Remove(item); }
            });
        }

        // Runs the work that is due now (work queued meanwhile waits for the next frame).
        internal void Tick()
        {
            List<Item> due = null;
            float now = Time.time + Epsilon;
            lock (items)
            {
                foreach (var item in items)
                    if (!item.Cancelled && item.Due <= now) (due ??= new List<Item>()).Add(item);
                if (due == null) return;
                foreach (var item in due)
                {
                    if (item.Period > 0f) item.Due += item.Period * ((int)((now - item.Due) / item.Period) + 1);
                    else items.Remove(item);
                }
            }
            foreach (var item in due)
            {
                if (item.Cancelled) continue;
                try { item.Run(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal bool HasOneShotWithin(float seconds)
        {
            float limit = Time.time + seconds;
            lock (items)
                foreach (var item in items)
                    if (item.Period <= 0f && !item.Cancelled && item.Due <= limit) return true;
            return false;
        }

        internal void Clear() { lock (items) items.Clear(); }

        public IStopwatch StartStopwatch() => new VirtualStopwatch(Time.time);

        public object GetService(Type serviceType) =>
            serviceType == typeof(ISchedulerPeriodic) || serviceType == typeof(IStopwatchProvider) ? this : null;

        private sealed class VirtualStopwatch : IStopwatch
        {
            private readonly float start;
            public VirtualStopwatch(float start) { this.start = start; }
            public TimeSpan Elapsed => TimeSpan.FromSeconds(Math.Max(0f, Time.time - start));
        }
    }

    // Ties the UniRx stand-in to the player's loop: the scheduler, EveryUpdate, the destroy sweep.
    internal static class UniRxLoop
    {
        private static bool installed;
        private static readonly object installGate = new object();
        private static readonly List<Action> everyUpdate = new List<Action>();

        internal static void EnsureInstalled()
        {
            lock (installGate)
            {
                if (installed) return;
                installed = true;
            }
            EngineLoop.EarlyUpdate += Triggers.ObservableDestroyTrigger.Sweep;
            EngineLoop.PostUpdate += OnPostUpdate;
            EngineLoop.BusySources.Add(() => MainThreadScheduler.Instance.HasOneShotWithin(EngineLoop.IdleHorizon));
            EngineLoop.ResetHooks += () =>
            {
                MainThreadScheduler.Instance.Clear();
                lock (everyUpdate) everyUpdate.Clear();
                Triggers.ObservableDestroyTrigger.ResetAll();
            };
        }

        private static void OnPostUpdate()
        {
            MainThreadScheduler.Instance.Tick();
            Action[] handlers;
            lock (everyUpdate) { if (everyUpdate.Count == 0) return; handlers = everyUpdate.ToArray(); }
            foreach (var h in handlers)
            {
                try { h(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Calls the handler once a frame, from the frame after this one, until disposed.
        internal static IDisposable EveryFrame(Action handler)
        {
            EnsureInstalled();
            int startFrame = Time.frameCount;
            bool stopped = false;
            Action h = () => { if (!stopped && Time.frameCount > startFrame) handler(); };
            lock (everyUpdate) everyUpdate.Add(h);
            return Disposable.Create(() => { stopped = true; lock (everyUpdate) everyUpdate.Remove(h); });
        }
    }
}
