/*
 * Lists lessons as toggles filtered by grade and lets the teacher pick one and confirm it. Init
 * must run before Add so every created item receives the image provider and launch callback. Each
 * item toggle reports to OnLessonListItemSelectionChanged, which switches the previously chosen
 * item off so only the newest stays on, then re-evaluates the confirm button. Grade toggles hide
 * items whose lesson id lacks that grade's prefix. Confirm raises LessonsSelected with the
 * selection and the active grade index, cancel switches every item off, and both then hide the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALVERIX.UI.Screens.Components.TeachersTool;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using Cysharp.Threading.Tasks;
using Sirenix.Utilities;

namespace ALVERIX.UI.Screens.TeachersTool {
    
    public class SelectLessonsList : ListView<SelectLessonsListItem> {
        [SerializeField] Button _confirmButton = default;
        [SerializeField] Button _cancelButton = default;
        [SerializeField] Toggle[] _gradeToggles = default;
        
        GamesPerBuildingImageProvider _gamesPerBuildingImageProvider;
        Func<ButtonConfig, UniTask> _launchExerciseAction;
        /// <summary>
        /// Most recent item switched on; kept so it can be switched off when another item is
        /// chosen.
        /// </summary>
        SelectLessonsListItem _lastSelectedLesson;
        public event Action<IEnumerable<Lesson>, int> LessonsSelected;
        public event Action<int> GradeIndexSelected;
        /// <summary>
        /// Index of the last grade toggle switched on; stays 0 until one is.
        /// </summary>
        int _activeGradeIndex;

        public Button ConfirmButton => _confirmButton;
        /// <summary>
        /// Needs a lesson to have been switched on at least once, since _lastSelectedLesson starts
        /// out null.
        /// </summary>
        public Lesson LastSelectedLesson => _lastSelectedLesson.Lesson;

        protected bool IsConfirmButtonInteractable {
            get => _confirmButton.interactable;
            set => _confirmButton.interactable = value;
        }
        
        /// <summary>
        /// Lazy query: every enumeration rereads the toggles, so callers see the state at the
        /// moment they iterate.
        /// </summary>
        IEnumerable<Lesson> SelectedLessons =>
            Items.Where(item => item.Toggle.isOn).Select(item => item.Lesson);

        public override void ClearAll() {
            // The per-item listeners are lambdas capturing their item, so they can only be dropped
            // with RemoveAllListeners before the base clears the items.
            Items.ForEach(item => {
                item.Toggle.onValueChanged.RemoveAllListeners();
            });
            base.ClearAll();
        }

        public override void Show() {
            // Sets the confirm button state before the list appears so it matches toggles left on
            // from earlier use.
            ValidateConfirmButton();
            base.Show();
        }

        public void Init(GamesPerBuildingImageProvider gamesPerBuildingImageProvider,
            Func<ButtonConfig, UniTask> launchExerciseAction) {
            _gamesPerBuildingImageProvider = gamesPerBuildingImageProvider;
            _launchExerciseAction = launchExerciseAction;
        }

        public void Add(Lesson lesson) {
            var item = CreateItem();

            item.Toggle.interactable = true;
            item.Init(lesson, _gamesPerBuildingImageProvider, _launchExerciseAction);
            item.Toggle.onValueChanged.AddListener(isOn => {
                OnLessonListItemSelectionChanged(isOn, item);
            });
        }

        public void AddRange(IEnumerable<Lesson> lessons) {
            foreach (var lesson in lessons) {
                Add(lesson);
            }
        }

        public void OnCancelButtonClicked() {
            Items.ForEach(item => {
                // Each change fires the item listener, which re-runs ValidateConfirmButton.
                item.Toggle.isOn = false;
            });
            
            Hide();
        }

        public virtual void OnConfirmButtonClicked() {
            // Nothing is raised for an empty selection, but the list hides either way.
            if (SelectedLessons.Count() > 0) {
                LessonsSelected?.Invoke(SelectedLessons, _activeGradeIndex);
            }
            
            Hide();
        }

        public virtual void ValidateConfirmButton() {
            var isButtonActive = SelectedLessons.Count() > 0;
            IsConfirmButtonInteractable = isButtonActive;
        }

        public void SetActiveItem(string activeLessonId, int gradeIndex) {
            // Switching the grade toggle on runs the grade filter through its listener when the
            // toggle was off and the component is enabled; gradeIndex must be within
            // _gradeToggles.
            _gradeToggles[gradeIndex].isOn = true;
            
            foreach (var listItem in Items) {
                if (listItem.Lesson.LessonId == activeLessonId) {
                    listItem.Toggle.isOn = true;
                }
            }
        }

        void OnLessonListItemSelectionChanged(bool isOn, SelectLessonsListItem item) {
            if (isOn) {
                // Switching the old toggle off re-enters this handler with isOn false, which only
                // revalidates the button.
                if (_lastSelectedLesson != null && _lastSelectedLesson != item) {
                    _lastSelectedLesson.Toggle.isOn = false;
                }

                _lastSelectedLesson = item;
            }

            ValidateConfirmButton();
        }

        void OnGradeToggleValueChanged(bool isOn, int gradeIndex) {
            // Ignoring the off event means the filter changes only when a grade is turned on, not
            // when the previous grade turns off.
            if (!isOn) {
                return;
            }
            
            _activeGradeIndex = gradeIndex;
            // Grade indices are zero-based but prefixes start at g1, so index 2 filters on g3;
            // matching uses Contains anywhere in the id.
            var lessonPrefix = $"g{gradeIndex + 1}";
            foreach (var lessonListItem in Items) {
                lessonListItem.gameObject.SetActive(lessonListItem.Lesson.LessonId.Contains(lessonPrefix));
            }
        }
        
        void OnEnable() {
            _confirmButton.onClick.AddListener(OnConfirmButtonClicked);
            _cancelButton.onClick.AddListener(OnCancelButtonClicked);
            for (int i = 0; i < _gradeToggles.Length; ++i) {
                var index = i;
                _gradeToggles[index].onValueChanged.AddListener(isOn => OnGradeToggleValueChanged(isOn, index));
            }

            // Applies the filter for a grade toggle that was already on when the component was
            // enabled, since no value-change event fires for it.
            var firstSelected = _gradeToggles
                .Select((toggle, index) => new {toggle, index})
                .FirstOrDefault(t => t.toggle.isOn);
            
            if (firstSelected != null) {
                OnGradeToggleValueChanged(true, firstSelected.index);
            }
        }
        
        void OnDisable() {
            _confirmButton.onClick.RemoveListener(OnConfirmButtonClicked);
            _cancelButton.onClick.RemoveListener(OnCancelButtonClicked);
            // Removes every listener on the grade toggles, not only those added in OnEnable.
            _gradeToggles.ForEach(toggle => toggle.onValueChanged.RemoveAllListeners());
        }
    }
}
