/*
 * Wires the account screen's action buttons by role. Play is offered to everyone, the teacher tool
 * to teachers and find teacher to students, and the button meant for the other role is hidden.
 * Play sets the game context to Local before loading Programme, while the teacher tool sets Remote
 * before loading TeacherTool. Each scene load starts only after the global loader has been shown.
 */
using Syvovo.ScreenTransition;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.User.Models;
using Zenject;

namespace _UkraineMath.Scripts.AccountEntry.View
{
    public class UserAccountActionButtons : MonoBehaviour
    {
        [SerializeField] private Button _playButton;
        [SerializeField] private Button _teacherToolButton;
        [SerializeField] private Button _findTeacherButton;
        
        [Inject(Id = LoaderInstances.GlobalLoader)]
        private readonly FadeLoaderView globalLoaderView;
         [Inject] private readonly ZenjectSceneLoader sceneLoader;
        [Inject] private readonly GameContextController gameContextController;
        /// <summary>
        /// Listeners are added on every call, so calling Initialize again doubles each button's
        /// action.
        /// </summary>
        public void Initialize(UserProfileData profile)
        {
            _playButton.onClick.AddListener(OnPlayButtonPressed);

            if (profile.IsTeacher)
            {
                _teacherToolButton.onClick.AddListener(OnTeacherToolButtonPressed);
                _findTeacherButton.gameObject.SetActive(false);
            }
            else
            {
                _findTeacherButton.onClick.AddListener(OnFindTeacherButtonPressed);
                _teacherToolButton.gameObject.SetActive(false);
            }
        }

        private void OnPlayButtonPressed()
        {
            // The mode is set before the load starts, so it is already in place when the next
            // scene begins.
            gameContextController.SetGameContextMode(GameContextMode.Local);
            LoadScene("Programme");
        }

        private void OnTeacherToolButtonPressed()
        {
            gameContextController.SetGameContextMode(GameContextMode.Remote);
            LoadScene("TeacherTool");
        }

        private void OnFindTeacherButtonPressed()
        {
            LoadScene("TeacherSearch");
        }
        
        /// <summary>
        /// async void, so callers do not wait. The scene load starts once the delayed loader show
        /// completes, and the load itself is not awaited.
        /// </summary>
        private async void LoadScene(string scene)
        {
            await globalLoaderView.ShowWithDelayAsync(0.1f);
            sceneLoader.LoadSceneAsync(scene);
        }
    }
}
