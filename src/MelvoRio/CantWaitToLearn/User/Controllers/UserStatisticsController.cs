/*
 * Keeps per-programme learner statistics in step with play-session and grade events. Initialize
 * subscribes two handlers on the shared event dispatcher and Dispose removes them, so Initialize
 * must run first for anything to be tracked. When a session ends, its duration is added to the
 * learner's stored total playtime for that programme, the progress is saved, and a
 * playtime-changed event carries the old and new totals. A grade change is turned into a grade id
 * and re-broadcast as a learner-started-grade event.
 */
using Cysharp.Threading.Tasks;
using Syvovo.Events;
using System;
using UnityEngine;
using MelvoRio.CantWaitToLearn.ExperienceApi.Events;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.PlaySession.Events;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Events;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Controllers
{
	public class UserStatisticsController : IInitializable, IDisposable
	{
		[Inject] private IEventDispatcher eventDispatcher;
		[Inject] private IUserDataProvider userDataProvider;
		[Inject] private ProgrammeLibrary programmeLibrary;
		[Inject] private ProgressProvider progressProvider;

		public void Initialize()
		{
			eventDispatcher.AddEventListener<PlaySessionEndedEvent>(HandlePlaySessionEndedEvent);
			eventDispatcher.AddEventListener<UserGradeChangedEvent>(HandleUserGradeChangedEvent);
		}

		public void Dispose()
		{
			eventDispatcher.RemoveEventListener<PlaySessionEndedEvent>(HandlePlaySessionEndedEvent);
			eventDispatcher.RemoveEventListener<UserGradeChangedEvent>(HandleUserGradeChangedEvent);
		}

		/// <summary>
		/// Async void lets the dispatcher call this as a plain listener, but the work after each
		/// await finishes later, after the dispatch call has already returned.
		/// </summary>
		private async void HandlePlaySessionEndedEvent(PlaySessionEndedEvent evt)
		{
			var playerGuid = evt.PlaySessionModel.PlayerGuid;
			var programmeId = evt.PlaySessionModel.ProgrammeId;

			if(string.IsNullOrEmpty(programmeId))
			{
				Debug.LogWarning("[UserStatisticsController] Unable to track play sessions ended as no programme was specified.");
				return;
			}

			var programme = programmeLibrary.GetProgrammeById(programmeId);
			var userProfile = userDataProvider.GetUserProfileByPlayerGuid(playerGuid);
			var userProgress = await progressProvider.GetUserProgressForProgramme(programme.Id, playerGuid);

			// Nothing is updated, saved or dispatched when either the profile or the stored
			// progress for this player and programme is missing.
			if(userProfile == null || userProgress == null)
			{
				return;
			}

			// Read before adding so the event can report both totals: 300 stored plus a duration
			// of 45 gives an old value of 300 and a new value of 345.
			var oldPlaytime = userProgress.TotalPlaytime.Value;
			userProgress.TotalPlaytime.Value += evt.PlaySessionModel.Duration;
			userProgress.FlaggedForRemoteSave = true;
			await progressProvider.SetUserProgressForProgramme(programme.Id, playerGuid, userProgress, true);
			
			eventDispatcher.DispatchEvent(new UserTotalPlaytimeChangedEvent()
			{
				PlayerGuid = playerGuid,
				OldPlaytime = oldPlaytime,
				NewPlaytime = userProgress.TotalPlaytime.Value
			});
		}

		private void HandleUserGradeChangedEvent(UserGradeChangedEvent evt)
		{
			var gradeId = Grade.IdFromNumber(evt.GradeNumber);
			TrackGradeStarted(evt.PlayerGuid, evt.Programme, gradeId).Forget();
		}

		private UniTask TrackGradeStarted(Guid userGuid, Programme.Model.Programme programme, string gradeId)
		{
			eventDispatcher.DispatchEvent(new LearnerStartedGradeEvent()
			{
				PlayerGuid = userGuid,
				Programme = programme,
				GradeId = gradeId
			});

			return UniTask.CompletedTask;
		}
	}
}
