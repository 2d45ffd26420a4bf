/*
 * Plays sounds on three child AudioSources made in Awake (effects, music and speech), plus one
 * extra source for each looping effect id, created the first time that id loops. Every play call
 * turns an id into a clip through GetClip, which caches either the catalogue match or a generated
 * silent clip. The two ChannelVolume mute flags reach the sources through subscriptions set up in
 * Awake, so the public methods depend on Awake having run first. Speech clips are queued first and
 * then drained by PlaySpeechQueue. StopSpeech, or a new drain, bumps a run counter that ends any
 * drain already in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Audio
{
    /// <summary>
    /// Plays the app's sounds on three channels: sound effects, background music and a queue of
    /// speech clips played one after another. Ids without a clip in the catalogue play a blank
    /// clip named after the id.
    /// </summary>
    public class AudioController : MonoBehaviour
    {
        /// <summary>
        /// Inspector entry. Several entries may share an id, and GetClip takes the first of them
        /// that has a clip.
        /// </summary>
        [Serializable]
        public class AudioEntry
        {
            public AudioIds Id;
            public AudioClip Clip;
        }

        public class ChannelVolume
        {
            /// <summary>
            /// Setting this mutes or unmutes the matching sources through the subscriptions made in
            /// Awake.
            /// </summary>
            public ReactiveProperty<bool> IsMuted { get; } = new ReactiveProperty<bool>();
        }

        [SerializeField] private List<AudioEntry> catalogue = new List<AudioEntry>();

        private readonly Dictionary<AudioIds, AudioClip> clips = new Dictionary<AudioIds, AudioClip>();
        /// <summary>
        /// One source per looping id. It is kept and reused by later PlaySfx calls for the same id.
        /// </summary>
        private readonly Dictionary<AudioIds, AudioSource> loopingSfx = new Dictionary<AudioIds, AudioSource>();
        private readonly Queue<AudioClip> speechQueue = new Queue<AudioClip>();
        private AudioSource sfxSource;
        private AudioSource musicSource;
        private AudioSource speechSource;
        /// <summary>
        /// Generation counter. Each drain captures its value, and any later PlaySpeechQueue or
        /// StopSpeech increments it, so the earlier drain sees a mismatch and returns without its
        /// callback.
        /// </summary>
        private int speechRun;
        /// <summary>
        /// True for the whole drain, including the moment between one clip ending and the next
        /// starting, when the source itself reports not playing.
        /// </summary>
        private bool speechQueuePlaying;

        public ChannelVolume SfxVolume { get; } = new ChannelVolume();
        public ChannelVolume BackgroundMusicVolume { get; } = new ChannelVolume();

        private void Awake()
        {
            sfxSource = CreateSource("Sfx");
            musicSource = CreateSource("BackgroundMusic");
            speechSource = CreateSource("Speech");
            // Applies to the shared effects source and to the looping sources that exist at the
            // moment of the change. Sources created later copy the current value in PlaySfx.
            SfxVolume.IsMuted.Subscribe(muted =>
            {
                sfxSource.mute = muted;
                foreach (var source in loopingSfx.Values) source.mute = muted;
            }).AddTo(this);
            BackgroundMusicVolume.IsMuted.Subscribe(muted => musicSource.mute = muted).AddTo(this);
        }

        public void PlayOneShot(AudioIds id, float volumeScale = 1f)
        {
            sfxSource.PlayOneShot(GetClip(id), volumeScale);
        }

        /// <summary>
        /// A looping effect plays on its own source, so StopSfx can stop it by id.
        /// </summary>
        public void PlaySfx(AudioIds id, bool loop = false)
        {
            if (!loop)
            {
                PlayOneShot(id);
                return;
            }
            if (!loopingSfx.TryGetValue(id, out var source))
            {
                loopingSfx[id] = source = CreateSource("Sfx-" + id);
                // A new looping source copies the current mute state, because earlier mute changes
                // only reached the sources that existed then.
                source.mute = SfxVolume.IsMuted.Value;
            }
            // Calling this again for an id already looping restarts its clip from the beginning.
            source.clip = GetClip(id);
            source.loop = true;
            source.Play();
        }

        public void StopSfx(AudioIds id)
        {
            if (loopingSfx.TryGetValue(id, out var source)) source.Stop();
        }

        public void PlayBackgroundMusic(AudioIds id, bool loop = true)
        {
            musicSource.clip = GetClip(id);
            musicSource.loop = loop;
            musicSource.Play();
        }

        public void StopBackgroundMusic()
        {
            musicSource.Stop();
        }

        public void QueueSpeech(AudioClip clip)
        {
            if (clip != null) speechQueue.Enqueue(clip);
        }

        /// <summary>
        /// Plays the queued clips in order; the callback runs only if the queue played to its end
        /// without StopSpeech.
        /// </summary>
        public async UniTask PlaySpeechQueue(Action callback = null)
        {
            // Incrementing the counter makes any older drain exit at its next check, so two drains
            // never pull from the same queue.
            var run = ++speechRun;
            speechQueuePlaying = true;
            while (speechQueue.Count > 0)
            {
                speechSource.clip = speechQueue.Dequeue();
                speechSource.Play();
                // The wait ends when the clip finishes, when this run is superseded, or when the
                // component is destroyed (Unity's overloaded null check).
                await UniTask.WaitUntil(() => run != speechRun || this == null || !speechSource.isPlaying);
                // On either early exit, the callback is skipped and the flag is left to StopSpeech
                // or to the newer run.
                if (run != speechRun || this == null) return;
            }
            // This is also reached at once when the queue was empty at the start, so the callback
            // runs immediately in that case.
            speechQueuePlaying = false;
            callback?.Invoke();
        }

        public void StopSpeech()
        {
            speechRun++;
            speechQueuePlaying = false;
            speechQueue.Clear();
            speechSource.Stop();
        }

        public bool IsSpeechPlaying()
        {
            return speechQueuePlaying || speechSource.isPlaying;
        }

        private AudioClip GetClip(AudioIds id)
        {
            if (clips.TryGetValue(id, out var clip)) return clip;
            // Entries with a null clip are skipped. With no match, the fallback is a one-channel
            // clip of 4410 samples at 44100 Hz, a tenth of a second, named after the id.
            clip = catalogue.FirstOrDefault(e => e.Id == id && e.Clip != null)?.Clip
                   ?? AudioClip.Create(id.ToString(), 4410, 1, 44100, false);
            // Found and generated clips are both cached, so each id is resolved only once.
            return clips[id] = clip;
        }

        private AudioSource CreateSource(string sourceName)
        {
            var go = new GameObject(sourceName);
            // Each source is parented under the controller with worldPositionStays false, so it
            // keeps a local position of zero.
            go.transform.SetParent(transform, false);
            var source = go.AddComponent<AudioSource>();
            source.playOnAwake = false;
            return source;
        }
    }
}
