/*
 * Displays one student row on a teacher dashboard: the name plus one of three alternate detail
 * panels for lesson id, success rate with a colour band, and a completion mark. Callers set the
 * data properties, then pick which panel to show. EnableView keeps at most one panel active by
 * remembering the current one in _activeView, while HideViews switches all three off.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.UI.Screens.TeachersTool {
    
    public class DashboardStudentListItem : ListViewItem {
        [SerializeField] TextMeshProUGUI _name;
        [SerializeField] GameObject LessonIndexView, SuccessRateView, ExerciseCompletedView;

        [SerializeField] TextMeshProUGUI _lessonIdLabel;
        [SerializeField] TextMeshProUGUI _successRateLabel;
        [SerializeField] Image _successRateColor;
        [SerializeField] Image _isCompletedImage;


        /// <summary>
        /// Panel currently shown through EnableView; null after HideViews or before any panel was
        /// picked.
        /// </summary>
        GameObject _activeView;
        int _lessonSuccessRate;

        Color
            _colorNull = new Color(0.945f, 0.945f, 0.945f),
            _colorRed = new Color(1f, 0.5f, 0.5f),
            _colorYellow = new Color(1f, 1f, 0.5f),
            _colorGreen = new Color(0.55f, 0.97f, 0.4f);

        public override string SearchKey => _name.text;
        public string StudentId { get; private set; }

        public string LessonId {
            get => _lessonIdLabel.text;
            set => _lessonIdLabel.text = value;
        }

        /// <summary>
        /// A null value is stored as 0, so the getter never returns null; the label then shows the
        /// text null and the neutral colour is used.
        /// </summary>
        public int? LessonSuccessRate {
            get => _lessonSuccessRate;
            set {
                _lessonSuccessRate = value ?? 0;
                _successRateLabel.text = value == null ? "null" : $"{value}%";
                _successRateColor.color = GetColorForValue(value);
            }
        }

        public bool IsCompleted {
            get => _isCompletedImage.enabled;
            set => _isCompletedImage.enabled = value;
        }

        public void Init(string studentId, string studentName) {
            StudentId = studentId;
            _name.text = studentName;
        }

        public void EnableLessonIndexView() {
            // An empty lesson id leaves nothing to show, so every panel is hidden instead.
            if (LessonId == string.Empty) {
                HideViews();
            }
            else {
                EnableView(LessonIndexView);
            }
        }

        public void ShowSuccessRateView() {
            EnableView(SuccessRateView);
        }

        public void ShowExerciseCompletedView() {
            EnableView(ExerciseCompletedView);
        }

        void EnableView(GameObject view) {
            // Hides the previous panel first so that switching views never leaves two visible.
            if (_activeView) {
                _activeView.SetActive(false);
            }

            _activeView = view;
            _activeView.SetActive(true);
        }

        void HideViews() {
            _activeView = null;
            LessonIndexView.SetActive(false);
            SuccessRateView.SetActive(false);
            ExerciseCompletedView.SetActive(false);
        }

        /// <summary>
        /// Thresholds are strict: 80 or 76 give green, 75 down to 31 yellow, 30 down to 1 red, and
        /// 0, negatives or null give the neutral colour, since lifted comparisons with null are
        /// false.
        /// </summary>
        Color GetColorForValue(int? value) {
            if (value > 75) {
                return _colorGreen;
            }

            if (value > 30) {
                return _colorYellow;
            }

            if (value > 0) {
                return _colorRed;
            }

            return _colorNull;
        }
    }

}
