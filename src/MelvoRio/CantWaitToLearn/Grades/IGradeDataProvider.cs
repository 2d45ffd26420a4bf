/*
 * Grade data source: all grades, a programme's grades config, lessons and buildings looked up by
 * id, a lesson found from an exercise id, and the demo grade and demo exercise.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Programme.Model;

namespace MelvoRio.CantWaitToLearn.Grades
{
    public interface IGradeDataProvider
    {
        List<Grade> Grades { get; }
        GradesConfig GetGradesOfProgramme(Programme.Model.Programme programme);
        Dictionary<string, Lesson> LessonsByLessonId { get; }
        Dictionary<string, Building> BuildingsById { get; }
        public Lesson LessonByExerciseId(string exerciseId);
        Grade DemoGrade { get; }
        ButtonConfig DemoExercise { get; }
    }
}
