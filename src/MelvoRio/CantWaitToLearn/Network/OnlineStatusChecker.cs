/*
 * Polls connectivity in an endless loop that starts when Initialize is called, and publishes the
 * result as two reactive flags. Each pass computes IsOnline from the download mode: in
 * StreamingWifiOnly only a local-area network link counts, and otherwise any reachable network
 * does. IsInternetReachable ignores the download mode. Only a change in IsOnline dispatches
 * ConnectionLostEvent or ConnectionRestoredEvent. Both flags start true, so an offline first check
 * fires ConnectionLost.
 */
using System;
using Cysharp.Threading.Tasks;
using Syvovo.Events;
using UniRx;
using UnityEngine;
using Zenject;
using MelvoRio.CantWaitToLearn.DownloadMode;
using MelvoRio.CantWaitToLearn.Network.Events;

namespace MelvoRio.CantWaitToLearn.Network
{
	public class OnlineStatusChecker : IOnlineStatusChecker, IInitializable
	{
		[Inject] private readonly IEventDispatcher eventDispatcher;
		[Inject] private readonly DownloadModeModel downloadMode;
		
		/// <summary>
		/// Wait in milliseconds after each check finishes, so a new check starts only after the
		/// previous one and this delay.
		/// </summary>
		private int CheckIntervalInMilliseconds = 1000;

		public ReactiveProperty<bool> IsOnline { get; private set; } = new ReactiveProperty<bool>(true);

		public ReactiveProperty<bool> IsInternetReachable { get; private set; } = new ReactiveProperty<bool>(true);

		public void Initialize()
		{
			ContinuouslyCheckOnlineStatus().Forget();
		}

		private async UniTaskVoid ContinuouslyCheckOnlineStatus()
		{
			while (true)
			{

				await Check();

				// The delay is counted on the Update player-loop timing.
				await UniTask.Delay(CheckIntervalInMilliseconds,
				                    delayTiming: PlayerLoopTiming.Update);
			}
		}

		private async UniTask Check()
		{
			// Read before the await so the comparison below is between the previous and the new
			// result.
			var wasOnline = IsOnline.Value;

			IsOnline.Value = await CheckStatus();
			IsInternetReachable.Value = Application.internetReachability != NetworkReachability.NotReachable;

			if (!wasOnline && IsOnline.Value)
			{
				eventDispatcher.DispatchEvent(new ConnectionRestoredEvent());
			}
			else if (wasOnline && !IsOnline.Value)
			{
				eventDispatcher.DispatchEvent(new ConnectionLostEvent());
			}
		}

		/// <summary>
		/// The result is already complete when returned, because it comes straight from
		/// Application.internetReachability.
		/// </summary>
		private UniTask<bool> CheckStatus()
		{
			if (downloadMode.DownloadMode == DownloadMode.DownloadMode.StreamingWifiOnly)
			{
				return UniTask.FromResult(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork);
			}
			
			return UniTask.FromResult(Application.internetReachability != NetworkReachability.NotReachable);
		}
	}
}
