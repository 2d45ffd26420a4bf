/*
 * Renders one spread of an in-game book and animates its page turns. Each InitWithData overload
 * fills the spread from one kind of page record. It first resets every text, image mask and
 * element group, then shows an illustration, the page texts and the sound buttons built from the
 * stored audio hashes; the text's bottom inset depends on whether the page has narration. Question
 * pages instead create answer buttons whose clicks are relayed through AnswerClickedRx, and the
 * owner then calls MarkAnswerSelected and TurnQuestionButtonsToText. AnimateOut runs on the
 * leaving page and AnimateIn on the arriving one, and both use PlayFrameAnimation to step sprites
 * while rotating the content.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UniRx;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.Content;
using System.Linq;
using MelvoRio.CantWaitToLearn.Interactions.Shared.ReadingMiniGames;
using MelvoRio.CantWaitToLearn.Interactions.ReadingContent;

namespace MelvoRio.CantWaitToLearn.Interactions.RMGBook
{
	public class BookPageView : MonoBehaviour
	{
		[SerializeField] private Transform leftSide;
		[SerializeField] private Transform rightSide;
		/// <summary>
		/// Shown on every non-question page and hidden on question pages; ResetPage always sets
		/// these to the opposite of questionAnswersElementsContainers.
		/// </summary>
		[SerializeField] private List<GameObject> bookPageElementsContainer;
		[SerializeField] private List<GameObject> questionAnswersElementsContainers;
		[SerializeField] private Button nextButton;
		public Button NextButton => nextButton;
		[SerializeField] private Button prevButton;
		public Button PrevButton => prevButton;
		[SerializeField] private FitImageToParent fitImageToParent;

		[Header("Page elements ImageText")]
		[SerializeField] private Image leftPageImage;
		[SerializeField] private Image rightPageImage;
		[SerializeField] private GameObject leftImagePageMask;
		[SerializeField] private GameObject rightImagePageMask;
		[SerializeField] private TMP_Text leftPageText;
		[SerializeField] private TMP_Text rightPageText;
		[SerializeField] private TMP_Text licenseUpperText;
		[SerializeField] private TMP_Text licenseBottomText;
		[SerializeField] private SoundButton leftSoundButton;
		[SerializeField] private SoundButton rightSoundButton;
		[SerializeField] private TMP_Text pageNumberLeftText;
		[SerializeField] private TMP_Text pageNumberRightText;
		/// <summary>
		/// Audio hashes for the page now shown; null or empty means that side has no sound button.
		/// PlayAudioOnPage and the audio button setup read them after InitWithData sets them.
		/// </summary>
		private string leftAudioId;
		private string rightAudioId;

		[Header("Page elements QuestionAnswers")]
		[SerializeField] private TMP_Text questionText;
		[SerializeField] private RectTransform answerButtonsContainer;
		[SerializeField] private AnswerButton answerButtonPrefab;
		/// <summary>
		/// Buttons for the current question page, rebuilt on each question InitWithData and null
		/// after ClearAnswerButtons.
		/// </summary>
		private AnswerButton[] answerButtons;
		public UniRx.ISubject<AnswerButton> AnswerClickedRx = new UniRx.Subject<AnswerButton>();

		[Header("Animation")]
		[SerializeField] private Image leftFlipImage;
		[SerializeField] private Image rightFlipImage;
		[SerializeField] private RectTransform leftContent;
		[SerializeField] private RectTransform rightContent;
		[SerializeField] private Sprite[] flipInFrames;
		[SerializeField] private Sprite[] flipOutFrames;
		/// <summary>
		/// Seconds between animation frames; PlayFrameAnimation turns it into a 30 ms wait per
		/// frame.
		/// </summary>
		private float frameDelay = 0.03f;

		public UniRx.Subject<Unit> nextButtonClickAfterTextConversion = new UniRx.Subject<Unit>();
		private System.IDisposable nextButtonTextConversionSubscription;

		[Inject, HideInInspector] public AudioController audioController;
		[Inject, HideInInspector] public DiContainer diContainer;

		/// <summary>
		/// Illustration on the left, text and narration on the right. The image is awaited before
		/// the text is set, so the caller's await covers image loading. The sound buttons are
		/// started but not awaited, because InitBookAudioButtons is async void.
		/// </summary>
		public async UniTask InitWithData(BookData.PageText page, BooksMediaProvider mediaProvider)
		{
			leftAudioId = null;
			rightAudioId = page.Audio?.hash;

			ResetPage(page.Illustration != null, false, false);

			if(page.Illustration != null)
			{
				ShowImage(leftPageImage, await mediaProvider.GetBookImage(page.Illustration));
			}

			SetText(rightPageText, ReplaceHyphens(page.Text), rightAudioId, 100, 175);
			
			InitBookAudioButtons();
		}

		/// <summary>
		/// Two text pages, each with its own narration and no images.
		/// </summary>
		public UniTask InitWithData(BookData.DoubleText page)
		{
			leftAudioId = page.FirstAudio?.hash;
			rightAudioId = page.SecondAudio?.hash;

			ResetPage(false, false, false);

			SetText(leftPageText, ReplaceHyphens(page.FirstText), leftAudioId, 100, 175);
			SetText(rightPageText, ReplaceHyphens(page.SecondText), rightAudioId, 100, 175);

			InitBookAudioButtons();
			return UniTask.CompletedTask;
		}

		/// <summary>
		/// Single-word page: the word's illustration on the left and its spelling on the right. The
		/// spelling uses larger insets (120 or 310) than book text, and the audio is wrapped as a
		/// word entry. If page.Word or any of its parts is null, that part stays empty.
		/// </summary>
		public async UniTask InitWithData(BookData.PageWordList page, WordsPhonicsLettersMediaProvider mediaProvider)
		{
			leftAudioId = null;
			rightAudioId= page.Word?.Audio?.hash;

			ResetPage(page.Word?.Illustration != null, false, false);

			if(page.Word?.Illustration != null)
				ShowImage(leftPageImage, await mediaProvider.GetWordImage(page.Word.Illustration));

			SetText(rightPageText, ReplaceHyphens(page.Word?.Spelling), rightAudioId, 120, 310);

			InitWordAudioButtons();
		}

		/// <summary>
		/// Only the two license texts are filled. Both audio ids are cleared, so both sound buttons
		/// are hidden.
		/// </summary>
		public UniTask InitWithData(BookData.PageLicense page)
		{
			leftAudioId = null;
			rightAudioId = null;

			ResetPage(false, false, false);

			licenseUpperText.text = page.LicenseUpperText;
			licenseBottomText.text = page.LicenseBottomText;

			InitBookAudioButtons();

			return UniTask.CompletedTask;
		}

		/// <summary>
		/// Builds one button per answer, in list order, through the DI container so each button's
		/// injections are filled. Each click is forwarded to AnswerClickedRx together with the
		/// clicked button.
		/// </summary>
		public UniTask InitWithData(BookData.PageQuestion pageQuestion)
		{
			ResetPage(false, false, true);

			questionText.text = pageQuestion.Text;

			// Destroys the previous question's buttons so they do not stay in the container.
			ClearAnswerButtons();

			answerButtons = new AnswerButton[pageQuestion.Answers.Count];

			for(int i = 0; i < pageQuestion.Answers.Count; i++)
			{
				BookData.PageQuestion.Answer answer = pageQuestion.Answers[i];

				AnswerButton instantiatedButton = diContainer.InstantiatePrefabForComponent<AnswerButton>(answerButtonPrefab, answerButtonsContainer);
				instantiatedButton.InitWithData(answer);

				instantiatedButton.ButtonClickRx.Subscribe(_ =>
				{
					AnswerClickedRx.OnNext(instantiatedButton);
				});

				answerButtons[i] = instantiatedButton;
			}

			return UniTask.CompletedTask;
		}

		/// <summary>
		/// Selects every button holding the given answer, then reports whether all buttons with
		/// correct answers are selected. Example: with correct answers A and C, selecting A returns
		/// false and then C returns true. A question with no correct answers returns true at once,
		/// because All over an empty set is true.
		/// </summary>
		public bool MarkAnswerSelected(BookData.PageQuestion.Answer answer)
		{
			foreach(AnswerButton button in answerButtons)
			{
				if(button.Answer == answer)
					button.MarkSelected();
			}

			return answerButtons.Where(button => button.Answer.IsCorrect).All(button => button.IsSelected);
		}

		private void ClearAnswerButtons()
		{
			if(answerButtons != null)
			{
				foreach(AnswerButton button in answerButtons)
				{
					if(button != null)
						Destroy(button.gameObject);
				}
			}

			answerButtons = null;
		}

		/// <summary>
		/// The image is enabled only after it has a sprite, then fitImageToParent resizes it to its
		/// parent.
		/// </summary>
		private void ShowImage(Image target, Sprite sprite)
		{
			target.sprite = sprite;
			target.enabled = true;
			fitImageToParent.FitImage(target.GetComponent<RectTransform>());
		}

		/// <summary>
		/// offsetMin.y moves the bottom edge of the text rect up. A page with narration uses
		/// audioOffset (for example 175 on book pages); a page without uses noAudioOffset (for
		/// example 100). The horizontal offset is kept.
		/// </summary>
		private void SetText(TMP_Text textComponent, string text, string audioId, float noAudioOffset, float audioOffset)
		{
			textComponent.text = text;

			RectTransform textTransform = textComponent.rectTransform;
			textTransform.offsetMin = new Vector2(textTransform.offsetMin.x, string.IsNullOrEmpty(audioId) ? noAudioOffset : audioOffset);
		}

		public UniTask TurnQuestionButtonsToText()
		{
			foreach(AnswerButton button in answerButtons)
				button.TurnButtonToText();

			// Each call replaces the listener added on the next button by the previous call.
			nextButtonTextConversionSubscription?.Dispose();
			nextButtonTextConversionSubscription = nextButton.OnClickAsObservable().Subscribe(_ =>
			{
				nextButtonClickAfterTextConversion.OnNext(Unit.Default);
			});

			return UniTask.CompletedTask;
		}

		/// <summary>
		/// Forward turns (nextPage true) use the right flip image and right content with
		/// flipOutFrames; backward turns use the left side with flipInFrames. The content turns
		/// from 0 to 90 degrees, negated when going forward. The flip image then goes back to its
		/// first frame, and the flip sound plays if an audio controller was injected.
		/// </summary>
		public async UniTask AnimateOut(bool nextPage)
		{
			Image flipImage = nextPage ? rightFlipImage : leftFlipImage;
			RectTransform content = nextPage ? rightContent : leftContent;

			Sprite[] frames = nextPage ? flipOutFrames : flipInFrames;

			await PlayFrameAnimation(flipImage, content, frames, 0, 90, false, nextPage);
			flipImage.sprite = frames[0];
			
			audioController?.PlayOneShot(AudioIds.BookFlip);
		}

		/// <summary>
		/// Flips the arriving page on the side opposite AnimateOut's. It plays the other frame set
		/// in reverse while the content turns from 90 back to 0 degrees, negated when going
		/// backward.
		/// </summary>
		public async UniTask AnimateIn(bool nextPage)
		{
			Image flipImage = nextPage ? leftFlipImage : rightFlipImage;
			RectTransform content = nextPage ? leftContent : rightContent;
			Sprite[] frames = nextPage ? flipInFrames : flipOutFrames;
			content.localEulerAngles = new Vector3(0, 90, 0);

			await PlayFrameAnimation(flipImage, content, frames, 90, 0, true, !nextPage);
			flipImage.sprite = frames[0];
		}

		/// <summary>
		/// Shows one frame per step and lerps the Y rotation across them. With 10 frames, step i
		/// uses t = i/9, so step 3 of a 0→90 turn gives 30 degrees. Each step waits frameDelay, and
		/// the rotation is reset to zero afterwards.
		/// </summary>
		private async UniTask PlayFrameAnimation(Image targetImage, RectTransform content, Sprite[] sourceFrames, float fromAngle, float toAngle, bool reverseSprites, bool negateAngle)
		{
			Sprite[] frames = reverseSprites ? sourceFrames.Reverse().ToArray() : sourceFrames;

			int total = frames.Length;

			for(int i = 0; i < total; i++)
			{
				float t = (float)i / (total - 1);
				float angle = Mathf.Lerp(fromAngle, toAngle, t);

				content.localEulerAngles = new Vector3(0, negateAngle ? -angle : angle, 0);
				targetImage.sprite = frames[i];

				await UniTask.Delay((int)(frameDelay * 1000));
			}

			content.localEulerAngles = Vector3.zero;
		}

		/// <summary>
		/// Plays at most one narration: the left side's if it has an audio id, otherwise the right
		/// side's.
		/// </summary>
		public void PlayAudioOnPage()
		{
			if(!string.IsNullOrEmpty(leftAudioId))
				leftSoundButton.PlayAudio();
			else if(!string.IsNullOrEmpty(rightAudioId))
				rightSoundButton.PlayAudio();
		}

		/// <summary>
		/// Shows each sound button only when its side has an audio id and gives it a book audio
		/// entry. The left button's setup is awaited before the right one starts.
		/// </summary>
		private async void InitBookAudioButtons()
		{
			bool showLeftAudioButton = !string.IsNullOrEmpty(leftAudioId);
			leftSoundButton.gameObject.SetActive(showLeftAudioButton);
		
			if(showLeftAudioButton)
				await leftSoundButton.Init(GetBookAudioEntry(leftAudioId));

			bool showRightAudioButton = !string.IsNullOrEmpty(rightAudioId);
			rightSoundButton.gameObject.SetActive(showRightAudioButton);

			if(showRightAudioButton)
				await rightSoundButton.Init(GetBookAudioEntry(rightAudioId));
		}

		/// <summary>
		/// Same as InitBookAudioButtons, except each button gets a word entry built from the hash.
		/// </summary>
		private async void InitWordAudioButtons()
		{
			bool showLeftAudioButton = !string.IsNullOrEmpty(leftAudioId);
			leftSoundButton.gameObject.SetActive(showLeftAudioButton);
		
			if(showLeftAudioButton)
				await leftSoundButton.Init(GetWordAudioEntry(leftAudioId));

			bool showRightAudioButton = !string.IsNullOrEmpty(rightAudioId);
			rightSoundButton.gameObject.SetActive(showRightAudioButton);

			if(showRightAudioButton)
				await rightSoundButton.Init(GetWordAudioEntry(rightAudioId));
		}

		/// <summary>
		/// Points at the hash with a fixed ".ogg" extension.
		/// </summary>
		private BookAudioEntry GetBookAudioEntry(string audioId)
		{
			return new BookAudioEntry
			{
				AudioReference = new AudioReference
				{
					hash = audioId,
					ext = ".ogg"
				}
			};
		}

		private WordEntry GetWordAudioEntry(string audioId)
		{
			return new WordEntry(new WordData
			{
				Audio = new AudioReference
				{
					hash = audioId,
					ext = ".ogg"
				}
			});
		}
		
		/// <summary>
		/// Clears all four texts and sets the two image masks. It then shows either the page
		/// element group or the question group, never both.
		/// </summary>
		private void ResetPage(bool hasLeftImage, bool hasRightImage, bool isQuestion)
		{
			rightPageText.text = "";
			leftPageText.text = "";
			licenseUpperText.text = "";
			licenseBottomText.text = "";
			leftImagePageMask.SetActive(hasLeftImage);
			rightImagePageMask.SetActive(hasRightImage);

			foreach(GameObject element in bookPageElementsContainer)
				element.SetActive(!isQuestion);
			
			foreach(GameObject element in questionAnswersElementsContainers)
				element.SetActive(isQuestion);
		}

		/// <summary>
		/// Swaps each ASCII hyphen for the hyphen-like character in the second literal; null input
		/// returns null.
		/// </summary>
		private string ReplaceHyphens(string input)
		{
			return input?.Replace('-', '‑');
		}

		public void SetPageNumbers(int pageNumberLeft, int pageNumberRight)
		{
			pageNumberLeftText.text = pageNumberLeft.ToString();
			pageNumberLeftText.gameObject.SetActive(true);

			pageNumberRightText.text = pageNumberRight.ToString();
			pageNumberRightText.gameObject.SetActive(true);
		}

		/// <summary>
		/// Returns only the page text fields that exist and hold text, so an empty side is left
		/// out.
		/// </summary>
		public List<TMP_Text> GetTextComponents()
		{
			List<TMP_Text> toStyleText = new List<TMP_Text>();

			if(leftPageText != null && !string.IsNullOrEmpty(leftPageText.text))
				toStyleText.Add(leftPageText);

			if(rightPageText != null && !string.IsNullOrEmpty(rightPageText.text))
				toStyleText.Add(rightPageText);

			return toStyleText;
		}
	}
}
