/*
 * Serializable progress for one lesson, plus static helpers that judge it against lesson and
 * exercise configuration. An exercise counts as completed when it is an ordered exercise whose
 * interactions are all done, or, in an assessment lesson, all but at most two. IsLessonCompleted
 * and CalculateLessonSuccessRate both compare that count with the number of exercises configured
 * for the lesson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Grades;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class LessonProgress : BaseData
    {
        public string LessonId;
        public List<ExerciseProgress> Exercises = new List<ExerciseProgress>();

        public static bool IsLessonCompleted(LessonProgress lessonProgress, GradeDataProvider gradeDataProvider,
            ExerciseConfigProvider exerciseConfigProvider)
        {
            var totalExercisesCount = gradeDataProvider.LessonsByLessonId[lessonProgress.LessonId].Configuration.Count;
            var completedExercises = CalculateCompletedExercisesCount(lessonProgress, exerciseConfigProvider, gradeDataProvider);
            return totalExercisesCount == completedExercises;
        }

        public static int CalculateCompletedExercisesCount(LessonProgress lessonProgress,
            ExerciseConfigProvider exerciseConfigProvider, GradeDataProvider gradeDataProvider)
        {
            return lessonProgress.Exercises.Count(exerciseProgress =>
            {
                // Exercise progress whose config is missing or is not an OrderedExerciseConfig
                // never counts as completed.
                if (!(exerciseConfigProvider.GetExerciseConfig(exerciseProgress.ExerciseId) is OrderedExerciseConfig
                    exercise))
                {
                    return false;
                }

                var lesson = gradeDataProvider.LessonByExerciseId(exercise.ExerciseId);
                var exercisesCount = exercise.Interactions.Length;
                var completedCount = exerciseProgress.Interactions.Count(i => i.IsCompleted);
                if (lesson.IsAssessment)
                {
                    // For example, 10 interactions with 8 completed gives 2 < 3, so the exercise
                    // is counted; with 7 completed the gap is 3, so it is not.
                    return exercisesCount - completedCount < 3;
                }

                return completedCount == exercisesCount;
            });
        }

        /// <summary>
        /// Lesson (Unit) success rate in percent. 
        /// </summary>
        public static int CalculateLessonSuccessRate(LessonProgress lessonProgress, GradeDataProvider gradeDataProvider, ExerciseConfigProvider exerciseConfigProvider)
        {
            var exercisesCount = gradeDataProvider.LessonsByLessonId[lessonProgress.LessonId].Configuration.Count;
            // Casting to float avoids integer division, and the int cast truncates, so 2 of 3
            // exercises gives 66.66… and returns 66.
            return (int)((float)CalculateCompletedExercisesCount(lessonProgress, exerciseConfigProvider, gradeDataProvider) / exercisesCount * 100);
        }
    }
}
