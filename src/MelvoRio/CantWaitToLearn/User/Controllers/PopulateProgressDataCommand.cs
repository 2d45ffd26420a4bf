/*
 * Builds or refreshes a user's progress tree from the curriculum. It covers the grades of the
 * given programme, or every known grade when no programme is given. For each grade, building,
 * lesson, configured exercise and upgrade, it ensures a progress node exists and links that node
 * to its parent and its curriculum object. Existing nodes are kept and only relinked, so the
 * command can run again over loaded data. Assessment exercises get distinct random fruit reward
 * ids from RewardProvider, while other exercises have their rewards cleared. The nested Factory
 * lets Zenject create instances with the providers injected.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using IEnumerableExtensions;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Helper;
using UnityEngine;
using MelvoRio.CantWaitToLearn.User.Models;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Controllers
{
    public class PopulateProgressDataCommand
    {
        [Inject]
        readonly IGradeDataProvider gradeDataProvider;
        [Inject]
        readonly RewardProvider rewardProvider;
        
        public UniTask Execute(UserProgressData userProgressData, Programme.Model.Programme programme = null)
        {
            // This flag starts true and turns false at the first assessment lesson met anywhere in
            // the walk. It is never reset across buildings or grades.
            var isLesson0 = true;

            var gradesToPopulate = programme != null
                ? gradeDataProvider.GetGradesOfProgramme(programme).Grades
                : gradeDataProvider.Grades;

            // Setup progress for the grades, buildings and lessons
            foreach (Grade grade in gradesToPopulate)
            {
                // A missing grade gets an empty progress node. An existing one keeps its data and
                // only has its links refreshed below.
                if (!userProgressData.Grades.ContainsKey(grade.GradeId)) userProgressData.Grades.Add(grade.GradeId, new GradeProgress());

                var gradeProgress = userProgressData.Grades[grade.GradeId];
                gradeProgress.UserProgressData = userProgressData;
                gradeProgress.CurriculumGrade = grade;
                
                foreach (var (building, buildingIndex) in grade.Buildings.WithIndex())
                {
                    if (!gradeProgress.Buildings.ContainsKey(building.BuildingId))
                    {
                        // New buildings start locked, and only the first building of each grade is
                        // marked unlockable.
                        gradeProgress.Buildings.Add(building.BuildingId, new BuildingProgress
                        {
                            Grade = grade.GradeId,
                            IsLocked = true,
                            IsUnlockable = (buildingIndex == 0)
                        });
                    }
                    var buildingProgress = gradeProgress.Buildings[building.BuildingId];
                    buildingProgress.CurriculumBuilding = building;
                    buildingProgress.GradeProgress = gradeProgress;


                    foreach (var (lesson, lessonIndex) in building.Lessons.WithIndex())
                    {
                        if (!buildingProgress.Lessons.ContainsKey(lesson.LessonId))
                        {
                            // A new lesson is locked unless it is first in its building. A
                            // first-position assessment lesson is also locked once an earlier
                            // assessment lesson was seen. For example, an assessment at index 0 of
                            // the first building stays unlocked, but one at index 0 of the next
                            // building is locked.
                            buildingProgress.Lessons.Add(lesson.LessonId, new LessonProgress
                            {
                                IsLocked = (lessonIndex != 0 || lesson.IsAssessment && !isLesson0),
                                RecentlyAdded = lesson.IsAssessment,
                                IsAssessment = lesson.IsAssessment
                            });
                        }
                        else
                        {
                            // RecentlyAdded is true only on the run that creates an assessment
                            // lesson. Any later run clears it.
                            buildingProgress.Lessons[lesson.LessonId].RecentlyAdded = false;
                        }

                        if (buildingProgress.Lessons[lesson.LessonId].IsAssessment)
                        {
                            isLesson0 = false;
                        }
                        
                        var lessonProgress = buildingProgress.Lessons[lesson.LessonId];
                        lessonProgress.CurriculumLesson = lesson;
                        lessonProgress.BuildingProgress = buildingProgress;

                        foreach (var button in lesson.Configuration)
                        {
                            if (!lessonProgress.Games.ContainsKey(button.ExerciseId))
                            {
                                // Saved flat progress for this exercise id is copied into the new
                                // node. The saved entry is then removed by its id.
                                var savedGame = userProgressData.GetExerciseProgress(button.ExerciseId);

                                var exProgress = new ExerciseProgress {LessonProgress = lessonProgress};

                                if (savedGame != null)
                                {
                                    exProgress.Id = button.ExerciseId;
                                    exProgress.CurrentProgress = savedGame.CurrentProgress;
                                    exProgress.MaxProgress = savedGame.MaxProgress;
                                    exProgress.IsCompleted = savedGame.IsCompleted;
                                    exProgress.IsLocked = savedGame.IsLocked;
                                    exProgress.IsAssessment = savedGame.IsAssessment;
                                    // Saved rewards are carried over only for assessments.
                                    if (exProgress.IsAssessment)
                                    {
                                        exProgress.Rewards = savedGame.Rewards;
                                    }
                                    else
                                    {
                                        exProgress.Rewards = null;
                                    }
                                    userProgressData.RemoveMinigameProgress(savedGame.Id);
                                }
                                else
                                {
                                    exProgress.Id = button.ExerciseId;
                                    exProgress.IsLocked = true;
                                    exProgress.IsAssessment = lesson.IsAssessment;
                                    exProgress.MaxProgress = button.MaxProgress;
                                    if (exProgress.IsAssessment)
                                    {
                                        // Fills each slot of the default Rewards array, redrawing
                                        // until the fruit id is not already present so the ids
                                        // stay distinct. The loop needs the provider to offer at
                                        // least as many distinct fruit ids as there are slots.
                                        for (int i = 0; i < exProgress.Rewards.Length; i++)
                                        {
                                            RewardEntry r;
                                            do {
                                                r = rewardProvider.GetRandomFruit();
                                            } while (exProgress.Rewards.Contains(r.RewardId));

                                            exProgress.Rewards[i] = r.RewardId;
                                        }
                                    }
                                    else
                                    {
                                        exProgress.Rewards = null;
                                    }
                                }

                                lessonProgress.Games.Add(button.ExerciseId, exProgress);
                            }
                            else if (lesson.IsAssessment)
                            {
                                // An existing assessment game with null rewards, a null slot or a
                                // length other than three gets a fresh set of three. For example,
                                // a two-element array or one holding a null is fully redrawn,
                                // while a complete three-element array is kept.
                                var progress = lessonProgress.Games[button.ExerciseId].Rewards;
                                if (progress == null || progress.Contains(null) || progress.Length != 3)
                                {
                                    var exProgress = lessonProgress.Games[button.ExerciseId];
                                    exProgress.Rewards = new string[3];
                                    for (int i = 0; i < exProgress.Rewards.Length; i++)
                                    {
                                        RewardEntry r;
                                        do {
                                            r = rewardProvider.GetRandomFruit();
                                        } while (Array.IndexOf(exProgress.Rewards, r.RewardId) >= 0);

                                        exProgress.Rewards[i] = r.RewardId;
                                    }
                                }
                            }
                            else
                            {
                                // Existing games in non-assessment lessons have their rewards
                                // cleared.
                                lessonProgress.Games[button.ExerciseId].Rewards = null;
                            }

                            // Relinks the game to the current lesson node, which also covers games
                            // that existed before this run.
                            if (lessonProgress.Games.ContainsKey(button.ExerciseId))
                            {
                                lessonProgress.Games[button.ExerciseId].LessonProgress = lessonProgress;
                            }
                        }
                    }
                    
                    // Setup progress for the upgrades (only major ugrades have a requirement)
                    foreach (var (majorUpgrade, majorIndex) in building.MajorUpgrades.WithIndex())
                    {
                        if (!buildingProgress.MajorUpgrades.ContainsKey(majorUpgrade.MajorUpgradeId))
                        {
                            // New major upgrades start locked, except the first one of each
                            // building.
                            var upgradeProgress = new MajorUpgradeProgress
                            {
                                IsLocked = majorIndex != 0,
                                MajorUpgradeId = majorUpgrade.MajorUpgradeId
                            };
                            buildingProgress.MajorUpgrades.Add(upgradeProgress.MajorUpgradeId, upgradeProgress);

                            // The curriculum upgrade points at the same progress object stored in
                            // the building, so changes made through either one are shared.
                            majorUpgrade.Progress = upgradeProgress;
                            majorUpgrade.Progress.IsLocked = upgradeProgress.IsLocked;
                        }
                        else
                        {
                            // An existing entry is looked up by key and shared with the curriculum
                            // upgrade the same way.
                            var progress = buildingProgress.MajorUpgrades.FirstOrDefault(x =>
                                x.Key.Equals(majorUpgrade.MajorUpgradeId));
                            majorUpgrade.Progress = progress.Value;
                            majorUpgrade.Progress.IsLocked = progress.Value.IsLocked;
                        }

                        foreach (var minorUpgrade in majorUpgrade.MinorUpgrades)
                        {
                            if (!buildingProgress.MinorUpgrades.ContainsKey(minorUpgrade.MinorUpgradeId))
                            {
                                // New minor upgrades always start locked, whatever their position.
                                var upgradeProgress = new MinorUpgradeProgress
                                {
                                    IsLocked = true,
                                    MinorUpgradeId = minorUpgrade.MinorUpgradeId
                                };
                                buildingProgress.MinorUpgrades.Add(minorUpgrade.MinorUpgradeId, upgradeProgress);

                                minorUpgrade.Progress = upgradeProgress;
                                minorUpgrade.Progress.IsLocked = true;
                            }
                            else
                            {
                                var progress =
                                    buildingProgress.MinorUpgrades.FirstOrDefault(x => x.Key.Equals(minorUpgrade.MinorUpgradeId));
                                minorUpgrade.Progress = progress.Value;
                                minorUpgrade.Progress.IsLocked = progress.Value.IsLocked;
                            }
                        }
                    }
                }
            }

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Lets Zenject create a new command with its providers injected each time Create is
        /// called.
        /// </summary>
        public class Factory : PlaceholderFactory<PopulateProgressDataCommand>
        {
        }
    }
}
