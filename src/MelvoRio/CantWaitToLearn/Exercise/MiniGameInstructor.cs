/*
 * Plays spoken instruction entries for a mini game and reports when they finish. Before each play
 * it stops speech and every active AudioSource, and dispatches a stop-audio event. It then hands
 * the entries to the shared entry player, whose finish callback pushes true on
 * InstructionFinishedRX. The last played list is remembered, so repeats can be refused and a
 * teacher click can replay it. Speech is stopped when the object is destroyed, except during
 * application quit.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Syvovo.Events;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.Utils;
using JetBrains.Annotations;
using MelvoRio.CantWaitToLearn.Helper;
using MelvoRio.CantWaitToLearn.Interactions;
using MonitorPausingController;
using UniRx;
using System.Collections;
using UnityEngine;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Exercise
{
	public class MiniGameInstructor : MonoBehaviour
	{
		[Inject] protected AudioController audioController;
		[Inject] protected InteractionAudioHelper audioHelper;
		[Inject] protected AudioEntryPlayer audioEntryPlayer;
		[Inject] protected EntryDataProvider entryProvider;
		[Inject] private readonly IEventDispatcher eventDispatcher;
        [HideInInspector]
        public bool FirstTime = true;

        public ISubject<bool> InstructionFinishedRX = new Subject<bool>();

        protected int minigameNumber;
        private List<IPlayableEntry> previousPlayableEntries;
        /// <summary>
        /// Set on application quit so OnDestroy skips stopping speech while the app shuts down.
        /// </summary>
        private bool hasQuitGame;

        private void OnApplicationQuit()
        {
            this.hasQuitGame = true;
        }

        private void OnDestroy()
        {
            if (!hasQuitGame)
            {
                StopInstructions();
            }
        }

        /// <summary>
        /// Gets all instruction associated to the given ids
        /// </summary>
        /// <param name="ids">List of ids to fetch instructions for</param>
        public virtual List<IPlayableEntry> GetInstructionsFromIds([NotNull] List<string> ids)
        {
            List<IPlayableEntry> entries = new List<IPlayableEntry>();

            foreach (string entryId in ids)
            {
                // An entry that isn't an InstructionEntry becomes null through the as cast, so the
                // result keeps one slot per id, and some slots may be null.
                entries.Add(entryProvider.GetEntry(EntryDataProvider.EntryType.InstructionEntry, entryId) as InstructionEntry);
            }

            return entries;
        }
        
        /// <summary>
        /// Stops playing instructions
        /// </summary>
        public virtual void StopInstructions()
        {
            audioController.StopSpeech();
        }

        /// <summary>
        /// plays the list of playable entries in order and if repeat = false, it can't be played twice in a row
        /// </summary>
        /// <param name="playableEntries">The entries to be played</param>
        /// <param name="allowRepeat">If the same list can be played twice in a row</param>
        /// <returns>Could the instructions be played</returns>
        public virtual bool PlayInstructions([NotNull] List<IPlayableEntry> playableEntries = null, bool allowRepeat = true, bool storeAsPreviousPlayedEntry = true)
        {
            BeforeInstructionStart();

            // Audio is stopped before this check, so even a refused repeat silences whatever was
            // playing. The new list is compared against the previous list element by element.
            if (CheckIfRepeat(previousPlayableEntries, playableEntries) && !allowRepeat)
            {
                return false;
            }

            // The list is stored before the null check, so passing null while storing clears the
            // remembered list, and a later teacher click then plays nothing.
            if (storeAsPreviousPlayedEntry)
            {
                previousPlayableEntries = playableEntries;
            }

            if (playableEntries == null)
            {
                return false;
            }

            //play entries
            audioEntryPlayer.PlayEntries(playableEntries, OnInstructionFinish, true);
            return true;
        }
        
        /// <summary>
        /// As async void it can't be awaited and its exceptions can't be caught by the caller.
        /// Queued playback starts only once the entries have been added.
        /// </summary>
        public virtual async void AddInstructionsToQueue([NotNull] List<IPlayableEntry> playableEntries)
        {
            await audioEntryPlayer.AddToQueue(playableEntries);
            audioEntryPlayer.PlayQueuedAudio();
        }

        private bool CheckIfRepeat(List<IPlayableEntry> oldEntries, List<IPlayableEntry> newEntries)
        {
            if (oldEntries == null || newEntries == null) return false;

            if (newEntries.Count != oldEntries.Count) return false;

            for (int i = 0; i < oldEntries.Count; i++)
            {
                // != compares references, so distinct but equal entry objects count as different.
                // For example, [a,b] against the same [a,b] is a repeat, while [a] against [a,b]
                // is not.
                if (oldEntries[i] != newEntries[i]) return false;
            }
            return true;
        }

        public virtual void HandleTeacherClicked()
        {
            // Resets FirstTime and replays the remembered list, with repeats allowed. If no list
            // is stored, PlayInstructions stops the audio and returns false.
            FirstTime = true;
            PlayInstructions(this.previousPlayableEntries);
        }

        protected void BeforeInstructionStart()
		{
			audioController.StopSpeech();

			StopAllAudio();
		}

        private void StopAllAudio()
        {
            // Finds the AudioSources on active objects in the loaded scenes, not only those
            // belonging to this mini game.
            var allAudio = FindObjectsOfType<UnityEngine.AudioSource>();

            foreach(var audios in allAudio)
            {
                audios.Stop();
            }

            eventDispatcher.DispatchEvent(new RequestStopAudioEvent());
        }
        
        /// <summary>
        /// Must run as a coroutine. It waits one frame before checking speech, then fires the
        /// finish event itself if none is playing, so listeners still learn of completion when
        /// nothing was spoken. FirstTime is cleared in either case.
        /// </summary>
        protected IEnumerator AfterInstructionStart()
        {
            yield return null;
            if (!audioController.IsSpeechPlaying())
            {
                OnInstructionFinish();
            }
            FirstTime = false;
        }
		
        protected void OnInstructionFinish()
        {
            InstructionFinishedRX.OnNext(true);
        }
    }
}
