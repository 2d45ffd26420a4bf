/*
 * Shows a question and two answer buttons. ActionSubmitAsObservable merges their clicks into one
 * stream, true for the correct button and false for the incorrect one, and each read of the
 * property builds a new merged stream. PlayQuestionPanelEnlarge runs the panel's show animation.
 */
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using UniRx;
using System;
using Zenject;
using System.Linq;
using MelvoRio.CantWaitToLearn.Interactions.Shared.QuestionPanel;

namespace MelvoRio.CantWaitToLearn.Interactions.SampleInteraction
{
	public class SampleInteractionView : MonoBehaviour
	{
		[SerializeField] private QuestionPanelView questionPanelView;
        [SerializeField] protected Button correctButton;
        [SerializeField] protected Button incorrectButton;

		public IObservable<bool> ActionSubmitAsObservable => Observable.Merge<bool>(
			correctButton.OnClickAsObservable().Select(_ => true),
			incorrectButton.OnClickAsObservable().Select(_ => false)
		);

		public void Init(SampleInteractionData data)
		{
			questionPanelView.SetQuestion(data.Question);
		}

		public void PlayQuestionPanelEnlarge()
		{
			questionPanelView.PlayShowAnimation(true);
		}
	}
}
