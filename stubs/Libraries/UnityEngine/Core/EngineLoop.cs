// Stand-in for the Unity engine's player loop: one main thread with its SynchronizationContext, virtual
// time (a fixed step each frame), the MonoBehaviour messages, coroutines, timers and end-of-frame destroys.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    // The main thread's SynchronizationContext: posts run on the player's thread when it pumps.
    public sealed class MainThreadContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        private readonly SemaphoreSlim signal = new SemaphoreSlim(0);
        internal int ThreadId = Thread.CurrentThread.ManagedThreadId;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Enqueue((d, state));
            EngineLoop.MarkActivity();
            signal.Release();
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == ThreadId) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public bool HasWork => !queue.IsEmpty;
        internal bool WaitForWork(int milliseconds) => signal.Wait(milliseconds);

        // Runs what is queued, and what those posts queue in turn, up to a bound.
        public int Pump(int max = 100000)
        {
            int n = 0;
            while (n < max && queue.TryDequeue(out var item))
            {
                n++;
                try { item.Item1(item.Item2); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return n;
        }
    }

    public static class EngineLoop
    {
        // Virtual seconds added to Time.time each frame.
        public static float FrameStep = 1f / 30f;
        // A timed wait due within this many virtual seconds keeps the program busy.
        public static float IdleHorizon = 5f;

        public static MainThreadContext MainContext { get; private set; } = new MainThreadContext();

        // Hooks for the library stand-ins that run on frames (UniTask, DOTween, ...).
        public static event Action EarlyUpdate;
        public static event Action PreUpdate;
        public static event Action PostUpdate;
        public static event Action PostLateUpdate;

        // Each returns true while it has work that will finish by itself (pending delays, finite tweens...).
        public static readonly List<Func<bool>> BusySources = new List<Func<bool>>();

        private static readonly List<(float due, Action action)> timers = new List<(float, Action)>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static int pendingIO;
        private static long lastActivityTicks;
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        static EngineLoop()
        {
            HttpActivityObserver.Install();
        }

        // Makes the calling thread the main thread (the player and each test call this once).
        public static void AttachToCurrentThread()
        {
            MainContext.ThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(MainContext);
        }

        public static void BeginIO() { Interlocked.Increment(ref pendingIO); MarkActivity(); }
        public static void EndIO()
        {
            int n;
            do { n = Volatile.Read(ref pendingIO); } while (n > 0 && Interlocked.CompareExchange(ref pendingIO, n - 1, n) != n);
            MarkActivity();
        }
        public static int PendingIO => Volatile.Read(ref pendingIO);
        internal static void MarkActivity() => Interlocked.Exchange(ref lastActivityTicks, clock.ElapsedTicks);
        private static double MsSinceActivity => (clock.ElapsedTicks - Interlocked.Read(ref lastActivityTicks)) * 1000.0 / Stopwatch.Frequency;

        public static void Schedule(float delay, Action action) => timers.Add((Time.time + delay, action));

        internal static void QueueDestroy(Object obj)
        {
            if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
        }

        public static void RunFrame()
        {
            if (SynchronizationContext.Current != MainContext) AttachToCurrentThread();
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameStep;
            Time.unscaledTime += FrameStep;
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;

            MainContext.Pump();
            SceneManager.ProcessPendingLoads();
            Invoke(EarlyUpdate);
            RunTimers();
            Invoke(PreUpdate);
            Lifecycle.RunStartsAndUpdates();
            MainContext.Pump();
            Coroutines.StepAll();
            Invoke(PostUpdate);
            Lifecycle.RunLateUpdates();
            Invoke(PostLateUpdate);
            MainContext.Pump();
            FlushDestroys();
        }

        private static void Invoke(Action hook)
        {
            if (hook == null) return;
            foreach (Action a in hook.GetInvocationList())
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        private static void RunTimers()
        {
            var due = timers.Where(t => t.due <= Time.time).ToList();
            foreach (var t in due) timers.Remove(t);
            foreach (var t in due)
            {
                try { t.action(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void FlushDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                var list = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (var o in list) o.DestroyNow();
            }
        }

        public static bool IsBusy
        {
            get
            {
                if (MainContext.HasWork || PendingIO > 0 || SceneManager.HasPendingLoads) return true;
                if (timers.Any(t => t.due <= Time.time + IdleHorizon)) return true;
                if (Coroutines.HasTimedWaitWithin(IdleHorizon)) return true;
                if (Lifecycle.HasPendingStarts) return true;
                foreach (var s in BusySources.ToArray())
                    if (s()) return true;
                return false;
            }
        }

        // Real milliseconds without any post or I/O event before the program counts as idle (a response
        // is read and handed back a little after its request ends).
        public static int QuietMilliseconds = 100;

        // Runs frames until the program is idle, or until maxSeconds of virtual time (or maxRealSeconds) pass.
        // Returns true when it ended idle.
        public static bool RunUntilIdle(float maxSeconds = 30f, float maxRealSeconds = 60f)
        {
            if (SynchronizationContext.Current != MainContext) AttachToCurrentThread();
            MarkActivity();
            float end = Time.time + maxSeconds;
            var real = Stopwatch.StartNew();
            int quietFrames = 0;
            while (Time.time < end && real.Elapsed.TotalSeconds < maxRealSeconds)
            {
                // While real I/O is in flight (or just ended) and nothing is queued, wait for it rather than spend virtual time.
                if (!MainContext.HasWork && (PendingIO > 0 || MsSinceActivity < QuietMilliseconds))
                {
                    // Frames still run for what needs them, but no faster than the I/O lets real time pass.
                    MainContext.WaitForWork(IsBusyWithFrames ? 10 : 5);
                    if (!MainContext.HasWork && !IsBusyWithFrames) continue;
                }
                RunFrame();
                if (IsBusy || MsSinceActivity < QuietMilliseconds) quietFrames = 0;
                else if (++quietFrames >= 3) return true;
            }
            return false;
        }

        // Work that needs frames to finish (timed waits, tweens, scene loads): frames run even while I/O is pending.
        private static bool IsBusyWithFrames
        {
            get
            {
                if (SceneManager.HasPendingLoads || Lifecycle.HasPendingStarts) return true;
                if (timers.Any(t => t.due <= Time.time + IdleHorizon) || Coroutines.HasTimedWaitWithin(IdleHorizon)) return true;
                foreach (var s in BusySources.ToArray())
                    if (s()) return true;
                return false;
            }
        }

        // Runs frames for the given virtual seconds (the player's `wait`), waiting for real I/O as it goes.
        public static void RunFor(float seconds)
        {
            if (SynchronizationContext.Current != MainContext) AttachToCurrentThread();
            float end = Time.time + seconds;
            var real = Stopwatch.StartNew();
            while (Time.time < end && real.Elapsed.TotalSeconds < 120)
            {
                if (!MainContext.HasWork && PendingIO > 0) { MainContext.WaitForWork(IsBusyWithFrames ? 10 : 5); if (!MainContext.HasWork && !IsBusyWithFrames) continue; }
                RunFrame();
            }
        }

        // Tears down every scene and object, and starts time again (for tests that start the program anew).
        public static void Reset()
        {
            SceneManager.UnloadEverything();
            FlushDestroys();
            timers.Clear();
            Coroutines.Clear();
            Lifecycle.Clear();
            // What the stopped program still had queued is dropped with its context, as when play stops.
            MainContext = new MainThreadContext();
            AttachToCurrentThread();
            Interlocked.Exchange(ref pendingIO, 0);
            Time.time = 0; Time.unscaledTime = 0; Time.frameCount = 0; Time.timeScale = 1f;
            Invoke(ResetHooks);
        }

        // Library stand-ins clear their own static state here.
        public static event Action ResetHooks;
    }

    // Counts the HTTP requests in flight (HttpClient, HttpWebRequest under RestSharp, the web stand-ins) from
    // the runtime's own "System.Net.Http" events.
    internal sealed class HttpActivityObserver : System.Diagnostics.Tracing.EventListener
    {
        private static HttpActivityObserver instance;

        public static void Install() => instance ??= new HttpActivityObserver();
    }
}
