/*
 * Drives a teacher-tool sidebar that switches between pages held by an injected ViewManager. Init
 * prepares every page, hands the exercise-launch callback to the dashboard, homework and class
 * manager pages, then wires events. Each sidebar button shows its page and hides the sidebar, and
 * each page's ShowSidebarClicked brings the sidebar back and raises Showed. Dispose removes those
 * handlers, so it pairs with one earlier Init.
 */
using System;
using ALVERIX.UI.Screens.TeachersTool.Pages;
using Cysharp.Threading.Tasks;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using MelvoRio.CantWaitToLearn.Grades;

namespace ALVERIX.UI.Screens.TeachersTool
{
    public class Sidebar : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// Raised after the sidebar object is activated, whether a page asked for it or Show was
        /// called directly.
        /// </summary>
        public event Action Showed;

        [SerializeField] private Button _dashboardButton;
        [SerializeField] private Button _studentManagerButton;
        [SerializeField] private Button _homeworkManagerButton;
        [SerializeField] private Button _daybookButton;

        [SerializeField] private TeachersToolPage[] _pagePrefabs;

        /// <summary>
        /// Zenject must fill this before Init or Dispose runs, since both enumerate its views.
        /// </summary>
        [Inject] private readonly ViewManager _pageManager;
        public ViewManager PageManager => _pageManager;


        public void Init(Func<ButtonConfig, UniTask> launchExerciseAction)
        {
            // Every view is cast to TeachersToolPage, and a view of another type makes Cast throw
            // an InvalidCastException.
            _pageManager.Views.Cast<TeachersToolPage>().ToList().ForEach(page => page.Init());
            _pageManager.Select<DashboardView>().InitDashboard(_pageManager, launchExerciseAction);
            _pageManager.Select<HomeworkManagerView>().InitHomeworkManager(launchExerciseAction);
            _pageManager.Select<ClassManagerView>().InitClassManager(_pageManager, launchExerciseAction);

            // Calling Init again without Dispose adds each handler a second time, so one page
            // click would run Show twice.
            SubscribeEvents();
        }

        public void Dispose()
        {
            UnsubscribeEvents();
        }

        public void Show()
        {
            gameObject.SetActive(true);

            Showed?.Invoke();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void SubscribeEvents()
        {
            foreach (var toolPage in _pageManager.Views.Cast<TeachersToolPage>())
            {
                toolPage.ShowSidebarClicked += Show;
            }

            _dashboardButton.onClick.AddListener(ShowPage<DashboardView>);
            _studentManagerButton.onClick.AddListener(ShowPage<StudentManagerView>);
            _homeworkManagerButton.onClick.AddListener(ShowPage<HomeworkManagerView>);
            _daybookButton.onClick.AddListener(ShowPage<DaybookView>);
        }

        private void UnsubscribeEvents()
        {
            foreach (var toolPage in _pageManager.Views.Cast<TeachersToolPage>())
            {
                toolPage.ShowSidebarClicked -= Show;
            }

            // RemoveAllListeners also drops any listeners that other code added to these buttons.
            _dashboardButton.onClick.RemoveAllListeners();
            _studentManagerButton.onClick.RemoveAllListeners();
            _homeworkManagerButton.onClick.RemoveAllListeners();
            _daybookButton.onClick.RemoveAllListeners();
        }

        public void ShowPage<T>() where T : TeachersToolPage
        {
            Debug.Log("[TT] Page: " + typeof(T).Name);
            _pageManager.Show<T>();
            Hide();
        }
    }
}
