// Stand-in for the Unity engine's AudioSource and AudioListener: no sound is made; a source "plays" its
// clip for the clip's length in virtual (unscaled) time, divided by |pitch|, unless it loops. What was
// played is logged in AudioSource.Played for tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class AudioListener : Behaviour
    {
        /// <summary>
        /// The volume is only stored here and scales nothing, while in Unity it sets the master
        /// volume of all sound.
        /// </summary>
        public static float volume { get; set; } = 1f;

        internal static void Reset() { volume = 1f; }
    }

    public partial class AudioSource : Behaviour
    {
        // Names of the clips played (Play, PlayOneShot, PlayDelayed, PlayClipAtPoint), in order.
        public static readonly List<string> Played = new List<string>();
        private static readonly HashSet<AudioSource> sounding = new HashSet<AudioSource>();

        static AudioSource()
        {
            EngineLoop.BusySources.Add(() =>
            {
                sounding.RemoveWhere(s => !s || !s.isPlaying);
                return sounding.Any(s => s.RemainingSeconds is float r && r <= EngineLoop.IdleHorizon);
            });
            EngineLoop.ResetHooks += () => { Played.Clear(); sounding.Clear(); AudioListener.Reset(); };
        }

        private AudioClip audioClip;
        private float pitchValue = 1f;
        private bool playing;
        private float anchorClock;
        private readonly List<float> oneShotEnds = new List<float>();

        public AudioClip clip { get => audioClip; set { if (!ReferenceEquals(audioClip, value)) { Stop(); audioClip = value; } } }
        /// <summary>
        /// Mute is only stored and changes nothing here, while in Unity it silences the source.
        /// </summary>
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        private float Now => Time.unscaledTime;
        private float Length => audioClip != null ? audioClip.length : 0f;

        // Playback position in seconds; ended is true once a non-looping clip has played to its end.
        private float Position(out bool ended)
        {
            ended = false;
            if (!playing) return 0f;
            float pos = Math.Max(0f, Now - anchorClock) * Math.Abs(pitchValue); // PlayDelayed: 0 until started
            if (loop) return Length > 0 ? pos % Length : 0f;
            if (pos >= Length) { ended = true; return 0f; }
            return pos;
        }

        private bool OneShotsSounding { get { var now = Now; oneShotEnds.RemoveAll(e => e <= now); return oneShotEnds.Count > 0; } }

        public bool isPlaying
        {
            get
            {
                if (playing) { Position(out var ended); if (ended) playing = false; }
                return playing || OneShotsSounding;
            }
        }

        // Virtual seconds until everything playing now has ended; null when looping.
        internal float? RemainingSeconds
        {
            get
            {
                float rest = 0f;
                if (playing)
                {
                    if (loop) return null;
                    float pos = Math.Max(0f, Now - anchorClock) * Math.Abs(pitchValue);
                    rest = Math.Max(0f, anchorClock - Now) + (Length - pos) / Math.Max(1e-3f, Math.Abs(pitchValue));
                }
                foreach (var e in oneShotEnds) rest = Math.Max(rest, e - Now);
                return rest;
            }
        }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (audioClip == null) return;
            playing = true;
            anchorClock = Now + Math.Max(0f, delay);
            sounding.Add(this);
            Played.Add(audioClip.name);
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>
        /// The volumeScale argument is ignored in this stub, while Unity plays the one-shot at that
        /// scale of the source's volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            oneShotEnds.Add(Now + clip.length / Math.Max(1e-3f, Math.Abs(pitchValue)));
            sounding.Add(this);
            Played.Add(clip.name);
        }

        public void Stop()
        {
            playing = false;
            oneShotEnds.Clear();
            sounding.Remove(this);
        }

        private void OnEnable() { if (playOnAwake && audioClip != null && !playing) Play(); }
        private void OnDisable() => Stop();
    }
}
