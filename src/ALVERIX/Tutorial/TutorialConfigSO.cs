/*
 * Asset holding the tutorial's shared settings: the start sound, the step list that stages index
 * by number, and the fade times, character offset and focus-mask delay.
 */
using UnityEngine;

namespace ALVERIX.Tutorial
{
    [CreateAssetMenu(fileName = "Tutorial Configuration", menuName = "Tutorial Configuration")]
    public class TutorialConfigSO : ScriptableObject
    {
        public AudioClip TutorialStartedSound;
        public TutorialStepSO[] Steps;
        
        public float AnimationFadeTime = 1f;
        public float SpeechBubbleFadeTime = 0.5f;
        public float EscortCharacterScreenOffset = 50f;
        public int SecondsUntilFocusMaskInvoke = 5;
    }
}
