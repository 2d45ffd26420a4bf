/*
 * Manages three escort characters (male, female and Sophia). They are instantiated once from
 * prefabs into a container and kept inactive and hidden until a step needs one. PlayStep picks the
 * character for a step and fades out the previous one if the character or side changes. It then
 * positions and fades in the chosen one and has it speak the step's text and audio. Repeat clicks
 * from any character are relayed through OnRepeat. _activeCharacter carries the visible character
 * from step to step, and HideCharacter clears it.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using SRF;
using UnityEngine;

namespace ALVERIX.Tutorial
{
    public class TutorialStepPlayer : IDisposable
    {
        public event Action OnRepeat;
        
        private readonly TutorialConfigSO _config;
        private readonly EscortCharacter _female;
        private readonly EscortCharacter _male;
        private readonly EscortCharacterSophia _sophia;
        
        private EscortCharacter _activeCharacter;
        
        public EscortCharacter ActiveCharacter => _activeCharacter;

        public TutorialStepPlayer(TutorialConfigSO config, EscortCharacter malePrefab, EscortCharacter femalePrefab, EscortCharacterSophia sophiaPrefab, RectTransform escortContainer)
        {
            if (escortContainer.childCount > 0)
            {
                // Clears earlier contents, so the container holds just the three characters
                // created here.
                escortContainer.DestroyChildren();    
            }

            _config = config;

            _male = UnityEngine.Object.Instantiate(malePrefab, escortContainer);
            _male.Init(EscortCharacterType.Male, _config.SpeechBubbleFadeTime, _config.EscortCharacterScreenOffset);
            _male.OnRepeatClicked += OnRepeatClicked;
            _male.gameObject.SetActive(false);
            // A zero fade time makes it start invisible without an animation.
            _male.Hide(0f);

            _female = UnityEngine.Object.Instantiate(femalePrefab, escortContainer);
            _female.Init(EscortCharacterType.Female, _config.SpeechBubbleFadeTime, _config.EscortCharacterScreenOffset);
            _female.OnRepeatClicked += OnRepeatClicked;
            _female.gameObject.SetActive(false);
            _female.Hide(0f);

            _sophia = UnityEngine.Object.Instantiate(sophiaPrefab, escortContainer);
            _sophia.Init(EscortCharacterType.Sophia, _config.SpeechBubbleFadeTime, _config.EscortCharacterScreenOffset);
            _sophia.OnRepeatClicked += OnRepeatClicked;
            _sophia.gameObject.SetActive(false);
            _sophia.Hide(0f);


        }

        private void OnRepeatClicked()
        {
            OnRepeat?.Invoke();
        }

        public async UniTask PlayStep(TutorialStepSO step, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            
            if (_activeCharacter != null)
            {
                // The character stays visible when it is the same one on the same side; Show below
                // still runs.
                if (_activeCharacter.Type != step.CharacterType || _activeCharacter.HorizontalAnchor != step.HorizontalAnchor)
                {
                    await _activeCharacter.Hide(_config.AnimationFadeTime);
                }
            }
            
            // Any type other than Male or Female selects Sophia.
            var character = step.CharacterType == EscortCharacterType.Male ? _male : step.CharacterType == EscortCharacterType.Female ? _female : _sophia;
            if (!character.gameObject.activeSelf)
            {
                character.gameObject.SetActive(true); 
            }
            _activeCharacter = character;
            character.SetAnchoredPosition(step.HorizontalAnchor);
            
            await character.Show(_config.AnimationFadeTime);
            // Checked after the fade-in, so a cancel during it stops the step before the character
            // speaks.
            cancellationToken.ThrowIfCancellationRequested();
            
            await character.Say(step.AudioClips, step.Text, step.HorizontalAnchor, cancellationToken, step.BubbleOffset);
        }

        public async UniTask HideCharacter()
        {
            if (_activeCharacter != null)
            {
                await _activeCharacter.Hide(_config.AnimationFadeTime);
                _activeCharacter = null;
            }
        }
        public void Dispose()
        {
            _male.Dispose();
            _female.Dispose();
            _sophia.Dispose();
        }
    }
}
