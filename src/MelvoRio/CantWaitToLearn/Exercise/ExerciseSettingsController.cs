/*
 * Wires the buttons of the injected settings modal during an exercise. Close hides the modal, and
 * the sfx and music buttons flip the matching mute flag on the audio controller. Leave opens a
 * confirmation, and a positive answer is pushed through OnExitExercise. Every click first plays a
 * click sound and a scale bounce on the pressed button.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.Exercise.View;
using MelvoRio.CantWaitToLearn.ResourceController;
using MelvoRio.CantWaitToLearn.VideoPlayerController;
using MelvoRio.Utils.Controllers;

namespace MelvoRio.CantWaitToLearn.Exercise
{
	public class ExerciseSettingsController : MonoBehaviour
	{
		[Inject(Optional = true)] private ExerciseView exerciseView;
		[Inject] private ExerciseSettingsModal exerciseSettingsModal;
		[Inject] private AudioController audioController;
		
		/// <summary>
		/// Emits true only after the player confirms leaving; this class does nothing else with the
		/// exit.
		/// </summary>
		public Subject<bool> OnExitExercise { get; private set; } = new Subject<bool>();

		protected void Start()
		{
			// Starts hidden, so the modal only appears when another part of the program opens it.
			exerciseSettingsModal.Hide();
			Subscribe();
		}

		protected void Subscribe()
		{
			SubscribeSettingsButtons();
		}
		
		private void SubscribeSettingsButtons()
		{
			//close button
			exerciseSettingsModal.CloseButton
				.OnClickAsObservable()
				.TakeUntilDestroy(this)
				.Subscribe(_ =>
				{
					AnimateButtonAndPlaySound(exerciseSettingsModal.CloseButton.transform);
					
					exerciseSettingsModal.Hide();
				});

			//leave exercise button
			exerciseSettingsModal.LeaveExerciseButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
			{
				AnimateButtonAndPlaySound(exerciseSettingsModal.LeaveExerciseButton.transform);
					
				AskToConfirm();
			});
			
			//sfx button
			exerciseSettingsModal.SfxButton.OnClickAsObservable()
				.Subscribe(x =>
				{
					AnimateButtonAndPlaySound(exerciseSettingsModal.SfxButton.transform);
					
					// Toggles in place: a muted value becomes unmuted and the reverse, so each
					// click inverts the current state.
					audioController.SfxVolume.IsMuted.Value = !audioController.SfxVolume.IsMuted.Value;
				}).AddTo(this);
			
			//background music button
			exerciseSettingsModal.MusicButton.OnClickAsObservable()
				.Subscribe(x =>
				{
					AnimateButtonAndPlaySound(exerciseSettingsModal.MusicButton.transform);
					audioController.BackgroundMusicVolume.IsMuted.Value = !audioController.BackgroundMusicVolume.IsMuted.Value;
				}).AddTo(this);
		}

		private void AnimateButtonAndPlaySound(Transform buttonTransform)
		{
			audioController.PlayOneShot(AudioIds.Click, 1f);
			buttonTransform.DOKill();
			// DOKill first stops any running tween, so rapid clicks restart the bounce: the button
			// jumps to scale 1.2 and eases back to 1 over 0.3 seconds.
			buttonTransform.DOScale(1f, 0.3f).From(1.2f, true, false).SetEase(Ease.OutBack);
		}

		protected void AskToConfirm()
		{
			// First() ends the subscription after the next answer from the modal. A negative
			// answer only hides the modal; a positive one also emits the exit.
			exerciseSettingsModal.ShowConfirmExit();
			
			//output
			exerciseSettingsModal.OnActionConfirmed
				.First()
				.TakeUntilDestroy(this)
				.Subscribe(isConfirmed =>
			{
				exerciseSettingsModal.Hide();

				if (isConfirmed)
				{
					OnExitExercise.OnNext(true);
				}
			});
		}
	}
}
