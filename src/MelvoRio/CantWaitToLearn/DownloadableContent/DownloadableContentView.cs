/*
 * Runs a content-download screen: it lists programmes to choose from, confirms the download size,
 * shows progress, and hosts a tap-to-jump sheep minigame while the download runs. ShowPanel
 * switches between the four download panels. InitToggleStatusesForProgrammes builds one row per
 * programme from hidden templates, and UpdateDownloadSize and UpdateDownloadProgress write values
 * into localized texts. Start sets up the minigame and then points the progress text fields at the
 * minigame panel's texts, so later updates appear there. Taps scroll parallax layers left, make
 * the sheep jump and move the flock; ShouldReachFlock followed by WaitForMinigameCompletionAsync
 * ends the game once the jumping sheep is near the first flock sheep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Polyglot;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using Zenject;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.BuildPipeline;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;

namespace MelvoRio.CantWaitToLearn.DownloadableContent
{
    /// <summary>
    /// Implements IPointerDownHandler, so Unity's event system sends presses that hit this object's
    /// raycast targets to OnPointerDown.
    /// </summary>
    public class DownloadableContentView : MonoBehaviour, IPointerDownHandler
    {
        [Header("Panels")]
        [SerializeField] private GameObject chooseContentPanel;
        [SerializeField] private GameObject downloadConfirmationPanel;
        [SerializeField] private GameObject downloadProgressPanel;
        [SerializeField] private GameObject loadingPanel;
        [SerializeField] private GameObject interactiveDownloadPanel;

        [Header("Content Choose")]
        [SerializeField] private LocalizedTextMeshProUGUI downloadSizeText;
        [SerializeField] private Button cancelButton;
        [SerializeField] private Button confirmButton;
        [SerializeField] private ProgrammeDownloadSelectionView downloadSelectionTemplate;
        [SerializeField] private GameObject downloadSelectionSeparatorTemplate;

        [Header("Download Confirmation")]
        [SerializeField] private LocalizedTextMeshProUGUI downloadSizeConfirmText;
        [SerializeField] private Button cancelConfirmButton;
        [SerializeField] private Button startDownloadButton;

        [Header("Download Progress")]
        [SerializeField] private LocalizedTextMeshProUGUI downloadProgrammeTitleText;
        [SerializeField] private LocalizedTextMeshProUGUI downloadSizeProgressText;
        [SerializeField] private LocalizedTextMeshProUGUI downloadMessageText;
        [SerializeField] private LocalizedTextMeshProUGUI interactiveDownloadSizeProgressText;
        [SerializeField] private LocalizedTextMeshProUGUI interactiveDownloadMessageText;
        [SerializeField] private Image progressBarFill;

        [Header("Interactive Download")] 
        [SerializeField] private RectTransform[] worldContainers;
        [SerializeField] private Rigidbody2D jumpingObject;
        [SerializeField] private Collider2D jumpingObjectCollider;
        [SerializeField] private Collider2D shadowCollider;
        [SerializeField] private EdgeCollider2D groundCollider;
        [SerializeField] private RectTransform sheepRect;
        [SerializeField] private RectTransform shadowRect;
        [SerializeField] private RectTransform sheepsContainer;
        [SerializeField] private float force;
        [SerializeField] private RectTransform dust;
        [SerializeField] private Canvas canvas;
        [SerializeField] private RectTransform canvasRect;

        /// <summary>
        /// Every RectTransform under sheepsContainer except the container itself.
        /// GetComponentsInChildren also returns nested descendants, so child parts of a sheep are
        /// included.
        /// </summary>
        private RectTransform[] sheeps;
        private float moveDistance;
        /// <summary>
        /// This list, moveDistances, lastPositions and hasMoved are filled in worldContainers
        /// order, so index i always refers to worldContainers[i].
        /// </summary>
        private List<float> totalMovedDistance;
        private List<float> moveDistances;
        private List<Vector2> lastPositions;
        private bool isGrounded;
        private List<bool> hasMoved;
        /// <summary>
        /// Replaced in Start by the canvas width. It serves as the width of one tile in each
        /// looping layer.
        /// </summary>
        private float rectWidth = 1920;
        private bool shouldReachFlock;
        /// <summary>
        /// Time of the last press. TouchedTheGround compares it with the landing time so that a
        /// press made just before landing still triggers a jump.
        /// </summary>
        private float lastClickTimer;
        /// <summary>
        /// Measured in canvas-local units by IsSheepInRange.
        /// </summary>
        private float sheepDistanceRange = 200f;
        private Vector3[] initialWorldContainerPositions;
        private List<Vector3> initialSheepPositions;
        private Vector3 initialSheepContainerPosition;
        private Color originalDownloadMessageTextColor;
        private Color originalDownloadSizeProgressTextColor;
        /// <summary>
        /// Shared by the jump and by Squash, so the grass sound plays at most once per
        /// audioCooldown seconds, whichever triggers it.
        /// </summary>
        private float lastPlayedTime;
        private readonly List<GameObject> downloadSelectionSeparators = new List<GameObject>();

        public Button CancelButton => cancelButton;
        public Button ConfirmButton => confirmButton;
        public Button CancelConfirmButton => cancelConfirmButton;
        public Button StartDownloadButton => startDownloadButton;

        public GameObject ChooseContentPanel => chooseContentPanel;
        public GameObject DownloadConfirmationPanel => downloadConfirmationPanel;
        public GameObject DownloadProgressPanel => downloadProgressPanel;
        public GameObject LoadingPanel => loadingPanel;

        /// <summary>
        /// Holds the row clones currently shown. It is cleared and refilled by
        /// InitToggleStatusesForProgrammes.
        /// </summary>
        public List<ProgrammeDownloadSelectionView> DownloadSelectionViews { get; } = new List<ProgrammeDownloadSelectionView>();

        [Inject] protected AudioController audioController;
        [Inject] private readonly FeatureFlags featureFlags;
        
        /// <summary>
        /// Minimum gap in seconds between two grass sounds.
        /// </summary>
        private float audioCooldown = 0.25f;

        /// <summary>
        /// Hide deactivates the object, so Unity does not call Start until Show activates it for
        /// the first time. The minigame is therefore set up on first show.
        /// </summary>
        private void Awake()
        {
            Hide();
            ShowConfirmButton(false);
            ShowPanel(loadingPanel);
            progressBarFill.fillAmount = 0;
            // Shows 0 of 0 until UpdateDownloadSize supplies a total.
            downloadSizeProgressText.SetParameters(new object[] {0, 0});
            downloadProgrammeTitleText.gameObject.SetActive(false);
            downloadMessageText.Key = "download-content-progress-initializing";
            // The templates stay inactive; only the clones made from them are switched on.
            downloadSelectionTemplate.gameObject.SetActive(false);
            downloadSelectionSeparatorTemplate.gameObject.SetActive(false);
        }

        void Start()
        {
            // Must be read before InitiateInteractiveDownload, which sizes the ground collider and
            // the layer tiles from this width.
            rectWidth = canvasRect.rect.width;
            
            InitiateInteractiveDownload();
            // From here on, UpdateDownloadSize, UpdateDownloadProgress,
            // EndMinigameOnDownloadComplete and ResetView write to the minigame panel's texts. The
            // colours captured in InitiateInteractiveDownload come from the texts held before this
            // swap.
            downloadMessageText = interactiveDownloadMessageText;
            downloadSizeProgressText = interactiveDownloadSizeProgressText;
            // Checks the canvas width every frame and re-lays the duplicate tiles when it changes.
            // AddTo ties the subscription to this component's lifetime.
            Observable
                .EveryUpdate()
                .Where(_ => !Mathf.Approximately(canvasRect.rect.width, rectWidth))
                .Subscribe(_ =>
                {
                    rectWidth = canvasRect.rect.width;
                    OnCanvasChanged();
                }).AddTo(this);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
        
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Destroys earlier rows and separators, builds one row and one separator per status, then
        /// hides the last separator so separators appear only between rows. For example, 3 statuses
        /// give 3 rows and 2 visible separators. An empty list leaves nothing, and no separator is
        /// touched.
        /// </summary>
        public void InitToggleStatusesForProgrammes(
            List<IProgrammeRemoteContentStatus> programmeStatuses,
            Func<string, Programme.Model.Programme, bool> gradeIdInProgrammeNeedsDownload)
        {
            foreach (var selectionSeparator in downloadSelectionSeparators)
            {
                Destroy(selectionSeparator.gameObject);
            }
            foreach (var selectionView in DownloadSelectionViews)
            {
                Destroy(selectionView.gameObject);
            }
            // Destroy takes effect only at the end of the frame, so the lists are emptied at once
            // to keep the dead objects out of the rebuild.
            downloadSelectionSeparators.Clear();
            DownloadSelectionViews.Clear();
            
            foreach (var status in programmeStatuses)
            {
                InitToggleStatusForProgramme(status, gradeIdInProgrammeNeedsDownload);
            }

            if (downloadSelectionSeparators.Count > 0)
            {
                downloadSelectionSeparators.Last().gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Clones the row and separator templates into their templates' parents as last children,
        /// so rows follow call order. Each row is named after its programme id.
        /// </summary>
        public void InitToggleStatusForProgramme(IProgrammeRemoteContentStatus programmeStatus,
            Func<string, Programme.Model.Programme, bool> gradeIdInProgrammeNeedsDownload)
        {
            var programmeDownloadSelectionView
                = Instantiate(downloadSelectionTemplate, downloadSelectionTemplate.transform.parent, false);
            var selectionSeparator
                = Instantiate(downloadSelectionSeparatorTemplate, downloadSelectionSeparatorTemplate.transform.parent,
                    false);
            programmeDownloadSelectionView.Populate(programmeStatus, gradeIdInProgrammeNeedsDownload);
            programmeDownloadSelectionView.name = $"selection-view-{programmeStatus.Programme.Id}";
            programmeDownloadSelectionView.gameObject.SetActive(true);
            selectionSeparator.SetActive(true);
            downloadSelectionSeparators.Add(selectionSeparator);
            DownloadSelectionViews.Add(programmeDownloadSelectionView);
        }

        /// <summary>
        /// The size is passed through as given. The progress text starts at 0 of size, and the
        /// confirmation text receives the size as a string.
        /// </summary>
        public void UpdateDownloadSize(long size)
        {
            downloadSizeText.SetParameters(new object[] { size });
            downloadSizeProgressText.SetParameters(new object[] { 0, size });
            downloadSizeConfirmText.SetParameters(new object[] { size.ToString() });
        }
        
        /// <summary>
        /// Byte counts are turned into whole mebibytes by integer division, which drops the
        /// fraction. For example, 52428800 bytes gives 50, and 1.5 MiB gives 1.
        /// </summary>
        public void UpdateDownloadProgress(IRemoteContentService.IContentProgress progress, string programmeLabel, string downloadText)
        {
            progressBarFill.fillAmount = progress.TotalProgress01;
            long downloadedTotalMegaBytes = progress.DownloadedSizeBytes / (1024 * 1024);
            long totalMegaBytes = progress.TotalDownloadSizeBytes / (1024 * 1024);
            downloadSizeProgressText.SetParameters(new object[] { downloadedTotalMegaBytes, totalMegaBytes });
            downloadProgrammeTitleText.SetParameters(new object[] { programmeLabel });
            downloadProgrammeTitleText.gameObject.SetActive(true);
            // Shown again on every call, because the Finish case hides it.
            downloadSizeProgressText.gameObject.SetActive(true);
            switch (progress.Step)
            {
                case IRemoteContentService.IContentProgress.ProgressStep.Extraction:
                    // During extraction the downloaded figure is replaced by the total scaled by
                    // extraction progress and rounded up. For example, a total of 120 at 0.25
                    // gives 30, and at 0.251 it gives 31 (30.12 rounded up).
                    double extractedMegaBytes = Math.Ceiling(totalMegaBytes * progress.ExtractionProgress01);
                    downloadMessageText.Key = "download-content-progress-extracting";
                    downloadMessageText.SetParameters(new object[] { downloadText });
                    downloadSizeProgressText.SetParameters(new object[] { extractedMegaBytes, totalMegaBytes });
                    break;
                case IRemoteContentService.IContentProgress.ProgressStep.Finish:
                    downloadMessageText.Key = "download-content-progress-finished";
                    downloadSizeProgressText.gameObject.SetActive(false);
                    break;
                // Sets no parameters, so any values from an earlier call stay on the text.
                case IRemoteContentService.IContentProgress.ProgressStep.Initial:
                    downloadMessageText.Key = "download-content-progress-initializing";
                    break;
                case IRemoteContentService.IContentProgress.ProgressStep.Removal:
                    downloadMessageText.Key = "download-content-progress-removing";
                    downloadMessageText.SetParameters(new object[] { downloadText });
                    break;
                case IRemoteContentService.IContentProgress.ProgressStep.Download:
                    downloadMessageText.Key = "download-content-progress-downloading";
                    downloadMessageText.SetParameters(new object[] { downloadText });
                    break;
                // Any other step is shown as downloading.
                default:
                    downloadMessageText.Key = "download-content-progress-downloading";
                    downloadMessageText.SetParameters(new object[] { downloadText });
                    break;
            }
        }

        /// <summary>
        /// Turns both progress texts to a fixed green and rings the bell. ResetView restores the
        /// stored colours.
        /// </summary>
        public void EndMinigameOnDownloadComplete()
        {
            downloadMessageText.Text.color = new Color(0f, 0.6705882f, 0.3098039f, 1f);
            downloadSizeProgressText.Text.color = new Color(0f, 0.6705882f, 0.3098039f, 1f);
            audioController.PlayOneShot(AudioIds.Bell, 1f);
        }

        public void ShowConfirmButton(bool show)
        {
            confirmButton.gameObject.SetActive(show);
        }

        public void ShowCancelButton(bool show)
        {
            cancelButton.gameObject.SetActive(show);
        }

        public void ShowCancelConfirmationButton(bool show)
        {
            cancelConfirmButton.gameObject.SetActive(show);
        }

        /// <summary>
        /// Show a single panel and hide the others.
        /// </summary>
        public void ShowPanel(GameObject panel)
        {
            // Only the panel passed in stays active. Passing any other object, including null,
            // hides all four. interactiveDownloadPanel is not handled here.
            chooseContentPanel.SetActive(panel == chooseContentPanel);
            downloadConfirmationPanel.SetActive(panel == downloadConfirmationPanel);
            downloadProgressPanel.SetActive(panel == downloadProgressPanel);
            loadingPanel.SetActive(panel == loadingPanel);
        }

        private void InitiateInteractiveDownload()
        {
            // Stores the colours of the current message and size texts so that ResetView can
            // restore them later.
            originalDownloadMessageTextColor = downloadMessageText.Text.color;
            originalDownloadSizeProgressTextColor = downloadSizeProgressText.Text.color;
            interactiveDownloadPanel.SetActive(true);

            // Stretches the ground edge across the canvas: the first point moves to the right edge
            // and the last point to the left edge, while middle points keep their positions. With
            // a width of 1920, those x values are 960 and -960.
            float maxX = rectWidth * 0.5f;
            float minX = -rectWidth * 0.5f;

            Vector2[] colliderPoints = groundCollider.points;

            colliderPoints[0] = new Vector2(maxX, colliderPoints[0].y);
            colliderPoints[colliderPoints.Length - 1] = new Vector2(minX, colliderPoints[colliderPoints.Length - 1].y);

            groundCollider.points = colliderPoints;

            // One jump scrolls the front layer by a sixth of the canvas width. Each later layer
            // scrolls 0.6 times as far as the one before.
            moveDistance = rectWidth / 6;
            float distanceDecreaseCoefficient = 0.6f;
            
            // set up list positions for looping of containers
            for (int i = 0; i < worldContainers.Length; i++)
            {
                // Each container's first child is cloned twice, with the clones placed one and two
                // canvas widths to its right. This gives three tiles side by side, which
                // MoveAndRearrangeChildren cycles.
                RectTransform originalLayer = worldContainers[i].transform.GetChild(0).GetComponent<RectTransform>();
                for (int j = 0; j < 2; j++)
                {
                    RectTransform newLayer = Instantiate(originalLayer, originalLayer.parent);
                    newLayer.name = originalLayer.name + "_Duplicate" + (j + 1);
                    newLayer.anchorMin = originalLayer.anchorMin;
                    newLayer.anchorMax = originalLayer.anchorMax;
                    newLayer.pivot = originalLayer.pivot;
                    newLayer.anchoredPosition = new Vector2(originalLayer.anchoredPosition.x + rectWidth * (j + 1),
                        originalLayer.anchoredPosition.y);
                }
            }

            // set up current positions for calculations at move world method
            initialWorldContainerPositions = new Vector3[worldContainers.Length];
            for (int i = 0; i < worldContainers.Length; i++)
            {
                initialWorldContainerPositions[i] = worldContainers[i].anchoredPosition;
            }

            // Animates the jumping sheep here; each flock sheep is animated at the end of this
            // method.
            StartIdleAnimation(sheepRect);

            hasMoved = new List<bool>();
            totalMovedDistance = new List<float>();
            lastPositions = new List<Vector2>();
            moveDistances = new List<float>();
            
            // Gives each layer its scroll distance. For a width of 1920 the distances are 320,
            // 192, 115.2, and so on, which makes the layers move at different speeds.
            foreach (var container in worldContainers)
            {
                hasMoved.Add(false);
                totalMovedDistance.Add(0f);
                lastPositions.Add(container.anchoredPosition);
                moveDistances.Add(moveDistance);
                moveDistance *= distanceDecreaseCoefficient;
            }
            
            // ignore collisions between sheep object and shadow object
            if (jumpingObjectCollider != null && shadowCollider != null)
            {
                // Keeps the shadow's collider from blocking the jumping sheep's body.
                Physics2D.IgnoreCollision(jumpingObjectCollider, shadowCollider, true);
            }

            initialSheepContainerPosition = sheepsContainer.anchoredPosition;
            // The container itself is dropped, so only its descendants count as sheep.
            sheeps = sheepsContainer.GetComponentsInChildren<RectTransform>();
            sheeps = Array.FindAll(sheeps, child => child != sheepsContainer);

            initialSheepPositions = new List<Vector3>();

            // Positions are stored in hierarchy order. ResetView restores them by index and relies
            // on the same order and count of descendants.
            foreach (var rt in sheepsContainer.GetComponentsInChildren<RectTransform>())
            {
                if (rt != sheepsContainer.transform)
                {
                    initialSheepPositions.Add(rt.anchoredPosition);
                }
            }

            foreach (var sheep in sheeps)
            {
                StartIdleAnimation(sheep);
            }
        }

        /// <summary>
        /// Re-places tiles 1 and 2 one and two widths to the right of whichever tile is first,
        /// using the new width. Each container needs at least three children, as created in
        /// InitiateInteractiveDownload.
        /// </summary>
        private void OnCanvasChanged()
        {
            for (int i = 0; i < worldContainers.Length; i++)
            {
                RectTransform originalLayer = worldContainers[i].transform.GetChild(0).GetComponent<RectTransform>();
                for (int j = 1; j <= 2; j++)
                {
                    RectTransform newLayer = worldContainers[i].transform.GetChild(j).GetComponent<RectTransform>();
                    newLayer.anchoredPosition = new Vector2(originalLayer.anchoredPosition.x + rectWidth * j,
                        originalLayer.anchoredPosition.y);
                }
            }
        }
        
        /// <summary>
        /// Puts the flock and each sheep back in their stored positions, clears flock mode,
        /// restores the text colours and restarts the looping ambience. The world layers and the
        /// jumping sheep are not moved back.
        /// </summary>
        public void ResetView()
        {
            sheepsContainer.anchoredPosition = initialSheepContainerPosition;
            shouldReachFlock = false;
            RectTransform[] childRects = sheepsContainer.GetComponentsInChildren<RectTransform>();

            int index = 0;

            foreach (var rt in childRects)
            {
                if (rt != sheepsContainer.transform)
                {
                    rt.anchoredPosition = initialSheepPositions[index];
                    index++;
                }
            }
            
            downloadMessageText.Text.color = originalDownloadMessageTextColor;
            downloadSizeProgressText.Text.color = originalDownloadSizeProgressTextColor;
            audioController.PlayBackgroundMusic(AudioIds.Ambience, loop: true);

        }

        /// <summary>
        /// Replaces the canvas used for coordinate conversions and collects the sheep again from
        /// sheepsContainer.
        /// </summary>
        public void SetUpReferences(Canvas newCanvas)
        {
            canvas = newCanvas;
            sheeps = sheepsContainer.GetComponentsInChildren<RectTransform>();
            sheeps = Array.FindAll(sheeps, child => child != sheepsContainer);
        }
        
        public void ShouldReachFlock()
        {
            shouldReachFlock = true;
        }

        /// <summary>
        /// The press time is recorded even while airborne. A jump happens only when grounded, and
        /// isGrounded is set back to true only through SetGroundedStatus, so until that is called
        /// presses do nothing. Clearing it right away stops repeated presses from stacking jumps.
        /// </summary>
        public async void OnPointerDown(PointerEventData eventData)
        {
            lastClickTimer = Time.time;
            
            if (isGrounded)
            {
                SetGroundedStatus(false);
                MoveWorldContainer();
                await moveSheepsAway();
            }
        }

        /// <summary>
        /// Gives a short buffer for presses. For example, a press at 3.00 s and a landing at 3.15 s
        /// differ by 0.15 s, which is under 0.2, so the sheep jumps again. isGrounded is not
        /// checked here.
        /// </summary>
        public async void TouchedTheGround()
        {
            if (Time.time - lastClickTimer < 0.2f)
            {
                SetGroundedStatus(false);
                MoveWorldContainer();
                await moveSheepsAway();
            }
        }

        private void MoveWorldContainer()
        {
            // Squashes the sheep for 0.1 s, then applies the upward impulse, shrinks the shadow,
            // stretches the sheep and returns it to normal scale. The physics jump therefore
            // starts only after the squash finishes.
            sheepRect.DOScale(new Vector3(1.2f, 0.8f, 1f), 0.1f).OnComplete(() =>
            {
                jumpingObject.AddForce(Vector3.up * force, ForceMode2D.Impulse);
                shadowRect.localScale = new Vector3(0.6f, 0.6f, 1f);

                if (Time.time - lastPlayedTime > audioCooldown)
                {
                    audioController.PlayOneShot(AudioIds.Grass, 1f);
                    lastPlayedTime = Time.time;
                }
                
                sheepRect.DOScale(new Vector3(0.8f, 1.2f, 1f), 0.2f).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    sheepRect.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
                });
            });

            // Dust is placed 26 units right of the sheep only when it is inactive. If it is
            // already showing, it keeps its position and just slides further.
            if (!dust.gameObject.activeSelf)
            {
                dust.DOKill();
                dust.gameObject.SetActive(false);
                dust.anchoredPosition = new Vector2(sheepRect.anchoredPosition.x + 26, sheepRect.anchoredPosition.y);
                dust.gameObject.SetActive(true);
            }

            // Slides the dust left by the front layer's distance, so it moves with the ground.
            dust.DOAnchorPos(dust.anchoredPosition - new Vector2(moveDistances[0], 0), 1);

            for (int i = 0; i < worldContainers.Length; i++)
            {
                RectTransform worldLayer = worldContainers[i];
                int index = i;
                // Each layer slides left by its own distance over one second, starting from its
                // current position.
                worldLayer.DOAnchorPos(worldLayer.anchoredPosition - new Vector2(moveDistances[i], 0), 1)
                    .OnUpdate(() =>
                    {
                        Vector2 currentPosition = worldLayer.anchoredPosition;
                        // Positive while the layer moves left, so the total grows with each frame
                        // of scrolling.
                        float deltaX = (lastPositions[index] - currentPosition).x;
                        totalMovedDistance[index] += deltaX;
                        lastPositions[index] = currentPosition;
                        
                        // Once a layer has scrolled a full width, its leftmost tile is moved to
                        // the right end. For example, with a width of 1920 and steps of 320, this
                        // happens after about six jumps. hasMoved allows at most one recycle per
                        // tween and is cleared when the tween completes.
                        if (totalMovedDistance[index] >= rectWidth && !hasMoved[index])
                        {
                            MoveAndRearrangeChildren(worldLayer);
                            totalMovedDistance[index] = 0;
                            hasMoved[index] = true;
                        }
                    }).OnComplete(() => hasMoved[index] = false);
            }
        }

        /// <summary>
        /// Moves the first tile one width to the right of the last tile and makes it the last
        /// sibling. The second tile, now at index 0, is kept first. Tiles A, B, C become B, C, A,
        /// with A placed after C.
        /// </summary>
        private void MoveAndRearrangeChildren(RectTransform worldLayer)
        {
            if (worldLayer.childCount > 1)
            {
                RectTransform firstChild = worldLayer.GetChild(0).GetComponent<RectTransform>();
                RectTransform secondChild = worldLayer.GetChild(1).GetComponent<RectTransform>();
                RectTransform lastChild = worldLayer.GetChild(worldLayer.childCount - 1).GetComponent<RectTransform>();

                Vector2 newPos = new Vector2(lastChild.anchoredPosition.x + rectWidth, firstChild.anchoredPosition.y);
                firstChild.anchoredPosition = newPos;
                
                firstChild.SetAsLastSibling();
                secondChild.SetAsFirstSibling();
            }
        }

        public void SetGroundedStatus(bool status)
        {
            isGrounded = status;
        }

        /// <summary>
        /// Undoes the 0.6 shadow scale set when the jump starts.
        /// </summary>
        public void ResetShadowSize()
        {
            shadowRect.localScale = Vector3.one;
        }

        /// <summary>
        /// Landing effect: plays the grass sound (subject to the shared cooldown), restarts the
        /// dust at the sheep's own position without the jump's offset, and squashes the sheep with
        /// a bounce before returning it to normal scale.
        /// </summary>
        public void Squash() 
        {
            if (Time.time - lastPlayedTime > audioCooldown)
            {
                audioController.PlayOneShot(AudioIds.Grass, 1f);
                lastPlayedTime = Time.time;
            }
            dust.DOKill();
            dust.gameObject.SetActive(false);
            dust.anchoredPosition = sheepRect.anchoredPosition;
            dust.gameObject.SetActive(true);
            sheepRect.DOScale(new Vector3(1.2f, 0.8f, 1f), 0.2f).SetEase(Ease.OutBounce).OnComplete(() =>
            {
                sheepRect.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
            });
        }

        /// <summary>
        /// Adds 0.08 to the y scale over 0.5 s and then reverses. Two yoyo loops make one
        /// up-and-down cycle, so this does not repeat. A random delay of 0 to 1 s keeps sheep out
        /// of step with each other.
        /// </summary>
        private void StartIdleAnimation(RectTransform rect)
        {
            float scaleAmount = 0.08f;
            float randomOffset = UnityEngine.Random.Range(0f,1f);

            rect.DOBlendableScaleBy(new Vector3(0, scaleAmount, 0), 0.5f)
                .SetDelay(randomOffset)
                .SetEase(Ease.InOutSine)
                .SetLoops(2, LoopType.Yoyo);
        }

        /// <summary>
        /// Needs at least two sheep, because it measures from sheeps[1]. That sheep's position is
        /// converted into canvas-local space, and the gap is taken to the x of half the canvas
        /// width. For example, a width of 1920 and x = 700 give 260.
        /// </summary>
        private async UniTask moveSheepsAway()
        {
            List<UniTask> animationTasks = new List<UniTask>();
            RectTransform referencedSheep = sheeps[1];
            Vector2 localSheepPos =
                canvas.GetComponent<RectTransform>().InverseTransformPoint(referencedSheep.transform.position);
            float distanceLeftSide = (rectWidth / 2) - localSheepPos.x;
            
            // In flock mode, or when the gap is under 150, the whole flock slides left with the
            // front layer instead. The method returns without waiting for that tween.
            if (shouldReachFlock || distanceLeftSide < 150f)
            {
                sheepsContainer.DOAnchorPos(sheepsContainer.anchoredPosition - new Vector2(moveDistances[0], 0f), 1);
                return;
            }

            // Each sheep moves right by the gap over a random 1 to 2 s, after a random 0 to 0.3 s
            // delay, and bobs up 20 units in 0.1 s yoyo steps. For example, a 1.5 s move gives
            // (int)(7.5) * 2 = 14 bobs, which take 1.4 s.
            foreach (RectTransform rect in sheeps)
            {
                float animationTime = UnityEngine.Random.Range(1f, 2f);
                float delay = UnityEngine.Random.Range(0f, 0.3f);
                Vector2 xMove = new Vector2(distanceLeftSide, 0f);
                UniTaskCompletionSource completionSource = new UniTaskCompletionSource();

                Sequence sheepAnimation = DOTween.Sequence();
                Tween moveAnimation = rect.DOBlendableMoveBy(xMove, animationTime).SetEase(Ease.Linear);
                sheepAnimation.Insert(0, moveAnimation);

                float yMoveRange = 20f;
                Tween bobAnimation = rect.DOBlendableMoveBy(new Vector2(0f, yMoveRange), 0.1f).SetLoops((int)(animationTime / 0.2f) * 2, LoopType.Yoyo).SetEase(Ease.InOutQuad);
                sheepAnimation.Insert(0, bobAnimation);

                sheepAnimation.SetDelay(delay).OnComplete(() =>
                {
                    completionSource.TrySetResult();
                });
                
                animationTasks.Add(completionSource.Task);
            }

            // Finishes only when every sheep's sequence has completed. The await in OnPointerDown
            // and TouchedTheGround ends with the slowest sheep.
            await UniTask.WhenAll(animationTasks);
        }

        /// <summary>
        /// Converts both world positions to screen points through the canvas camera, then into the
        /// canvas rectangle's local space, and compares their straight-line distance with range.
        /// </summary>
        private bool IsSheepInRange(RectTransform rect1, RectTransform rect2, Canvas canvas, float range)
        {
            Vector3 screenPos1 = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, rect1.position);
            Vector3 screenPos2 = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, rect2.position);
            
            Vector2 localPos1;
            Vector2 localPos2;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, screenPos1, canvas.worldCamera, out localPos1);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, screenPos2, canvas.worldCamera, out localPos2);
            
            return Vector2.Distance(localPos1, localPos2) <= range;
        }
        
        /// <summary>
        /// While flock mode is on, checks every 0.5 s whether the jumping sheep is within 200 units
        /// of the first flock sheep in hierarchy order. On success it stops the music and completes
        /// the source with true. Cancellation is checked only after each delay and check, so it can
        /// take up to about 0.5 s to notice.
        /// </summary>
        public async UniTask WaitForMinigameCompletionAsync(UniTaskCompletionSource<bool> minigameCompletionSource, CancellationToken cancellationToken)
        {
            while (shouldReachFlock)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(0.5f));

                if (IsSheepInRange(sheepRect, sheeps.First(), canvas, sheepDistanceRange))
                {
                    StopMusic();
                    minigameCompletionSource.TrySetResult(true);
                    break;
                }
            
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
            }
        
            // If not cancelled, this waits for the source to complete. When flock mode was off
            // from the start, it waits until something else completes the source.
            if (!cancellationToken.IsCancellationRequested)
            {
                await minigameCompletionSource.Task;
            }
        }
        
        /// <summary>
        /// Also called when the minigame completes in WaitForMinigameCompletionAsync.
        /// </summary>
        public void StopMusic()
        {
            audioController.StopBackgroundMusic();
        }
    }
}
