/*
 * Plays a playable entry through AudioEntryPlayer when the button is clicked. Init sets the entry
 * and completes at once.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.Shared.ReadingMiniGames
{
    /// <summary>
    /// A speaker button that plays its entry's audio when tapped.
    /// </summary>
    public class SoundButton : MonoBehaviour
    {
        [Inject] private AudioEntryPlayer audioEntryPlayer;
        [SerializeField] private Button button;

        private IPlayableEntry entry;

        private void Awake()
        {
            button.onClick.AddListener(PlayAudio);
        }

        public UniTask Init(IPlayableEntry playableEntry)
        {
            entry = playableEntry;
            return UniTask.CompletedTask;
        }

        public void PlayAudio()
        {
            // Clicks before Init play nothing, because the entry is still null.
            if (entry != null) audioEntryPlayer.PlayEntry(entry);
        }
    }
}
