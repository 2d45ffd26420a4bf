/*
 * Plays an array of clips one after another on a single AudioSource, waiting for each clip to end
 * before starting the next, and stops early when the token is cancelled. An empty array returns at
 * once.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ALVERIX
{
    [RequireComponent(typeof(AudioSource))]
    public class SequenceAudioSource : MonoBehaviour
    {
        [SerializeField] private AudioSource _audioSource;
        
        public async UniTask Play(AudioClip[] audioClips, CancellationToken cancellationToken)
        {
            foreach (var audioClip in audioClips)
            {
                _audioSource.clip = audioClip;
                _audioSource.Play();
                
                try
                {
                    // This polls every frame. Anything that makes isPlaying false, including Stop
                    // below, counts as the clip finishing and moves the loop to the next clip.
                    await UniTask.WaitUntil(() => _audioSource != null && !_audioSource.isPlaying, cancellationToken: cancellationToken);
                }
                catch (System.OperationCanceledException)
                {
                    // Cancellation halts the current clip and leaves the remaining clips unplayed.
                    _audioSource.Stop();
                    break;
                }
            }
        }

        public void Stop()
        {
            _audioSource.Stop();
        }
    }
}
