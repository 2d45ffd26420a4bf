/*
 * Drives the user profile screen. On Start it makes the first programme current, copies the
 * signed-in profile into the view, and awaits progress and play-time lookups for the grade and
 * time fields. It then fills in the avatar, role and programme list. The other public methods are
 * UI actions: they show the global loader and switch scenes, delete the account, or change one
 * programme's starting grade. A grade change saves the profile, makes that programme current,
 * stores the grade in its progress, and may reset the player's current building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _UkraineMath.Scripts.Registration.Model;
using _UkraineMath.Scripts.TeacherRegistration.Model;
using _UkraineMath.Scripts.UserProfile.Model;
using _UkraineMath.Scripts.UserProfile.Views;
using Cysharp.Threading.Tasks;
using Polyglot;
using QuickEngine.Extensions;
using Syvovo.ScreenTransition;
using UnityEngine;
using UnityEngine.SceneManagement;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Managers;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;
using ProgressProvider = MelvoRio.CantWaitToLearn.User.Providers.ProgressProvider;

namespace _UkraineMath.Scripts.UserProfile.Controller
{
    public class UserProfileController : MonoBehaviour
    {
        [SerializeField]
        private UserProfileView _view;

        [Inject(Id = LoaderInstances.GlobalLoader)] private readonly FadeLoaderView _globalLoaderView;
        [Inject] private readonly IUserService userService;
        [Inject] private readonly ProgrammeLibrary programmeLibrary;
        [Inject] private readonly ZenjectSceneLoader sceneLoader;
        [Inject] private readonly ProgressProvider progressProvider;
        [Inject] private readonly NotificationDialog notificationDialog;
        [Inject] private readonly DiContainer diContainer;
        [Inject] private readonly AvatarImageProvider avatarImageProvider;
        [Inject] private readonly IUserDataProvider userDataProvider;

        /// <summary>
        /// Filled only by Initialize; it stays null until then.
        /// </summary>
        private string _userInvitationCode;

        public string UserInvitationCode => _userInvitationCode;

        /// <summary>
        /// Start calls this without waiting. The call returns at the first await, so the loader
        /// hide in Start runs while grade and play time are still loading.
        /// </summary>
        public async void Initialize()
        {
            // FirstOrDefault passes null when the library has no programmes.
            programmeLibrary.SetCurrentProgramme(programmeLibrary.Programmes.FirstOrDefault());

            var profile = new UserProfileViewModel
            {
                Username = userService.Profile.PlayerName.Value,
                AvatarId = userService.Profile.PlayerAvatarId.Value,
                Age = userService.Profile.PlayerAge.Value.ToString(),
                IsTeacher = userService.Profile.IsTeacher,
                Enrollments = userService.Profile.Enrollments.Value,
            };

            _userInvitationCode = userService.Profile.PlayerCode.Value;
            
            
            // The view is given this controller and the container before any setter below writes
            // to it.
            _view.Init(this, diContainer);
            
            SetUsername(profile.Username);
            SetEmail(userService.Profile.PlayerMail.Value);
            SetAge(profile.Age);
            
            var progress = await progressProvider.GetProgressForCurrentProgramme();
            var userProgress = await progress.GetProgressForUser(userService.Profile.PlayerGuid.Value);
            // A missing grade is shown as "-".
            SetGrade(userProgress.PlayerGrade != null ? userProgress.PlayerGrade.Value.ToString() : "-");

            var totalPlayTime = await userService.GetTimePlayed(userService.Profile.PlayerGuid.Value);
            // Uses the TimeSpan components, not totals. For example, 26 hours 5 minutes gives Days
            // 1, Hours 2, Minutes 5, shown as "1 днів 2 годин 5 хвилин".
            string totalPlayTimeStr = $"{totalPlayTime.Days} днів {totalPlayTime.Hours} годин {totalPlayTime.Minutes} хвилин";
            SetTotalTimePlayed(totalPlayTimeStr);
            
            SetTotalInfoParameters("Математика", 0, 0,0);
            
            SetTotalProgress(profile.TotalProgress);
            SetAvatar(profile.AvatarId);
            SetRole(profile.IsTeacher);
            SetProgrammes(profile.Enrollments);
        }
        
        public void SetUsername(string username) { _view.Username = username; }
        public void SetEmail(string email) { _view.Email = email; }
        public void SetAge(string age) { _view.Age = age; }
        public void SetGrade(string grade) { _view.Grade = grade; }
        public void SetTotalTimePlayed(string totalTimePlayed) { _view.TotalTimePlayed = totalTimePlayed; }
        public void SetTotalInfoParameters(params object[] parameters) 
        { 
            _view.SetTotalInfoParameters(parameters);
        }
        public void SetMathInfo(string mathInfo) { _view.MathInfo = mathInfo; }
        public void SetReadingInfo(string readingInfo) { _view.ReadingInfo = readingInfo; }
        public void SetAvatar(string avatarId)
        {
         var avatarSprite = avatarImageProvider.GetAvatarSpriteById(avatarId);
         _view.SetAvatarByIndex(avatarSprite);
        }

        public void SetTotalProgress(float value) { _view.TotalProgress = value; }
        public void SetRole(bool isTeacher) { _view.SetRole(isTeacher); }
        public void SetProgrammes(List<ProgrammeEnrollment> enrollments) { _view.SetProgrammes(enrollments); }
        
        public void ShowUserId()
        {
            // Puts the invitation code on the system clipboard; it is null if Initialize has not
            // run.
            GUIUtility.systemCopyBuffer = _userInvitationCode;
            Debug.LogError($"Code: {_userInvitationCode}");
        }
        
        public async void EditProfile()
        {
            await _globalLoaderView.ShowWithDelayAsync(0.1f);
            await sceneLoader.LoadSceneAsync("Accounts");
        }

        public async void ChangePassword()
        {
            await _globalLoaderView.ShowWithDelayAsync(0.1f);
            await sceneLoader.LoadSceneAsync("RestorePassword");
        }
        
        public async void DeleteProfile()
        {
            // The loader covers the screen while the server call runs.
            await _globalLoaderView.ShowAsync();
            var playerId = userService.Profile.PlayerGuid.Value;
            var isRemoved = await userService.RemoveUserAccount(playerId);
            if (isRemoved)
                await sceneLoader.LoadSceneAsync("Accounts");
            else
            {
                // When removal fails, the dialog's callback still leads to the Accounts scene. The
                // loader is hidden so the dialog can be used.
                notificationDialog.Show("disconnected-title", "disconnected-message", true, false,
                    ()=>sceneLoader.LoadSceneAsync("Accounts"), true);
                await _globalLoaderView.HideAsync();
            }
        }

        public void SwitchProfile()
        {
            Debug.LogWarning("Switch profile isn't implemented yet");
        }

        public async void AddProfile()
        {
            await _globalLoaderView.ShowWithDelayAsync(0.1f);
            await sceneLoader.LoadSceneAsync("StudentRegistration");
        }

        public async void OnOkButtonClicked()
        {
            await _globalLoaderView.ShowAsync();
            // The load is not awaited, so the method finishes as soon as loading starts.
            sceneLoader.LoadSceneAsync("AccountEntry");
        }
        
        public async void ChangeGradeForProgramme(string programmeId, int newGradeNumber)
        {
            var enrollment = userService.Profile.Enrollments.Value.FirstOrDefault(e => e.ProgrammeId == programmeId);
            // Picking the current grade returns early, without showing the loader or saving
            // anything.
            if (enrollment.StartingGrade == newGradeNumber)
                return;
            
            var userId = userService.Profile.PlayerGuid.Value;
            
            await _globalLoaderView.ShowAsync();
            // The grade is written before SaveUserProfile, so the saved profile carries the new
            // value.
            enrollment.StartingGrade = newGradeNumber;
            
            await userDataProvider.SaveUserProfile(userId, userService.Profile);

            var targetProgramme = programmeLibrary.GetProgrammeById(programmeId);
            programmeLibrary.SetCurrentProgramme(targetProgramme);

            var programmeProgress = await progressProvider.GetProgressForProgramme(targetProgramme);
            var userProgress = await programmeProgress.GetProgressForUser(userId);
            // Updates the in-memory grade value, and the next line stores it through the
            // programme's progress.
            userProgress.PlayerGrade.Value = newGradeNumber;
            await programmeProgress.SetUserGrade(userId, newGradeNumber);
            
            if (programmeLibrary.HasCurrentProgramme)
                await userService.SetPlayerCurrentBuilding(userId, null);

            await _globalLoaderView.HideAsync();
        }

        private void Start()
        {
            Initialize();
            // Forget runs the hide without awaiting it, so Start returns immediately.
            _globalLoaderView.HideAsync().Forget();
        }
    }
}
