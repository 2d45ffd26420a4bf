/*
 * Shows a two-button confirm dialog and reports the first choice after each Show through
 * OnActionConfirmed: true for confirm, false for cancel. Hide only deactivates the object and
 * emits nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;
using MelvoRio.CantWaitToLearn.Audio;

namespace MelvoRio.CantWaitToLearn.Exercise
{
	public class ConfirmActionModal : MonoBehaviour
	{
		[SerializeField]
		protected Button confirmButton;

		[SerializeField]
		protected Button cancelButton;

		public Subject<bool> OnActionConfirmed { get; private set; } = new Subject<bool>();

		[Inject]
		protected AudioController audioController;

		public void Show()
		{
			// Both handlers below share this flag, so the first click on either button ends both
			// subscriptions and later clicks are dropped.
			bool isChosen = false;

			gameObject.SetActive(true);

			confirmButton.OnClickAsObservable().TakeUntilDestroy(this).TakeWhile((_) => !isChosen).Subscribe(_ => 
			{
				audioController.PlayOneShot(AudioIds.Click);
				isChosen = true;
				OnActionConfirmed.OnNext(true);
			});

			cancelButton.OnClickAsObservable().TakeUntilDestroy(this).TakeWhile((_) => !isChosen).Subscribe(_ =>
			{
				audioController.PlayOneShot(AudioIds.Click);
				isChosen = true;
				OnActionConfirmed.OnNext(false);
			});
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
