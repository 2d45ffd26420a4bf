/*
 * Routes user profile and progress calls to one current repository, which Initialize creates
 * through the DI container and initializes. Every other method delegates to that repository, so
 * Initialize must run before them; only GetUserProfileByPlayerGuid checks for null first.
 * SetUserProgress expands compressed progress, stores it through the progress provider, then
 * fetches profiles and programme progress again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Models;
using Zenject;
using Cysharp.Threading.Tasks;
using UnityEngine;


namespace MelvoRio.CantWaitToLearn.User.Providers
{
	public class UserDataProvider : IUserDataProvider
	{
		[Inject] private readonly DiContainer container;

		[Inject]
		private CompressedUserProgressTranslator progressTranslator;

		[Inject]
		private readonly ProgressProvider progressProvider;

		[Inject]
		private IRemoteRepository _remoteRepository;

		protected AlverixUserDataRepository alverixDataRepository;

		/// <summary>
		/// The repository that every call goes through. It is null until Initialize runs and is
		/// currently always the same instance as alverixDataRepository.
		/// </summary>
		protected IUserProfileRepository currentUserDataRepository;

		public async UniTask Initialize()
		{
			// Created through the container so that the repository's own injected members are
			// filled in.
			alverixDataRepository = container.Instantiate<AlverixUserDataRepository>();
			currentUserDataRepository = alverixDataRepository;

			await currentUserDataRepository.Initialize();
		}

		public async UniTask Reset()
		{
			
			await currentUserDataRepository.Reset();
		}

		public async UniTask SwitchProviderType(GameContextMode contextMode)
		{
			await SwitchToRemoteUserProvider();
		}



		private async UniTask SwitchToRemoteUserProvider()
		{
			currentUserDataRepository = alverixDataRepository;
			// Reset runs before Initialize, so switching always starts the repository from a reset
			// state.
			await currentUserDataRepository.Reset();
			await currentUserDataRepository.Initialize();
		}

		#region Get data methods
		/// <summary>
		/// Returns profile information about the current user and whether or not the current user is a game account.
		/// </summary>
		public async UniTask<UserProfileData> GetUserProfile()
		{
			return await currentUserDataRepository.GetUserProfile();
		}

		public UserProfileData GetUserProfileByPlayerGuid(Guid playerGuid)
		{
			// Returns null with a warning instead of throwing a NullReferenceException when called
			// before Initialize.
			if (currentUserDataRepository == null)
			{
				Debug.LogWarning($"[{GetType().Name}] GetUserProfileByPlayerGuid called before the user data repository was initialized. Returning null.");
				return null;
			}
			return currentUserDataRepository.GetUserProfileByPlayerGuid(playerGuid);
		}

		public async UniTask<UserProgressData> GetUserProgressByPlayerGuid(Guid playerGuid)
		{
			return await currentUserDataRepository.GetUserProgressByPlayerGuid(playerGuid);
		}

		public async Task<Dictionary<Guid, UserProfileData>> GetAllProfiles()
		{
			return await currentUserDataRepository.GetAllProfiles();
		}

		public async UniTask<Dictionary<Guid, UserProgressData>> GetAllProgressForCurrentProgramme()
		{
			return await currentUserDataRepository.GetAllProgressForCurrentProgramme();
		}

		#endregion

		public async UniTask UpdateUserGrade(Guid userId, int grade)
		{
			await currentUserDataRepository.UpdateUserGrade(userId, grade);
		}

		/// <summary>
		/// Returns UniTaskVoid, so callers cannot await the save or observe its failure.
		/// </summary>
		public UniTaskVoid SaveUserProgress(Guid userGuid, UserProgressData userProgressData)
		{
			return currentUserDataRepository.SaveUserProgress(userGuid, userProgressData);
		}

		public async UniTask SaveUserProfile(Guid userId, UserProfileData data)
		{
			// userId is not passed on; the repository receives only the profile data.
			await currentUserDataRepository.SaveUserProfile(data);
		}

		public UniTask<bool> RemoveUserAccount(Guid userGuid)
		{
			return currentUserDataRepository.RemoveUserAccount(userGuid);
		}

		public async UniTask SetUserProgress(Guid userGuid, CompressedUserProgress compressedProgress, Programme.Model.Programme programme)
		{
			var userProgressData = new UserProgressData();
			// Fills the new empty object in place from the compressed form.
			progressTranslator.PopulateUserProgressData(userProgressData, compressedProgress, programme);
			await progressProvider.SetUserProgressForProgramme(programme.Id, userGuid, userProgressData, true);
			// Awaited only so the refresh completes; the returned dictionary is discarded.
			await GetAllProfiles().AsUniTask();
			// Progress for the programme is fetched again after the write above.
			await progressProvider.GetProgressForProgramme(programme);
		}

		public async UniTask<bool> AccountNameIsAvailable(string accountName)
		{
			return await currentUserDataRepository.AccountNameIsAvailable(accountName);
		}

		public async UniTask Sync()
		{
			await currentUserDataRepository.SyncProfiles();
		}
	}
}
