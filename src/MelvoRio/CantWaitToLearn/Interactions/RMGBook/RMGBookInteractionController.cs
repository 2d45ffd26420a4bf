/*
 * Drives the book interaction: it loads the book by id, hands it to the view, and turns view
 * events into page turns, answer checks and the final result. currentPage is 1-based while
 * view.BookPages is 0-based, so the page shown is BookPages[currentPage - 1]. Going past the last
 * page shows the back cover and submits a correct answer, and going back from page 1 shows the
 * front cover. A turning flag drops page requests while a flip animation runs.
 */
using UnityEngine;
using UniRx;
using Zenject;
using Cysharp.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.Exercise.Streetwise.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Interactions.ReadingContent;

namespace MelvoRio.CantWaitToLearn.Interactions.RMGBook
{
	public class RMGBookInteractionController : BaseInteractionController<RMGBookInteractionData>
	{
		[Inject] protected RMGBookInteractionView view;
		[Inject] private readonly BookContentProvider bookContentProvider;

		private int currentPage = 1;
		/// <summary>
		/// Page numbers in this list are skipped when stepping forward or back.
		/// </summary>
		private List<int> disabledPageIndexes = new List<int>();
		private bool turning;

		private BookData bookData;

		protected override async UniTask Init()
		{
			bookData = bookContentProvider.GetContent(data.BookId);
			await view.Init(bookData);
		}

		protected override void Subscribe()
		{
			base.Subscribe();

			view.PreviousPageRx.Subscribe(_ =>
			{
				if(currentPage > 1)
				{
					PreviousPage().Forget();
					CheckForAutoplay();
				}
				else
					view.ShowFrontCover();
			}).AddTo(this);

			view.NextPageRx.Subscribe(_ =>
			{
				NextPage().Forget();
				CheckForAutoplay();
			}).AddTo(this);

			view.SubmittedAnswerRx.Subscribe(answer => HandleSubmittedAnswer(answer).Forget()).AddTo(this);

			// Stops every audio source and the instructions before opening the first page.
			view.BookStartButton.OnClickAsObservable().Subscribe(_ =>
			{
				StopAudio();
				view.ShowFirstPage();
				instructor.StopInstructions();
				CheckForAutoplay();
			}).AddTo(this);
		}

		/// <summary>
		/// When autoplay is on, plays the narration of the page at currentPage one second later.
		/// </summary>
		private void CheckForAutoplay()
		{
			if(data.AutoPlayAudio)
				Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ => view.BookPages[currentPage - 1].PlayAudioOnPage());
		}

		private async UniTask PreviousPage()
		{
			int newPage = currentPage - 1;

			while (disabledPageIndexes.Contains(newPage))
				newPage--;

			await GotoPage(newPage);
		}

		private async UniTask NextPage()
		{
			int newPage = currentPage + 1;

			while (disabledPageIndexes.Contains(newPage))
				newPage++;

			await GotoPage(newPage);
		}

		private void StopAudio()
		{
			var allAudio = GameObject.FindObjectsOfType<AudioSource>();

			foreach (var audio in allAudio)
				audio.Stop();

		}

		private async UniTask GotoPage(int newPageIndex)
		{
			if(turning)
				return;
			
			StopAudio();

			// Example: in a 10-page book, next from page 10 asks for 11. The back cover is shown
			// and the interaction ends as correct, while currentPage stays 10.
			if(newPageIndex > view.BookPages.Count)
			{
				await view.ShowBackCover();
				ReachedLastPage();
				return;
			}

			turning = true;
			newPageIndex = Mathf.Clamp(newPageIndex, 0, view.BookPages.Count);
			// An equal index counts as forward. The old page flips out before currentPage changes.
			// The new page is then made the last sibling so it draws on top while it flips in.
			bool showForwardFlipAnimation = newPageIndex >= currentPage;

			ShowBackgroundForPageIndex(newPageIndex);

			await view.BookPages[currentPage - 1].AnimateOut(showForwardFlipAnimation);
			
			currentPage = newPageIndex;

			view.BookPages[currentPage - 1].transform.SetAsLastSibling();
			await view.BookPages[currentPage - 1].AnimateIn(showForwardFlipAnimation);

			turning = false;
		}

		/// <summary>
		/// Page 1 gives "first", a page equal to the page count gives "last", and any other page
		/// gives "middle"; in a one-page book "first" wins.
		/// </summary>
		private void ShowBackgroundForPageIndex(int pageIndex)
		{
			if(pageIndex == 1)
				view.SetBackgroundImage("first");
			else if(pageIndex == view.BookPages.Count)
				view.SetBackgroundImage("last");
			else
				view.SetBackgroundImage("middle");
		}

		private void ReachedLastPage()
		{
			SubmitAnswer(true);
		}

		/// <summary>
		/// A wrong answer only shows negative feedback. A right answer marks its button, and once
		/// every correct answer is marked, input is blocked for a one-second pause. The buttons
		/// then become text and the book turns to the next page before input returns.
		/// </summary>
		private async UniTask HandleSubmittedAnswer(BookData.PageQuestion.Answer answer)
		{
			if(!answer.IsCorrect)
				view.ShowFeedback(false, true);
			else
			{
				BookPageView pageView = view.BookPages[currentPage - 1];
				bool questionCompleted = pageView.MarkAnswerSelected(answer);

				view.ShowFeedback(true, questionCompleted);

				if(!questionCompleted)
					return;

				BlockInteraction();

				await UniTask.Delay(1000);

				await pageView.TurnQuestionButtonsToText();
				await NextPage();

				UnblockInteraction();
			}
		}
	}
}
