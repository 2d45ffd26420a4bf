/*
 * Lets a player pick a starting grade for each programme in programmeLibrary. It builds one
 * generated Toggle tab per programme and shares a single grade dropdown, whose value is stored per
 * selected tab in DownloadRequest. Enrollments turns those picks into one ProgrammeEnrollment per
 * programme. Download asks remoteContentService which of the chosen grades are missing and hands
 * only those to a new download command, with DownloadStarted and DownloadFinished around the work.
 * Initialize calls Dispose first, so calling it again clears all picks and rebuilds the tabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Syvovo.ScreenTransition;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.DownloadableContent;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.User.Controllers;
using Zenject;

namespace _UkraineMath.Scripts.StudentRegistration.View.SelectStudyProgramm
{
    /// <summary>
    /// One tab per programme with a starting-grade choice; Download fetches the chosen grades that
    /// are not on the device yet. A programme with no grade picked starts at grade 1.
    /// </summary>
    public class DownloadContentPanel : MonoBehaviour
    {
        public class Request
        {
            /// <summary>
            /// Keys are programme ids and values are 1-based grade numbers.
            /// </summary>
            public Dictionary<string, int> StartingGrades = new Dictionary<string, int>();
        }

        /// <summary>
        /// The dropdown offers grades 1 to 4, and option index i stands for grade i + 1.
        /// </summary>
        private const int GradesCount = 4;

        [SerializeField] private RectTransform _tabBar;
        [SerializeField] private TMP_Dropdown _gradeDropdown;
        [SerializeField] private Button _downloadButton;
        [SerializeField] private Button _proceedButton;

        [Inject] private ProgrammeLibrary programmeLibrary;
        [Inject] private IRemoteContentService remoteContentService;
        [Inject] private LaunchDownloadableContentCommand.Factory launchDownloadFactory;
        [Inject(Id = LoaderInstances.GlobalLoader)] private FadeLoaderView globalLoaderView;

        private readonly List<Toggle> _tabs = new List<Toggle>();
        private string _selectedProgrammeId;

        public event Action DownloadStarted;
        public event Action DownloadFinished;
        public event Action ProceedButtonClicked;

        public Request DownloadRequest { get; } = new Request();

        /// <summary>
        /// Built anew on each read. A programme with no stored pick gets grade 1, which matches
        /// what the dropdown shows for an untouched tab.
        /// </summary>
        public List<ProgrammeEnrollment> Enrollments => programmeLibrary.Programmes
            .Select(p => new ProgrammeEnrollment
            {
                ProgrammeId = p.Id,
                StartingGrade = DownloadRequest.StartingGrades.TryGetValue(p.Id, out var grade) ? grade : 1
            }).ToList();

        public bool IsTabBarVisible
        {
            get => _tabBar.gameObject.activeSelf;
            set => _tabBar.gameObject.SetActive(value);
        }

        public void Initialize()
        {
            Dispose();
            _gradeDropdown.ClearOptions();
            _gradeDropdown.AddOptions(Enumerable.Range(1, GradesCount).Select(n => n.ToString()).ToList());
            _gradeDropdown.onValueChanged.AddListener(OnGradeSelected);
            _downloadButton.onClick.AddListener(OnDownloadClicked);
            _proceedButton.onClick.AddListener(OnProceedClicked);

            foreach (var programme in programmeLibrary.Programmes)
            {
                // The tab's GameObject is named after the programme id, and SelectTab relies on
                // that name to decide which toggle to turn on.
                var tab = new GameObject(programme.Id).AddComponent<Toggle>();
                tab.transform.SetParent(_tabBar, false);
                var label = new GameObject("Label").AddComponent<TextMeshProUGUI>();
                label.transform.SetParent(tab.transform, false);
                label.text = programme.Label;
                var id = programme.Id;
                // Only a toggle turning on selects its programme. SelectTab then turns the other
                // toggles off without notifying, so no listener fires back into it.
                tab.onValueChanged.AddListener(isOn => { if (isOn) SelectTab(id); });
                _tabs.Add(tab);
            }

            // With no programmes the id is null, nothing is selected, and the dropdown shows grade
            // 1.
            SelectTab(programmeLibrary.Programmes.FirstOrDefault()?.Id);
        }

        public void Dispose()
        {
            _gradeDropdown.onValueChanged.RemoveListener(OnGradeSelected);
            _downloadButton.onClick.RemoveListener(OnDownloadClicked);
            _proceedButton.onClick.RemoveListener(OnProceedClicked);
            // The null check skips tabs whose objects Unity has already destroyed.
            _tabs.ForEach(t => { if (t != null) Destroy(t.gameObject); });
            _tabs.Clear();
            // Clearing the picks means that after Initialize every programme is back at grade 1.
            DownloadRequest.StartingGrades.Clear();
            _selectedProgrammeId = null;
        }

        public void SelectTab(string programmeId)
        {
            _selectedProgrammeId = programmeId;
            _tabs.ForEach(t => t.SetIsOnWithoutNotify(t.name == programmeId));
            var grade = programmeId != null && DownloadRequest.StartingGrades.TryGetValue(programmeId, out var g) ? g : 1;
            // A stored grade of 3 shows as index 2. It is set without notifying so that merely
            // showing a tab does not write a pick back.
            _gradeDropdown.SetValueWithoutNotify(grade - 1);
        }

        private void OnGradeSelected(int index)
        {
            // With no tab selected, the picked grade is dropped.
            if (_selectedProgrammeId == null) return;
            DownloadRequest.StartingGrades[_selectedProgrammeId] = index + 1;
        }

        private void OnProceedClicked()
        {
            ProceedButtonClicked?.Invoke();
        }

        private async void OnDownloadClicked()
        {
            // Each programme maps to a one-element list that holds the grade id of its starting
            // grade.
            var gradesToDownload = new Dictionary<Programme, List<string>>();
            foreach (var enrollment in Enrollments)
            {
                var programme = programmeLibrary.GetProgrammeById(enrollment.ProgrammeId);
                var gradeId = Grade.IdFromNumber(enrollment.StartingGrade);
                if (remoteContentService.GradeNeedsDownload(programme, gradeId))
                    gradesToDownload[programme] = new List<string> { gradeId };
            }
            // When nothing needs fetching, the method returns without raising either event.
            if (gradesToDownload.Count == 0) return;

            DownloadStarted?.Invoke();
            try
            {
                await launchDownloadFactory.Create().ExecutePreSelectedDownload(true, gradesToDownload);
                await globalLoaderView.HideAsync();
            }
            finally
            {
                // DownloadFinished fires even when the download or the hiding of the global loader
                // throws.
                DownloadFinished?.Invoke();
            }
        }
    }
}
