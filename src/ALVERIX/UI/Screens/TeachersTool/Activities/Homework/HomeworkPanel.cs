/*
 * Adds one text row per homework under this object and records it so Clear can destroy it. Each
 * row shows the task name, followed by the lesson's localized description when a lesson is given.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using Polyglot;
using TMPro;
using UnityEngine;

namespace ALVERIX.UI.Screens.TeachersTool.Activities.Homework
{
    /// <summary>
    /// List of the class's current homework: the task's name and its lesson per row.
    /// </summary>
    public class HomeworkPanel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _taskPrefab;

        private readonly List<TextMeshProUGUI> _tasks = new List<TextMeshProUGUI>();

        public void Clear()
        {
            _tasks.ForEach(task => Destroy(task.gameObject));
            _tasks.Clear();
        }

        public void AddTask(TaskDTO homework, Lesson lesson)
        {
            var task = Instantiate(_taskPrefab, transform);
            // Example: task "Fractions" with a lesson gives "Fractions: " plus the localized
            // description. A null lesson leaves just "Fractions".
            task.text = lesson == null ? homework.name : $"{homework.name}: {Localization.Get(lesson.DescriptionLocalizationKey)}";
            _tasks.Add(task);
        }
    }
}
