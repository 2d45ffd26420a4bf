/*
 * Fills a class summary panel: Init writes the class's rate values into the activity list through
 * the shared base helper, then rebuilds the homework list, pairing each task with the lesson found
 * for its lesson id.
 */
using System.Collections.Generic;
using ALVERIX.UI.Screens.TeachersTool.Activities;
using ALVERIX.UI.Screens.TeachersTool.Activities.Homework;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using UnityEngine;

namespace ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views
{
    public class ClassInfoPanel : InfoPanel
    {
        [SerializeField] private ActivityManager _activity;
        [SerializeField] private HomeworkPanel _homework;

        public void Init(IEnumerable<UserRateDTO> classRates, IEnumerable<TaskDTO> homeworks, GradeDataProvider gradeDataProvider)
        {
            SetActivity(_activity, classRates);
            SetHomeworkInfo(homeworks, gradeDataProvider);
        }
        
        private void SetHomeworkInfo(IEnumerable<TaskDTO> homeworks, GradeDataProvider gradeDataProvider)
        {
            _homework.Clear();
            foreach (var homework in homeworks)
            {
                // When the id has no entry, TryGetValue leaves lesson at its default of null, and
                // the task is still added with that null lesson.
                gradeDataProvider.LessonsByLessonId.TryGetValue(homework.lessonId, out var lesson);
                _homework.AddTask(homework, lesson);
            }
        }
    }
}
