// Stand-in for UnityEngine.Timeline (TimelineAsset, TrackAsset, TimelineClip, markers and signals): the
// structure a timeline asset has (tracks, clips with start and duration, signal emitters), built by code
// since no timeline assets exist here; the PlayableDirector plays it in virtual time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public partial class TimelineAsset : PlayableAsset
    {
        public enum DurationMode { BasedOnClips = 0, FixedLength = 1 }

        private readonly List<TrackAsset> tracks = new List<TrackAsset>();

        public DurationMode durationMode { get; set; }
        public double fixedDuration { get; set; }

        // FixedLength: fixedDuration; BasedOnClips: the end of the last clip or marker.
        public override double duration => durationMode == DurationMode.FixedLength ? fixedDuration
            : tracks.Select(t => t.end).DefaultIfEmpty(0d).Max();

        public IEnumerable<TrackAsset> GetOutputTracks() => tracks.ToArray();

        internal IEnumerable<(TrackAsset track, SignalEmitter emitter)> AllSignalEmitters()
        {
            foreach (var t in tracks)
                foreach (var m in t.GetMarkers().OfType<SignalEmitter>()) yield return (t, m);
        }
    }

    public class TimelineClip
    {
        public double start { get; set; }
        public double duration { get; set; } = 1d;
        public double end => start + duration;
    }

    public interface IMarker
    {
        double time { get; set; }
        TrackAsset parent { get; }
    }

    public abstract class Marker : ScriptableObject, IMarker
    {
        public double time { get; set; }
        public TrackAsset parent { get; internal set; }
    }

    public abstract partial class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> clips = new List<TimelineClip>();
        private readonly List<IMarker> markerList = new List<IMarker>();

        public double start => clips.Select(c => c.start).Concat(markerList.Select(m => m.time)).DefaultIfEmpty(0d).Min();
        public double end => clips.Select(c => c.end).Concat(markerList.Select(m => m.time)).DefaultIfEmpty(0d).Max();
        public override double duration => end - start;
        public IEnumerable<IMarker> GetMarkers() => markerList.ToArray();
    }

    public class SignalAsset : ScriptableObject
    {
    }

    public class SignalEmitter : Marker
    {
        public SignalAsset asset { get; set; }
        public bool retroactive { get; set; }
        public bool emitOnce { get; set; }
    }

    // Reactions (UnityEvents) to signals. A reaction asked for by index beyond the list is added blank,
    // as a scene's receiver would have it wired.
    public partial class SignalReceiver : MonoBehaviour
    {
        private readonly List<SignalAsset> keys = new List<SignalAsset>();
        private readonly List<UnityEvent> reactions = new List<UnityEvent>();

        public UnityEvent GetReaction(SignalAsset key) { int i = keys.IndexOf(key); return i >= 0 ? reactions[i] : null; }
        public int Count() => reactions.Count;

        public UnityEvent GetReactionAtIndex(int idx)
        {
            if (idx < 0) return null;
            while (reactions.Count <= idx) { keys.Add(null); reactions.Add(new UnityEvent()); }
            return reactions[idx];
        }

        internal void Notify(SignalAsset asset)
        {
            if (!isActiveAndEnabled) return;
            GetReaction(asset)?.Invoke();
        }

        internal void NotifyAll()
        {
            if (!isActiveAndEnabled) return;
            foreach (var r in reactions.ToArray()) r.Invoke();
        }
    }
}
