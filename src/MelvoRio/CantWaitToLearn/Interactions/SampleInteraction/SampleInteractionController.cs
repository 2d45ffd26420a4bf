/*
 * Minimal interaction controller. Init passes the config to the view and plays the question
 * panel's enlarge animation only when the launch arguments mark this as the first interaction.
 * Each true or false from the view's buttons is submitted as an answer until this component is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using UniRx;
using Zenject;
using MelvoRio.CantWaitToLearn.Exercise.Streetwise.Interactions.BaseInteraction;

namespace MelvoRio.CantWaitToLearn.Interactions.SampleInteraction
{
	public class SampleInteractionController : BaseInteractionController<SampleInteractionData>
	{
		[Inject]
		protected SampleInteractionView view;

		protected override UniTask Init()
		{
			view.Init(data);

			if(launchArgs.IsFirstInteraction)
				view.PlayQuestionPanelEnlarge();

            return UniTask.CompletedTask;
		}

		protected override void Subscribe()
		{
			base.Subscribe();
			view.ActionSubmitAsObservable.TakeUntilDestroy(this).Subscribe(OnActionSubmitted);
		}

		protected override void OnNoAttemptsLeft()
		{
			base.OnNoAttemptsLeft();
		}

		protected void OnActionSubmitted(bool isCorrect)
		{
			SubmitAnswer(isCorrect);
		}
	}
}
