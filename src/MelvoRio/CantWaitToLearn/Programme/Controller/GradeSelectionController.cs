/*
 * Builds one button per distinct grade id from the programme's content chunks by cloning a hidden
 * template. It then awaits the first click on a grade or on cancel, tears the buttons down and
 * hides the screen. A chosen grade is turned into a grade number, written to the player's progress
 * in that programme and saved.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Programme.Controller
{
    /// <summary>
    /// Lets the player pick a starting grade among those the programme's content offers (one
    /// button per grade chunk) and stores it as the player's grade in that programme.
    /// </summary>
    public class GradeSelectionController : MonoBehaviour
    {
        public enum ResultState
        {
            Confirmed,
            Cancelled
        }

        [SerializeField] private Button gradeButtonTemplate;
        [SerializeField] private Button cancelButton;

        [Inject] private readonly IRemoteContentService remoteContentService;
        [Inject] private readonly ProgressProvider progressProvider;

        /// <summary>
        /// The template stays inactive so only its clones show, and the screen starts hidden until
        /// SelectAnyAvailable opens it.
        /// </summary>
        private void Awake()
        {
            gradeButtonTemplate.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        public async UniTask<ResultState> SelectAnyAvailable(Guid playerGuid, Model.Programme programme)
        {
            // A missing content status gives null and no chunks give an empty list; both cancel
            // without showing the screen. Distinct means two chunks of the same grade produce one
            // button.
            var gradeIds = remoteContentService.GetProgrammeContentStatus(programme)?.ChunkStatuses
                .Select(c => c.Chunk.GradeId).Distinct().ToList();
            if (gradeIds == null || gradeIds.Count == 0) return ResultState.Cancelled;

            // The result carries the grade id, with null standing for cancel; TrySetResult lets
            // only the first click count and later clicks are ignored.
            var choice = new UniTaskCompletionSource<string>();
            var subscriptions = new CompositeDisposable();
            var buttons = gradeIds.Select(gradeId =>
            {
                var button = Instantiate(gradeButtonTemplate, gradeButtonTemplate.transform.parent, false);
                button.name = $"grade-{Grade.NumberForId(gradeId)}";
                var label = button.GetComponentInChildren<TMPro.TMP_Text>();
                if (label != null) label.text = Grade.NumberForId(gradeId).ToString();
                button.gameObject.SetActive(true);
                button.OnClickAsObservable().Subscribe(_ => choice.TrySetResult(gradeId)).AddTo(subscriptions);
                return button;
            }).ToList();
            cancelButton.OnClickAsObservable().Subscribe(_ => choice.TrySetResult(null)).AddTo(subscriptions);
            gameObject.SetActive(true);

            string selectedGradeId;
            try
            {
                selectedGradeId = await choice.Task;
            }
            finally
            {
                subscriptions.Dispose();
                buttons.ForEach(b => Destroy(b.gameObject));
                gameObject.SetActive(false);
            }
            if (selectedGradeId == null) return ResultState.Cancelled;

            var programmeProgress = await progressProvider.GetProgressForProgramme(programme);
            var progress = await programmeProgress.GetProgressForUser(playerGuid);
            // Progress stores a grade number rather than the id, so the id goes through
            // Grade.NumberForId again, as it did for the button label.
            progress.PlayerGrade.Value = Grade.NumberForId(selectedGradeId);
            await programmeProgress.Save();
            return ResultState.Confirmed;
        }
    }
}
