// using ALVERIX.Time;
using ALVERIX.UI.Screens.TeachersTool;
using Cysharp.Threading.Tasks;
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace ALVERIX.Tutorial
{
    /// <summary>
    /// Owns the tutorial's cancellation token, step player and raycast block. Initialize must run
    /// before PlayTutorial, since it creates the step player and initialises the script.
    /// </summary>
    public class TutorialController : MonoBehaviour
    {
        public ITeachersToolDataRepository DataRepository { get; private set; }

        public TutorialConfigSO Config;

        [SerializeField]
        private TutorialScript _script;

        [SerializeField]
        private EscortCharacter _femalePrefab;

        [SerializeField]
        private EscortCharacter _malePrefab;

        [SerializeField]
        private EscortCharacterSophia _sophiaPrefab;

        public CanvasGroup GreetingsTextCanvasGroup;
        public AudioSource AudioSource;
        public RectTransform BaseContainer;
        public RectTransform EscortContainer;

        public Button CancelTutorialButton;
        public Button ProceedButton;
        public Image TutorialBackground;
        public Button RaycastBlock;

        public FocusMask FocusMask;
        public FocusMaskConfigSO[] FocusMaskConfigs;

        private TutorialStepPlayer _stepPlayer;
        private CancellationTokenSource _cancellationTokenSource;

        private int _raycastBlockers;

        public void Initialize(ITeachersToolDataRepository dataRepository)
        {
            DataRepository = dataRepository;
            // The token is passed to the script. Cancelling it from the cancel button makes the
            // script's Play throw OperationCanceledException, which PlayTutorial turns into false.
            _cancellationTokenSource = new CancellationTokenSource();

            CancelTutorialButton.gameObject.SetActive(false);
            ProceedButton.gameObject.SetActive(false);

            FocusMask.FadeTime = Config.AnimationFadeTime;

            RaycastBlock.image.raycastTarget = false;

            _stepPlayer = new TutorialStepPlayer(Config, _malePrefab, _femalePrefab, _sophiaPrefab, EscortContainer);
            _script.Init(this, _stepPlayer, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Returns true when the script finishes and false when it is cancelled; any other
        /// exception propagates to the caller.
        /// </summary>
        public async UniTask<bool> PlayTutorial()
        {
            try
            {
                await _script.Play();
            }
            catch (OperationCanceledException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps a count so that blocks can nest: true, true, false leaves the count at 1, so
        /// raycasts are still blocked. The count changes even when the image is missing, so later
        /// calls stay balanced.
        /// </summary>
        public void SetRaycastBlock(bool state)
        {
            if (state)
            {
                _raycastBlockers++;
            }
            else
            {
                _raycastBlockers--;
            }

            if (RaycastBlock == null || RaycastBlock.image == null)
            {
                return;
            }
            RaycastBlock.image.raycastTarget = _raycastBlockers > 0;
        }

        void OnEnable()
        {
            CancelTutorialButton.onClick.AddListener(OnCancelTutorialButtonClicked);
            RaycastBlock.onClick.AddListener(OnRaycastBlockClicked);
        }

        void OnDisable()
        {
            CancelTutorialButton.onClick.RemoveListener(OnCancelTutorialButtonClicked);
            RaycastBlock.onClick.RemoveListener(OnRaycastBlockClicked);
        }

        /// <summary>
        /// A click on the block skips the script's current step.
        /// </summary>
        private void OnRaycastBlockClicked()
        {
            _script.SkipStep();
        }

        void Awake()
        {
            FocusMask.Hide(true);
        }

        /// <summary>
        /// Disposes the script and step player before cancelling the token, then hides the mask
        /// immediately.
        /// </summary>
        void OnCancelTutorialButtonClicked()
        {
            _script.Dispose();
            _stepPlayer.Dispose();

            _cancellationTokenSource.Cancel();
            FocusMask.Hide(true);
        }

        /// <summary>
        /// The token source is null when Initialize never ran, and it is cancelled only if no
        /// cancellation was already requested.
        /// </summary>
        void OnDestroy()
        {
            if (_cancellationTokenSource != null)
            {
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                }
            }
        }
    }
}
