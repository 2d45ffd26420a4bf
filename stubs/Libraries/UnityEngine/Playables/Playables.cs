// Stand-in for UnityEngine.Playables (PlayableDirector, PlayableAsset, PlayState, DirectorWrapMode): a
// director plays its asset for the asset's duration in virtual time, emits the timeline's signals to the
// SignalReceivers as their times pass, and at the end (wrap mode None) stops and raises `stopped`.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1, Delayed = 2 }
    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }
    public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }

    public interface IPlayableAsset
    {
        double duration { get; }
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public virtual double duration => 0d;
    }

    public partial class PlayableDirector : Behaviour
    {
        private static readonly List<PlayableDirector> playing = new List<PlayableDirector>();

        static PlayableDirector()
        {
            // A blank director (scene data) gets a blank timeline, as a scene would have wired one.
            SceneData.ConcreteFor["UnityEngine.Playables.PlayableAsset"] = "UnityEngine.Timeline.TimelineAsset";
            EngineLoop.PostUpdate += AdvanceAll;
            EngineLoop.BusySources.Add(() => playing.Any(d => d && d.state == PlayState.Playing && d.extrapolationMode == DirectorWrapMode.None
                && d.duration - d.time <= EngineLoop.IdleHorizon));
            EngineLoop.ResetHooks += () => playing.Clear();
        }

        [SerializeField] private PlayableAsset m_PlayableAsset;
        private readonly Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();
        private readonly HashSet<object> emittedOnce = new HashSet<object>();
        private double currentTime;
        private bool firstStep;

        public PlayableAsset playableAsset { get => m_PlayableAsset; set => m_PlayableAsset = value; }
        public PlayState state { get; private set; } = PlayState.Paused;
        // Code plays the game's directors, so they do not start by themselves unless this is set.
        public bool playOnAwake { get; set; }
        // The stand-in's default is None (play once, then stop and raise `stopped`).
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;
        public DirectorUpdateMode timeUpdateMode { get; set; } = DirectorUpdateMode.GameTime;
        public double initialTime { get; set; }
        public double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0d;
        public double time { get => currentTime; set => currentTime = value; }

        // Listeners live in read-only lists, so that Instantiate's copy starts without them (as in Unity).
        private readonly List<Action<PlayableDirector>> onPlayed = new List<Action<PlayableDirector>>(), onPaused = new List<Action<PlayableDirector>>(), onStopped = new List<Action<PlayableDirector>>();
        public event Action<PlayableDirector> stopped { add => onStopped.Add(value); remove => onStopped.Remove(value); }

        private void Raise(List<Action<PlayableDirector>> listeners)
        {
            foreach (var a in listeners.ToArray())
            {
                try { a(this); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        public void Play()
        {
            if (m_PlayableAsset == null) return;
            if (state == PlayState.Playing) return;
            if (!playing.Contains(this)) { playing.Add(this); emittedOnce.Clear(); firstStep = true; }
            state = PlayState.Playing;
            Raise(onPlayed);
        }

        public void Stop()
        {
            bool wasRunning = playing.Remove(this);
            state = PlayState.Paused;
            currentTime = initialTime;
            if (wasRunning) Raise(onStopped);
        }

        public void Evaluate() { }

        public void SetGenericBinding(Object key, Object value) { if (!ReferenceEquals(key, null)) bindings[key] = value; }
        public Object GetGenericBinding(Object key) => !ReferenceEquals(key, null) && bindings.TryGetValue(key, out var v) ? v : null;

        private static void AdvanceAll()
        {
            foreach (var d in playing.ToArray())
            {
                if (!d) { playing.Remove(d); continue; }
                if (d.state == PlayState.Playing && d.isActiveAndEnabled && d.timeUpdateMode != DirectorUpdateMode.Manual) d.Advance();
            }
        }

        private void Advance()
        {
            double dt = timeUpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledDeltaTime : Time.deltaTime;
            double from = currentTime, to = currentTime + (firstStep ? 0 : dt), end = duration;
            bool includeFrom = firstStep;
            firstStep = false;
            if (to >= end)
            {
                switch (extrapolationMode)
                {
                    case DirectorWrapMode.Loop when end > 0:
                        Emit(from, end, includeFrom);
                        emittedOnce.RemoveWhere(x => !(x is SignalEmitter e && e.emitOnce));
                        currentTime = (to - end) % end;
                        Emit(0, currentTime, true);
                        return;
                    case DirectorWrapMode.Hold:
                        currentTime = end;
                        Emit(from, end, includeFrom);
                        return;
                    default:
                        currentTime = end;
                        Emit(from, end, includeFrom);
                        Stop();
                        return;
                }
            }
            currentTime = to;
            Emit(from, to, includeFrom);
        }

        // Sends the signals whose times fall within the step to the receivers they are bound to.
        private void Emit(double from, double to, bool includeFrom)
        {
            var timeline = m_PlayableAsset as TimelineAsset;
            if (timeline == null) return;
            var emitters = timeline.AllSignalEmitters().ToList();
            if (emitters.Count == 0) { EmitUnauthored(from, to, includeFrom); return; }
            foreach (var (track, e) in emitters.OrderBy(x => x.emitter.time))
            {
                bool due = (e.time > from || (includeFrom && e.time >= from)) && e.time <= to;
                if (!due && !(e.retroactive && includeFrom && e.time < from)) continue;
                if (e.emitOnce && !emittedOnce.Add(e)) continue;
                foreach (var r in ReceiversFor(track)) r.Notify(e.asset);
            }
        }

        // A timeline with no signal emitters (a blank one, as scene data makes) emits, at its middle, the
        // signal of each reaction of the SignalReceivers on the director's GameObject.
        private void EmitUnauthored(double from, double to, bool includeFrom)
        {
            double mid = duration / 2;
            if (!((mid > from || (includeFrom && mid >= from)) && mid <= to) || !emittedOnce.Add("unauthored")) return;
            foreach (var r in GetComponents<SignalReceiver>()) r.NotifyAll();
        }

        private IEnumerable<SignalReceiver> ReceiversFor(TrackAsset track)
        {
            var bound = track != null ? GetGenericBinding(track) : null;
            var go = bound as GameObject ?? (bound as Component)?.gameObject ?? gameObject;
            return go.GetComponents<SignalReceiver>();
        }

        private void OnEnable() { if (playOnAwake) { currentTime = initialTime; Play(); } }
        private void OnDisable() { if (playing.Contains(this)) Stop(); }
    }
}
