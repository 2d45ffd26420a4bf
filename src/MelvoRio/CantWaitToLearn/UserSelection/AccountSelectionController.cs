/*
 * Prepares the account-selection screen and handles the choice of an account. On start it loads
 * every stored profile and gives each one an enrollment for every programme in the library that it
 * lacks, saving only profiles that changed. It then fills the selection view and register widget
 * and hides the global loader, so the loader stays up until all profiles are settled. EnterAs logs
 * the chosen user in and loads the AccountEntry scene with a context that asks for a password
 * check.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Syvovo.ScreenTransition;
using UniRx;
using UnityEngine;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.Programme.Service;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;
using _UkraineMath.Scripts.AccountEntry.Context;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.UserSelection
{
    public class AccountSelectionController : MonoBehaviour
    {
        [SerializeField] private AccountSelectionView _selectionView;
        [SerializeField] private RegisterWidgetView _registerWidgetView;
        [Inject(Id = LoaderInstances.GlobalLoader)] protected FadeLoaderView globalLoaderView;
        [Inject] protected ZenjectSceneLoader sceneLoader;
        [Inject] IUserAuthService userAuthService;
        [Inject] IUserDataProvider userDataProvider;
        [Inject] readonly ITeachersToolDataRepository teachersToolDataRepository;
        [Inject] protected IUserService userService;
        [Inject] readonly ProgrammeLibrary programmeLibrary;
        [Inject] readonly ProgressProvider progressProvider;

        async void Start()
        {
            var accounts = await userDataProvider.GetAllProfiles();
            var accountKeys = accounts.Keys.ToArray();
            // Walks the profile keys from last to first, awaiting each profile in turn rather than
            // in parallel.
            for (var i = accounts.Count - 1; i >= 0; i--)
            {
                await EnsureAllProgrammeEnrollments(accountKeys[i]);
            }
            _selectionView.Initialize(accounts);
            _registerWidgetView.Initialize();
            // Runs last, so the screen is revealed only after enrollments are saved and the cards
            // are built.
            await globalLoaderView.HideAsync();
        }

        /// <summary>
        /// Shows the loader before logging in and does not hide it here; it stays up while the next
        /// scene loads.
        /// </summary>
        public async UniTask EnterAs(Guid id)
        {
            await globalLoaderView.ShowAsync();
            await userAuthService.Login(id);
            var transition = sceneLoader.LoadSceneAsync("AccountEntry", extraBindings: container =>
            {
                // Binds the context into the loaded scene's container through extraBindings, so
                // that scene receives RequirePasswordCheck set to true.
                container.Bind<AccountEntryContext>().FromInstance(new AccountEntryContext { RequirePasswordCheck = true, });
            });
            await transition;
        }

        async UniTask EnsureAllProgrammeEnrollments(Guid playerGuid)
        {
            var profile = userService.GetPlayerProfile(playerGuid);
            var enrollments = profile.Enrollments;
            // A profile with no enrollment list gets an empty one, so the Add below has a list to
            // work on.
            enrollments.Value ??= new List<ProgrammeEnrollment>();
            var isUserDirty = false;
            foreach (var programme in programmeLibrary.Programmes)
            {
                var programmeProgress = await progressProvider.GetProgressForProgramme(programme);
                var playerProgress = await programmeProgress.GetProgressForUser(playerGuid);
                // Clamps the starting grade to at least 1: a stored grade of 0 becomes 1, while a
                // grade of 3 stays 3.
                var grade = Math.Max(1, playerProgress.PlayerGrade.Value);
                var existingEnrollment = enrollments.Value
                    .FirstOrDefault(e => e.ProgrammeId == programme.Id);
                // Adds an enrollment only for a programme that has none, so an existing enrollment
                // keeps its starting grade even if the player's grade has changed since.
                if (existingEnrollment == null)
                {
                    enrollments.Value.Add(new()
                    {
                        ProgrammeId = programme.Id,
                        StartingGrade = grade,
                    });
                    isUserDirty = true;
                }
            }

            // Saves only when at least one enrollment was added, so a profile that needed no
            // changes is not written again.
            if (isUserDirty)
            {
                await userDataProvider.SaveUserProfile(playerGuid, profile);
            }
        }
    }
}
