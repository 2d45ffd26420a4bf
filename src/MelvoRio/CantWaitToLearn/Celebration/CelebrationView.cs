/*
 * Shows the end-of-year diploma screen. Awake shrinks the diploma to zero. Start hides the close
 * button, starts an endless ray spin and launches two tasks that nothing awaits: one fills the
 * diploma from the injected CelebrationViewData and then plays sounds and the entry animation, and
 * the other loads and plays the teacher's idle animation. The entry tween sequence ends by fading
 * the close button in. Clicking it stops the applause, unloads the scene this object lives in and
 * dispatches CelebrationClosedEvent.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.GoogleClassroom.Controller;
using MelvoRio.CantWaitToLearn.Localization;
using Zenject;
using Syvovo.Events;
using Cysharp.Threading.Tasks;
using TMPro;
using DG.Tweening;
using SRF;
using UniRx;


namespace MelvoRio.CantWaitToLearn.Celebration
{
    public class CelebrationView : MonoBehaviour
    {
        [SerializeField] private RectTransform raysContainer;
        [SerializeField] private RectTransform diplomaTransform;

        [Header("Diploma fields")]
        [SerializeField] private Image avatarImage;
        [SerializeField] private TMP_Text programmeAndGradeTextField;
        [SerializeField] private TextMeshProUGUI playerNameTextField;
        [SerializeField] private Button closeButton;
        [SerializeField] private AnimationComponent teacherAnimationComponent;

        /// <summary>
        /// Fetched in Start before LoadAndAnimateDiploma runs, because AnimateDiplomaIn builds its
        /// fade tween from it.
        /// </summary>
        private CanvasGroup closeButtonCanvasGroup;

        /// <summary>
        /// Seconds per full 360-degree turn of the rays.
        /// </summary>
        [SerializeField] private float rayContainerTweenDuration = 15f;

        /// <summary>
        /// Bound by CelebrationSceneInstaller to either the data from a parent container or that
        /// scene's serialized fallback.
        /// </summary>
        [Inject(Optional = true)] private CelebrationViewData viewData;
        [Inject] private AvatarImageProvider avatarImageProvider;
        [Inject] private LocalizationProvider localizationProvider;
        [Inject] protected AudioController audioController;
        [Inject] private SpritesheetProvider spritesheetProvider;
        [Inject] IEventDispatcher eventDispatcher;

        [Inject] private TextFieldSetter textFieldSetter;
        
        private void Awake()
        {
            // Zeroing the scale here, before Start, keeps the diploma invisible until
            // AnimateDiplomaIn scales it up.
            InitializeAnimations();
        }

        private void Start()
        {
            closeButtonCanvasGroup = closeButton.gameObject.GetIComponent<CanvasGroup>();
            // Stays invisible until the last step of the diploma sequence fades it to 1.
            closeButtonCanvasGroup.alpha = 0f;

            RotateRayContainer();

            // Neither task is awaited, so they run side by side and Start returns at once.
            LoadAndAnimateDiploma().Forget();
            LoadTeacher().Forget();

            // AddTo ties the subscription to this component, so it is disposed with it.
            closeButton
                .OnClickAsObservable()
                .Subscribe(_ =>
                {
                    audioController.PlayOneShot(AudioIds.Click);
                    audioController.StopSfx(AudioIds.Applause);

                    // Unloads whichever scene contains this GameObject, so the view closes its own
                    // scene.
                    SceneManager.UnloadSceneAsync(gameObject.scene);
                    eventDispatcher.DispatchEvent(new CelebrationClosedEvent());
                }).AddTo(this);
        }

        private async UniTask LoadTeacher()
        {
            // Waits until the end of the current frame's player loop before touching the animation
            // component.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            var teacherAnimationName = "CharacterIdle";
            // The spritesheet is fetched only when the component lacks the animation, so a later
            // run reuses the existing one.
            if(!teacherAnimationComponent.HasAnimation(teacherAnimationName))
            {
                SpritesheetData data = await spritesheetProvider.GetSpritesheetData(teacherAnimationName);
                teacherAnimationComponent.CreateAnimation(teacherAnimationName, data);
            }

            teacherAnimationComponent.PlayAnimation(teacherAnimationName, true);
        }

        private async UniTask LoadAndAnimateDiploma()
        {
            await PopulateDiploma();

            audioController.PlayOneShot(AudioIds.Fanfare);
            // Applause keeps going until the close handler calls StopSfx for it.
            audioController.PlaySfx(AudioIds.Applause, true);

            AnimateDiplomaIn();
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. Example: programmeLabel "Year 3 Maths",
        /// localized text "Grade" and gradeNumber 3 give the two lines "Year 3 Maths" and "Grade
        /// 3".
        /// </summary>
        private UniTask PopulateDiploma()
        {
            var playerSprite = avatarImageProvider.GetAvatarSpriteById(viewData.playerAvatarId);
            // When no sprite is found, the image keeps the sprite it already had.
            if (playerSprite != null)
            {
                avatarImage.sprite = playerSprite;
            }

            var gradeText = localizationProvider.GetText("end-of-year-celebration-grade");
            programmeAndGradeTextField.text = $"{viewData.programmeLabel}\n{gradeText} {viewData.gradeNumber}";

            textFieldSetter.SetText(playerNameTextField,viewData.playerName);

            return UniTask.CompletedTask;
        }

        private void InitializeAnimations()
        {
            diplomaTransform.localScale = Vector3.zero;
        }

        private void RotateRayContainer()
        {
            var endRotation = new Vector3(0f, 0f, 360f);

            // FastBeyond360 makes the 0 to 360 target a full turn instead of no movement. Loops -1
            // repeats forever, restarting after each turn.
            raysContainer.DORotate(endRotation, rayContainerTweenDuration, RotateMode.FastBeyond360)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Restart);
        }

        /// <summary>
        /// Timeline: the diploma scales from 0 to 1 over 1.5 s, then punches up to 0.3 extra scale
        /// for 0.5 s, and then the close button fades in over 1 s, so the button is fully visible 3
        /// s in. Separately, the 10-degree tilt rotates back to 0 over the same 1.5 s as the
        /// scale-in.
        /// </summary>
        private void AnimateDiplomaIn()
        {
            diplomaTransform.localRotation = Quaternion.Euler(0f, 0f, 10f);

            var scaleIn =  diplomaTransform.DOScale(1f, 1.5f).SetEase(Ease.InExpo);
            var loopPunch = diplomaTransform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.5f, 5, 0.5f)
                .SetEase(Ease.OutSine);

            var fadeIn = closeButtonCanvasGroup.DOFade(1f, 1f);

            DOTween.Sequence()
                .Append(scaleIn)
                .Append(loopPunch)
                .Append(fadeIn);

            diplomaTransform.DOLocalRotate(Vector3.zero, 1.5f)
                .SetEase(Ease.InExpo);
        }

    }
}
