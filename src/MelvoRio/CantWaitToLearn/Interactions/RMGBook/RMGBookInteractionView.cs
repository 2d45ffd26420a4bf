/*
 * Builds and animates an interactive picture book. Init starts background setup that fills the
 * cover (title, credits, cover audio and illustration) and creates one page view for each
 * supported page. It then numbers the pages and, after a short wait, lowers a single shared font
 * size until no page text overflows. Page buttons and answer clicks are forwarded through the
 * three public subjects, so an outside consumer can drive navigation and scoring. Opening, closing
 * and cover changes come from animator triggers combined with delayed one-shot sounds. bookPages
 * and the longest-text fields are reset on every setup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using IEnumerableExtensions;
using UniRx;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.Exercise.Streetwise.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Interactions.ReadingContent;
using MelvoRio.CantWaitToLearn.Interactions.Shared.ReadingMiniGames;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.RMGBook
{

    public class RMGBookInteractionView : BaseInteractionView
    {
        [Inject] protected DiContainer diContainer;
        [Inject] protected WordsPhonicsLettersMediaProvider wordsMediaProvider;
        [Inject] protected BooksMediaProvider booksMediaProvider;
        [Inject, HideInInspector] public AudioController audioController;
        
        [Header("Book general")]
        [SerializeField] private Button bookStartButton;
        [SerializeField] private GameObject bookFront;
        [SerializeField] private GameObject bookBack;
        [SerializeField] private RectTransform bookTitleFrame;
        [SerializeField] private TMP_Text bookTitle;
        [SerializeField] private TMP_Text bookAuthor;
        [SerializeField] private Image bookCoverImage;
        [SerializeField] private LayoutGroup bookCoverLayoutGroup;
        [SerializeField] private SoundButton coverSoundButton;

        [Header("Book pages")]
        [SerializeField] private BookPageView booPagePrefab;
        [SerializeField] private Transform pagesContainer;
        [SerializeField] private Transform bookContainer;
        [SerializeField] private CanvasGroup CoverCanvasGroup;
        [SerializeField] private CanvasGroup spreadCanvasGroup;
        [SerializeField] private CanvasGroup BackCanvasGroup;
        [SerializeField] private Image bookContainerImage;

        [Header("other")]
        [SerializeField] private Sprite backgroundImageMiddle;
        [SerializeField] private Sprite backgroundImageStart;
        [SerializeField] private Sprite backgroundImageEnd;
        [SerializeField] private FitImageToParent fitImageToParent;
        [SerializeField] private Animator animator;

        /// <summary>
        /// Emits the Answer of the clicked question button; just before emitting,
        /// RenderQuestionPage stores that button's feedback component in lastClickedButton.
        /// </summary>
        public ISubject<BookData.PageQuestion.Answer> SubmittedAnswerRx = new Subject<BookData.PageQuestion.Answer>();
        /// <summary>
        /// Emits the constant 1 on every previous-button click from any page.
        /// </summary>
        public ISubject<int> PreviousPageRx = new Subject<int>();
        /// <summary>
        /// Emits the constant 1 on every next-page click from any page.
        /// </summary>
        public ISubject<int> NextPageRx = new Subject<int>();
        
        /// <summary>
        /// Rebuilt on each InitAsync in data.Pages order, skipping unhandled page types; the list
        /// index decides each page's numbers.
        /// </summary>
        private List<BookPageView> bookPages;
        public List<BookPageView> BookPages => bookPages;

        public Button BookStartButton => bookStartButton;

        /// <summary>
        /// Holds the component with the most characters across all pages; its current font size is
        /// the starting size for the uniform-size search.
        /// </summary>
        private TMP_Text largestTextComponent;
        private int largestTextLength;
        
        /// <summary>
        /// The first ShowFrontCover call bounces the cover instead of firing the animator trigger.
        /// </summary>
        private bool firstTimeBookOpen = true;
        
        /// <summary>
        /// The title frame grows only when the title height plus this padding exceeds
        /// frameMinHeight.
        /// </summary>
        int framePadding = 20;
        int frameMinHeight = 150;

        /// <summary>
        /// Returns at once while setup continues in the background, so BookPages may still be empty
        /// or partial when the caller resumes, and errors from setup do not reach the caller's
        /// await.
        /// </summary>
        public UniTask Init(BookData data)
        {
            InitAsync(data).Forget();
            return UniTask.CompletedTask;
        }

        private async UniTask InitAsync(BookData data)
        {
            bookPages = new List<BookPageView>();
            // Reset here so a second Init does not keep the maximum from an earlier book.
            largestTextComponent = null;
            largestTextLength = 0;
            
            ShowFrontCover();

            // Clears pages from any previous Init before new ones are created.
            foreach (Transform child in pagesContainer)
                Destroy(child.gameObject);


            bookTitle.text = data.Title;
            // if book has no title, hide frame and book title
            if (data.Title == null)
            {
                bookTitleFrame.gameObject.SetActive(false);
                bookTitle.gameObject.SetActive(false);
                // Removes the top padding that the title would otherwise take up on the cover.
                bookCoverLayoutGroup.padding.top = 0;
            }
            else
            {
                // Adjust the frame height based on the amount of title text
                AdjustFrame();
            }


            bookAuthor.text = data.FrontCredits;


            var coverAvailable = data.CoverAudio != null;
            coverSoundButton.gameObject.SetActive(coverAvailable);
            
            if (coverAvailable)
            {
                // Awaited so the cover button is ready before the page views are created.
                await coverSoundButton.Init(new BookAudioEntry() { AudioReference = data.CoverAudio });
            }

            if (data.CoverIllustration != null)
            {
                // With a cover illustration, the credits text is hidden and the title is forced
                // on.
                bookAuthor.enabled = false;
                bookCoverImage.sprite = await booksMediaProvider.GetBookImage(data.CoverIllustration);
                bookTitle.enabled = true;
                bookCoverImage.gameObject.SetActive(true);
                fitImageToParent.FitImage(bookCoverImage.gameObject.GetComponent<RectTransform>());
            }
            
            foreach (var page in data.Pages)
            {
                switch (page)
                {
                    case BookData.PageText pageText:
                        // bookPages.Count + 1 is read before the view is added, so the names run
                        // 1, 2, 3 in order.
                        await RenderPage($"Book Page {bookPages.Count + 1}", (view) => view.InitWithData(pageText, booksMediaProvider));
                        break;
                    case BookData.DoubleText pageText:
                        await RenderPage($"Book Page {bookPages.Count + 1}", (view) => view.InitWithData(pageText));
                        break;
                    case BookData.PageQuestion pageQuestion:
                        await RenderQuestionPage(pageQuestion);
                        break;
                    case BookData.PageWordList pageWordList:
                        await RenderPage($"Book Page {bookPages.Count + 1}", (view) => view.InitWithData(pageWordList, wordsMediaProvider));
                        break;
                    case BookData.PageLicense pageLicense:
                        await RenderPage($"Book Page {bookPages.Count + 1}", (view) => view.InitWithData(pageLicense));
                        break;
                    default:
                        // Unhandled pages are skipped: they are not added to bookPages and get no
                        // page numbers.
                        Debug.LogWarning($"[{GetType().Name}] Unhandled page type for page with id: {page.Id}");
                        break;
                }
            }

            // Until an answer is clicked, lastClickedButton points at the book container's
            // feedback component.
            lastClickedButton = bookContainer.GetComponent<ButtonPosNegFeedback>();

            foreach(var (view, index) in bookPages.WithIndex())
            {
                // Each view is a two-page spread: index 0 gets 2 and 3, and index 1 gets 4 and 5.
                var leftPageNumber = 2 * index + 2;
                var rightPageNumber = leftPageNumber + 1;
                
                view.SetPageNumbers(leftPageNumber, rightPageNumber);
            }
            
            // Waits at least one frame plus 100 ms, so text meshes exist before overflow is
            // measured.
            await Task.Yield();
            await Task.Delay(100);
            
            ApplyUniformFontSizeToAllPages();
        }
        
        private void AdjustFrame()
        {
            // Forces layout so that preferredHeight reflects the title text just assigned.
            Canvas.ForceUpdateCanvases();

           
            var bookTitleRectT = bookTitle.GetComponent<RectTransform>();
            var bookTitleHeight = bookTitle.preferredHeight;

            
            // Example: a height of 140 gives 160 > 150, so the frame becomes 160 and the text rect
            // 140; a height of 120 gives 140, so both sizes stay unchanged.
            if ( (bookTitleHeight +  framePadding) > frameMinHeight)
            {
                bookTitleFrame.sizeDelta = new Vector2(bookTitleFrame.sizeDelta.x, bookTitleHeight + framePadding);
                bookTitleRectT.sizeDelta = new Vector2(bookTitleRectT.sizeDelta.x, bookTitleHeight);
            } 
        }

        public void SetBackgroundImage(string pageLocation)
        {
            switch (pageLocation)
            {
                case "first":
                    bookContainerImage.sprite = backgroundImageStart;
                    break;
                case "middle":
                    bookContainerImage.sprite = backgroundImageMiddle;
                    break;
                case "last":
                    bookContainerImage.sprite = backgroundImageEnd;
                    break;
                // Any unrecognised location, including null, uses the middle sprite, the same as
                // "middle".
                default:
                    bookContainerImage.sprite = backgroundImageMiddle;
                    break;
            }
        }
        
        /// <summary>
        /// Plays the animation on click on opening of the book
        /// </summary>
        public void ShowFirstPage()
        {
            animator.SetTrigger("Open");
            // Plays the CloseBook clip 0.5 s after the Open trigger.
            PlaySoundAsync(0.5f, AudioIds.CloseBook).Forget();;
        }
        
        /// <summary>
        /// Plays the animation of closing the book to its back cover
        /// </summary>
        public async UniTask ShowBackCover()
        {
            animator.SetTrigger("ShowBack");
            // The close sound starts only after the book-close state has finished.
            await WaitForState(animator, "book-close");
            PlaySoundAsync(0f, AudioIds.CloseBook).Forget();
        }

        /// <summary>
        /// Polls once per frame on layer 0 and keeps waiting for as long as the state is not
        /// entered; normalizedTime reaching 1 means one full play of the state.
        /// </summary>
        public async UniTask WaitForState(Animator animator, string targetState)
        {
            // Wait until the state is reached
            while (!animator.GetCurrentAnimatorStateInfo(0).IsName(targetState))
            {
                await UniTask.Yield();
            }

            // Wait until the state finishes playing
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                await UniTask.Yield();
            }
        }

        public void ShowFrontCover()
        {
            if (firstTimeBookOpen)
            {
                BounceBook();
                PlaySoundAsync(0f, AudioIds.FlipBookPages).Forget();
                firstTimeBookOpen = false;
            }
            else 
            {
                // Calls after the first one return to the front cover through the animator.
                animator.SetTrigger("ShowFront");
                PlaySoundAsync(0f, AudioIds.CloseBook).Forget();
            }
        }

        private async UniTask RenderPage(string pageName, System.Func<BookPageView,UniTask> initWithData)
        {            
            var pageGameObject = diContainer.InstantiatePrefab(booPagePrefab, pagesContainer);
            pageGameObject.name = pageName;
            // Each new page becomes the first sibling, so the first page in the data ends up last
            // in the container and Unity UI draws it on top.
            pageGameObject.transform.SetAsFirstSibling();

            var newBookPageView = pageGameObject.GetComponent<BookPageView>();
            // The page is initialised before its buttons are wired and before it is added to
            // bookPages.
            await initWithData(newBookPageView);

            newBookPageView.NextButton.OnClickAsObservable().Subscribe(_ => NextPageRx.OnNext(1));
            newBookPageView.PrevButton.OnClickAsObservable().Subscribe(_ => PreviousPageRx.OnNext(1));

            bookPages.Add(newBookPageView);
        }

        private async UniTask RenderQuestionPage(BookData.PageQuestion pageQuestion)
        {
            var pageGameObject = diContainer.InstantiatePrefab(booPagePrefab, pagesContainer);
            pageGameObject.name = $"Question Page {bookPages.Count + 1}";
            pageGameObject.transform.SetAsFirstSibling();

            var newBookPageView = pageGameObject.GetComponent<BookPageView>();
            await newBookPageView.InitWithData(pageQuestion);

            // On question pages, answer clicks are forwarded instead of plain page content.
            newBookPageView.AnswerClickedRx.Subscribe(button =>
            {
                lastClickedButton = button.GetComponent<ButtonPosNegFeedback>();
                SubmittedAnswerRx.OnNext(button.Answer);
            });
            // Here the next step comes from nextButtonClickAfterTextConversion rather than a
            // NextButton click.
            newBookPageView.nextButtonClickAfterTextConversion.Subscribe(_ => NextPageRx.OnNext(1));
            newBookPageView.PrevButton.OnClickAsObservable().Subscribe(_ => PreviousPageRx.OnNext(1));


            bookPages.Add(newBookPageView);
        }

        private void AnimateAlpha(CanvasGroup targetCanvas, float targetAlpha, float duration, float delay = 0)
        {
            targetCanvas.DOFade(targetAlpha, duration).SetDelay(delay).SetEase(Ease.InOutSine);
            // Raycast blocking changes immediately, not after the fade: fading to 0 disables input
            // at once, and any other target enables it.
            targetCanvas.blocksRaycasts = targetAlpha != 0;
        }

        private void Move(bool moveRight, GameObject targetObject, float delay = 0.5f)
        {
            // Moves half the object's rect width; for example, a width of 800 shifts it by 400 in
            // the chosen direction.
            var moveDistance = targetObject.GetComponent<RectTransform>().rect.width * 0.5f;

            var currentPosition = targetObject.transform.position;
            var targetPosition = moveRight
                ? currentPosition + new Vector3(moveDistance, 0, 0)
                : currentPosition - new Vector3(moveDistance, 0, 0);

            targetObject.transform.DOMove(targetPosition, 0.5f).SetDelay(delay).SetEase(Ease.OutQuad);
            // The slide sound uses the same delay as the movement tween, so they start together.
            PlaySoundAsync(delay, AudioIds.SlideBook).Forget();
        }

        public async UniTask PlaySoundAsync(float delay, AudioIds audioID)
        {
            // Converts seconds to whole milliseconds; 0.5 becomes 500.
            await UniTask.Delay((int)(delay * 1000));
            // If no AudioController was injected, nothing plays.
            audioController?.PlayOneShot(audioID);
        }

        private void BounceBook()
        {
            float animationDuration = 0.5f;
            // Starts at 1.5 times the current scale and bounces to Vector3.one, not back to the
            // original scale.
            var newScale = bookFront.transform.localScale*1.5f;
            bookFront.transform.localScale = newScale;
            bookFront.transform.DOScale(Vector3.one, animationDuration).SetEase(Ease.OutBounce);
        }
        
        void ApplyUniformFontSizeToAllPages()
        {
            // Find the largest TextComponent
            foreach (var page in bookPages)
            {
                foreach (var textComponent in page.GetTextComponents())
                {
                    // Length is counted in characters, not by rendered size.
                    int textLength = textComponent.text.Length;
                    if (textLength > largestTextLength)
                    {
                        largestTextLength = textLength;
                        largestTextComponent = textComponent;
                    }
                }
            }
            // With no text on any page, font sizes are left unchanged.
            if (largestTextComponent == null) return;
            // Try sizes from large to small
            float fontSize = largestTextComponent.fontSize;
            bool isOverflowing;
            // Each pass applies the size to components in order until the first overflow, then
            // lowers the size by 1 and starts over. Example: starting at 40, with overflow at 40
            // and 39 but none at 38, the result is 38. The loop also stops when the size reaches
            // 0.
            do
            {
                isOverflowing = false;
                foreach (var page in bookPages)
                {
                    foreach (var textComponent in page.GetTextComponents())
                    {
                        // Auto sizing is turned off so the overflow check measures the exact size
                        // being tried.
                        textComponent.enableAutoSizing = false;
                        textComponent.fontSize = fontSize;
                        textComponent.ForceMeshUpdate();
                        if (textComponent.isTextOverflowing)
                        {
                            isOverflowing = true;
                            break;
                        }
                    }
                    if (isOverflowing)
                    {
                        fontSize--;
                        break;
                    }
                }
            } while (isOverflowing && fontSize > 0);
            
            // set font size as the found one to all pages
            foreach (var page in bookPages)
                foreach (var textComponent in page.GetTextComponents())
                {
                    // Set again for every component, because a pass that stopped early, or the
                    // loop ending at 0, can leave some components at an earlier size.
                    textComponent.fontSize = fontSize;
                    textComponent.ForceMeshUpdate();
                }
        }
    }
}
