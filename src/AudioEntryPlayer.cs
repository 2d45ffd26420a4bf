/*
 * Turns text keys or entries into queued speech. PlayText, PlayTexts and PlayEntry all lead to
 * PlayEntries, which drops null entries, raises audioBeingPlayed and starts Play without awaiting
 * it. Play queues each entry's clips on the audio controller and, if autoStart is true, plays the
 * queue and then raises audioStopped. With autoStart false, the clips stay in the queue until
 * PlayQueuedAudio is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.Helper;
using MelvoRio.CantWaitToLearn.Interactions;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;

public class AudioEntryPlayer
{
    [Inject] private EntryDataProvider entryDataProvider;
    [Inject] private AudioController audioController;
    [Inject] private InteractionAudioHelper audioHelper;

    #region Events
    public Action<List<IPlayableEntry>> audioBeingPlayed { get; set; }
    public Action audioStopped { get; set; }
    #endregion

    public void PlayTexts(string[] texts, System.Action callback = null, bool autoStart = true)
    {
        // Texts matching no entry become null and are dropped, so three texts with one unknown key
        // queue two entries.
        List<IPlayableEntry> entriesToPlay = texts
            .Select(text => GetPlayableEntry(text))
            .Where(e => e != null)
            .ToList();

        PlayEntries(entriesToPlay, callback, autoStart);
    }

    public void PlayEntry(IPlayableEntry playable, System.Action callback = null, bool autoStart = true)
    {
        PlayEntries(new IPlayableEntry[] {playable}.ToList(), callback, autoStart);
    }

    public void PlayEntries(List<IPlayableEntry> playables, System.Action callback = null, bool autoStart = true)
    {
        // Clear out any null entries...
        foreach (IPlayableEntry e in playables.ToList())
        {
            if (e == null)
            {
                // This edits the caller's own list; looping over a ToList copy keeps the removal
                // from breaking enumeration.
                playables.Remove(e);
            }
        }

        // Raised before any clip is fetched, so listeners hear of playback before the sound
        // starts.
        audioBeingPlayed?.Invoke(playables);
        Play(playables, callback, autoStart).Forget();
    }

    /// <summary>
    /// Adds the entries' audioclips to the queue of the AudioController
    /// </summary>
    /// <param name="playables">The entries to add to the queue</param>
    public async UniTask AddToQueue(List<IPlayableEntry> playables)
    {
        foreach(IPlayableEntry entry in playables)
        {
            UniTask<IEnumerable<AudioClip>> clipsTask = audioHelper.GetAudioClipsForPlayableEntry(entry);

            // Each entry is awaited in turn, so clips are queued in entry order.
            foreach (AudioClip clip in await clipsTask)
            {
                audioController.QueueSpeech(clip);
            }
        }
    }

    public async UniTaskVoid Play(List<IPlayableEntry> playables, System.Action callback = null, bool autoStart = true)
    {
        await AddToQueue(playables);

        // With autoStart false, this call triggers neither the callback nor audioStopped.
        if (autoStart)
        {
            await audioController.PlaySpeechQueue(callback);
            audioStopped?.Invoke();
        }
    }

    public void PlayQueuedAudio(System.Action finishedCallback = null) => audioController.PlaySpeechQueue(finishedCallback).Forget();

    public void PlayText(string text, System.Action callback = null) => PlayTexts(new string[] { text }, callback);
    
    private IPlayableEntry GetPlayableEntry(string text)
    {
        // Number entries win, so a text found as both kinds returns the number entry.
        var entry = entryDataProvider.GetEntry(EntryDataProvider.EntryType.NumberEntry, text);
        if (entry == null)
        {
            entry = entryDataProvider.GetEntry(EntryDataProvider.EntryType.InstructionEntry, text);
        }
        if (entry == null)
        {
            UnityEngine.Debug.LogWarning($"Missing minigame instruction: {text}");
        }
        return entry;
    }

    private string SimplifyString(string text) => text.Replace("\n", "").Replace("\t", "").Replace(" ", "").Replace("\u00A0", "").Trim().ToLower();
}
