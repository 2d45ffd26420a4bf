/*
 * Finds the current grade's building whose id matches the progress's current building, then copies
 * the saved lesson and game state onto its lessons and game buttons before returning it. With no
 * building progress it returns the building as configured, or null when no building matches.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding
{
    /// <summary>
    /// The building of the current grade that the child's progress says is the current one, with
    /// its lessons and games locked and completed as the progress says (games open with their lesson).
    /// </summary>
    public class GamesPerBuildingProvider : IGamesPerBuildingProvider
    {
        [Inject] private IUserService userService;

        public Building GetBuildingConfig()
        {
            var grade = userService.CurrentGradeConfig;
            var building = grade.Buildings.Find(b => b.BuildingId == userService.Progress.PlayerCurrentBuilding.Value);
            var buildingProgress = building == null ? null : userService.Progress.GetGradeProgress(grade.GradeId)?.Buildings.GetValueOrDefault(building.BuildingId);
            if (buildingProgress == null) return building;
            foreach (var lesson in building.Lessons)
            {
                // Lessons and games without a saved entry keep their configured values.
                if (!buildingProgress.Lessons.TryGetValue(lesson.LessonId, out var lessonProgress)) continue;
                lesson.IsLocked = lessonProgress.IsLocked;
                lesson.IsCompleted = lessonProgress.IsCompleted;
                lesson.RecentlyAdded = lessonProgress.RecentlyAdded;
                foreach (var button in lesson.Configuration)
                {
                    if (!lessonProgress.Games.TryGetValue(button.ExerciseId, out var exerciseProgress)) continue;
                    // Computed before IsCompleted is overwritten, so it is true only when the
                    // progress says complete but the button was not yet marked complete.
                    button.JustCompleted = exerciseProgress.IsCompleted && !button.IsCompleted;
                    button.IsCompleted = exerciseProgress.IsCompleted;
                    button.IsLocked = lessonProgress.IsLocked;
                }
            }
            return building;
        }
    }
}
