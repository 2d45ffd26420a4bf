/*
 * Holds a player's learning progress as reactive properties and dictionaries, and rewrites the
 * lock and completion flags in the grade, building, lesson and exercise tree held in Grades. The
 * read helpers search or flatten that tree with nested loops or SelectMany. ObserveAnyChange
 * merges the change streams of the listed members into one stream of this object. UnlockToLesson
 * walks forward within one grade and opens lessons and exercises, using an optional building
 * config to go past lessons already fully done. SetProgressToBuilding locks and resets the chosen
 * building and every building after it in grade-key order, then fully unlocks the buildings before
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Utils;
using IEnumerableExtensions;

namespace MelvoRio.CantWaitToLearn.User.Models
{
    /// <summary>
    /// Members marked JsonIgnore are computed on each read and stay out of Json.NET serialization;
    /// the other public properties carry the state.
    /// </summary>
    public class UserProgressData : UserData
    {
        #region Variables

        public ReactiveDictionary<string, int> Stars { get; set; } = new ReactiveDictionary<string, int>();

        public ReactiveDictionary<string, bool> OnboardedCutscenes { get; set; } = new ReactiveDictionary<string, bool>();

        public ReactiveDictionary<string, GradeProgress> Grades { get; set; } = new ReactiveDictionary<string, GradeProgress>();

        public ReactiveDictionary<int, List<string>> GradeCompetenciesLearned { get; set; } = new ReactiveDictionary<int, List<string>>();

        public ReactiveProperty<bool> PlayerUnlockedFirstBuilding { get; set; } = new ReactiveProperty<bool>();

        public ReactiveProperty<bool> PlayerUnlockAssessment { get; set; } = new ReactiveProperty<bool>();

        public ReactiveProperty<int> PlayerGrade { get; set; } = new ReactiveProperty<int>();

        public ReactiveProperty<string> PlayerCurrentBuilding { get; set; } = new ReactiveProperty<string>();

        public ReactiveProperty<TimeSpan> TotalPlaytime { get; set; } = new ReactiveProperty<TimeSpan>();

        public ReactiveDictionary<string, List<string>> AssessmentInteractionMistakes { get; set; } = new ReactiveDictionary<string, List<string>>();

        public PlacementInfo PlacementInfo { get; set; } = new PlacementInfo();
        
        /// <summary>
        /// MarkDiplomaForGradeAsAwarded adds only ids not already present.
        /// </summary>
        public ReactiveCollection<string> GradeIdsWithAwardedDiploma { get; set; } = new ReactiveCollection<string>();

        /// <summary>
        /// True as soon as at least one grade entry exists, whatever its progress.
        /// </summary>
        [JsonIgnore]
        public bool HasGrades => Grades.Values.Any();

        /// <summary>
        /// Builds a new list on every access by flattening every grade's buildings and then their
        /// lessons, so changes to the returned list do not touch Grades.
        /// </summary>
        [JsonIgnore]
        public List<LessonProgress> LessonProgresses
        {
            get
            {
                return Grades.Values
                    .SelectMany(gradeProgress => gradeProgress.Buildings.Values)
                    .SelectMany(buildingProgress => buildingProgress.Lessons.Values)
                    .ToList();
            }
        }

        /// <summary>
        /// Flattens LessonProgresses one level further into their exercises; each access rebuilds
        /// both lists.
        /// </summary>
        [JsonIgnore]
        public List<ExerciseProgress> ExerciseProgresses
        {
            get
            {
                return LessonProgresses
                    .SelectMany(lessonProgress => lessonProgress.Games.Values)
                    .ToList();
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Emits this data whenever any observed property changes.
        /// This is used to VERIFY changes to all available properties. So if any property is added it should also be implemented here.
        /// </summary>
        /// <returns></returns>
        public IObservable<UserProgressData> ObserveAnyChange()
        {
            // Each entry is a change stream from one member; a member left out of this array does
            // not cause an emission.
            var observables = new System.IObservable<object>[]
            {
                Stars.ObserveAnyChange(),
                OnboardedCutscenes.ObserveAnyChange(),
                
                Grades.ObserveAnyChange(),
                GradeCompetenciesLearned.ObserveAnyChange(),

                PlayerGrade.ObserveAnyChange(),
                PlayerCurrentBuilding.ObserveAnyChange(),
                TotalPlaytime.ObserveAnyChange(),

                AssessmentInteractionMistakes.ObserveAnyChange(), 

                PlayerUnlockedFirstBuilding.ObserveAnyChange(),
                PlayerUnlockAssessment.ObserveAnyChange(),

                GradeIdsWithAwardedDiploma.ObserveAnyChange(),
            };

            // Merge emits whenever any source emits, and Select replaces the payload with this
            // instance, so subscribers always receive the same object rather than the changed
            // value.
            return Observable.Merge(observables).Select(_ => this);
        }

        /// <summary>
        /// Returns whether a grade has been completed
        /// </summary>
        /// <param name="gradeId"></param>
        /// <returns></returns>
        public bool CompletedGrade(string gradeId)
        {
            // Unknown ids are logged and treated as not completed rather than letting the indexer
            // below fail on a missing key.
            if (!Grades.Any(gradeById => gradeById.Key == gradeId))
            {
                Debug.LogWarning($"[{GetType().Name}] CompletedGrade - No grade found with id: {gradeId}. Considering that grade as not completed.");
                return false;
            }

            // The key is known to exist here, so the indexer cannot fail.
            return Grades[gradeId].IsCompleted;
        }

        public bool AwardedDiplomaForGrade(string gradeId)
        {
            return GradeIdsWithAwardedDiploma.Contains(gradeId);
        }

        public void MarkDiplomaForGradeAsAwarded(string gradeId)
        {
            // Skipping known ids keeps each id in the collection once and avoids a second Add
            // notification for a repeat.
            if (GradeIdsWithAwardedDiploma.Contains(gradeId))
            {
                return;
            }

            GradeIdsWithAwardedDiploma.Add(gradeId);
        }

        /// <summary>
        /// Returns the grade progress of a given grade id
        /// </summary>
        /// <param name="gradeId"></param>
        /// <returns></returns>
        public GradeProgress GetGradeProgress(string gradeId)
        {
            // Returns null for an unknown grade; callers such as GetCurrentGradeProgress test for
            // that.
            if (Grades.ContainsKey(gradeId))
            {
                return Grades[gradeId];
            }
            return null;
        }

        /// <summary>
        /// Returns the exercise progress from given id[disipleId]
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ExerciseProgress GetExerciseProgress(string id)
        {
            // Searches grades, then buildings, then lessons in dictionary order and returns the
            // first exercise whose key matches; null if no lesson holds it.
            foreach (var gradeProgress in Grades.Values)
            {
                foreach (var buildingProgress in gradeProgress.Buildings.Values)
                {
                    foreach (var lessonProgress in buildingProgress.Lessons.Values)
                    {
                        if (lessonProgress.Games.ContainsKey(id))
                        {
                            return lessonProgress.Games[id];
                        }
                    }
                }
            }
            return null;
        }

        public float GetCurrentGradeProgress()
        {
            // The stored grade number is turned into the string key used by Grades.
            var gradeId = Grade.IdFromNumber(PlayerGrade.Value);
            var gradeProgress = GetGradeProgress(gradeId);

            if (gradeProgress == null)
            {
                return 0f;
            }

            // This query is deferred, so it is enumerated once by Count and again by the filtered
            // Count.
            var exerciseProgresses = gradeProgress.Buildings.Values
                .SelectMany(building => building.Lessons.Values)
                .SelectMany(lesson => lesson.Games.Values);
            var totalExercises = exerciseProgresses.Count();
            var completedExercises = exerciseProgresses.Where(e => e.IsCompleted).Count();

            // Fraction of exercises completed across the current grade; for example 3 completed
            // out of 4 exercises gives 0.75.
            return (float)completedExercises / totalExercises;
        }

        /// <summary>
        /// Remove the progress of a certain minigame from user progress
        /// </summary>
        /// <param name="id"></param>
        public void RemoveMinigameProgress(string id)
        {

            // Only the first lesson found holding the id is changed.
            foreach (var gradeProgress in Grades.Values)
            {
                foreach (var buildingProgress in gradeProgress.Buildings.Values)
                {
                    foreach ((var lessonId, var lessonProgress) in buildingProgress.Lessons)
                    {
                        if (lessonProgress.Games.ContainsKey(id))
                        {
                            // A lesson left with no exercises is removed from its building as
                            // well.
                            lessonProgress.Games.Remove(id);
                            if (lessonProgress.Games.Count == 0)
                            {
                                buildingProgress.Lessons.Remove(lessonId);
                            }

                            // Returning right away ends all three loops before the Lessons
                            // enumeration goes on over a dictionary that was just changed.
                            return;
                        }
                    }
                }
            }
        }

        public void UnlockToLesson(Lesson lesson, Building buildingConfig = null)
        {
            // Buildings of the lesson's grade in dictionary order, stopping at the lesson's own
            // building, which includeLast: true asks to keep.
            var targetBuilding = Grades
                .Where(grade => grade.Key == lesson.Building.Grade.GradeId)
                .SelectMany(grade => grade.Value.Buildings)
                .TakeWhile(buildingById => buildingById.Key != lesson.Building.BuildingId, includeLast: true);

            // Every building in that range gets the same target lesson; in the earlier buildings
            // that lesson id never matches, so the lesson TakeWhile runs through all of their
            // lessons.
            foreach ((var _, var buildingProgress) in targetBuilding)
            {
                UnlockBuildingToLesson(buildingProgress, lesson, buildingConfig);
            }
        }

        /// <summary>
        /// Opens the building and the lessons up to the target lesson, and when the building config
        /// shows that lesson fully done, also opens the following lessons up to the first one still
        /// open to work on.
        /// </summary>
        private void UnlockBuildingToLesson(BuildingProgress targetBuilding, Lesson targetLesson, Building buildingConfig)
        {
            targetBuilding.IsUnlockable = false;
            targetBuilding.IsLocked = false;

            // Lazy prefix of the building's lessons ending at the target lesson id; Append below
            // extends it before it is enumerated.
            var lessonsUpToTarget = targetBuilding.Lessons
                .TakeWhile(lesson => lesson.Key != targetLesson.LessonId, includeLast: true);

            // The last lesson of the prefix, which is the target when the building contains it.
            var lessonLast = lessonsUpToTarget.LastOrDefault();
            // A null config or a lesson missing from it counts as not completed, so no extension
            // past the target happens.
            if (IsLessonFullyCompleted(buildingConfig, lessonLast.Key))
            {
                // Walks the lessons after lessonLast in dictionary order.
                foreach (KeyValuePair<string, LessonProgress> nextLesson in targetBuilding.Lessons.SkipWhile(l => l.Key != lessonLast.Key).Skip(1))
                {
                    // Appending before the check means the lesson that stops the walk is itself
                    // unlocked.
                    lessonsUpToTarget = lessonsUpToTarget.Append(nextLesson);

                    // The walk stops at the first lesson that is not fully completed or is an
                    // assessment.
                    if (IsLessonFullyCompleted(buildingConfig, nextLesson.Key) == false ||
                        nextLesson.Value.IsAssessment)
                    {
                         // Config lessons are matched case-insensitively; only a matching
                         // assessment, or a lesson with no completed exercise, is flagged as just
                         // unlocked.
                         buildingConfig?.Lessons.Where(l => string.Equals(l.LessonId, nextLesson.Key, StringComparison.OrdinalIgnoreCase) &&
                                                                     (nextLesson.Value.IsAssessment || l.Configuration.Any(ex => ex.IsCompleted) == false))
                                                                     .ToList()
                                                                     .ForEach(l => {
                                                                         // Assessment lessons are also unlocked directly in
                                                                         // the config, lesson and exercises alike.
                                                                         if (nextLesson.Value.IsAssessment)
                                                                         {
                                                                             l.IsLocked = false;
                                                                             l.Configuration.ForEach(ex => ex.IsLocked = false);
                                                                         }
                                                                         l.JustUnlocked = true;
                                                                         l.Configuration.ForEach(ex => ex.JustUnlocked = true);
                                                                     });
                        break;
                    }
                }
            }

            // The lesson prefix, possibly extended, is only enumerated here, so both loops see the
            // appended lessons.
            foreach ((var _, var lessonProgress) in lessonsUpToTarget)
            {
                lessonProgress.IsLocked = false;
            }

            foreach ((var _, var exerciseProgress) in lessonsUpToTarget.SelectMany(lessonById => lessonById.Value.Games))
            {
                exerciseProgress.IsLocked = false;
            }
        }

        /// <summary>
        /// Compares lesson ids exactly, unlike the case-insensitive match used when flagging
        /// lessons.
        /// </summary>
        private bool IsLessonFullyCompleted(Building buildingConfig, string lessonId)
        {
            if(buildingConfig == null)
            {
                return false;
            }
            var lesson = buildingConfig.Lessons.FirstOrDefault(l => l.LessonId == lessonId);
            if(lesson == null)
            {
                return false;
            }

            // Fully completed means every configuration entry is completed or optional; with 3
            // entries, 2 completed and 1 optional, 3 equals 3 and gives true, and an empty
            // configuration gives 0 equals 0, also true.
            return lesson.Configuration.Count(cfg => cfg.IsCompleted || cfg.IsOptional) == lesson.Configuration.Count;
        }

        /// <summary>
        /// Sets up the user's progress to a given building, unlocking all lessons and games that should be
        /// unlocked at the time of the player having completed all previous buildings.
        /// </summary>
        /// <param name="targetBuildingId"></param>
        /// <param name="gradeNumber"></param>
        public void SetProgressToBuilding(string targetBuildingId, int gradeNumber)
        {
            // Both calls reset the target building as unlockable; the unlock step then fully opens
            // every building before it in grade-key order.
            RemoveProgressForAndAfterBuilding(targetBuildingId);
            UnlockAllUpToBuilding(targetBuildingId);

            // Set after the tree is rewritten, so observers reacting to these values see the new
            // progress.
            PlayerGrade.Value = gradeNumber;
            PlayerCurrentBuilding.Value = targetBuildingId;
        }

        /// <summary>
        /// Requires Grades to hold at least one building, since Last throws on an empty sequence.
        /// </summary>
        private void UnlockAllUpToBuilding(string targetBuildingId)
        {
            // Grades are sorted by key before flattening, so building order follows grade-key
            // order and then each grade's dictionary order.
            var upToNow =
                        Grades
                        .OrderBy(grade => grade.Key)
                        .SelectMany(grade => grade.Value.Buildings)
                        .TakeWhile(buildingById => buildingById.Key != targetBuildingId, includeLast: true);

            // Every building in the range except the last, which is the target building.
            var targetBuildingIfAny = upToNow.SkipLast(1);
            var targetBuilding = upToNow
                .Last().Value;

            // Earlier buildings are opened completely, major and minor upgrades included.
            foreach ((var _, var buildingProgress) in targetBuildingIfAny)
            {
                FullyUnlockBuilding(buildingProgress, unlockMajorUpgrades: true);
            }

            // The target itself is reset, leaving only its entry points open and marking it
            // unlockable.
            ResetProgressOfBuilding(targetBuilding, buildingIsUnlockable: true);
        }

        /// <summary>
        /// Requires targetBuildingId to exist in some grade: otherwise SkipWhile yields nothing and
        /// First throws.
        /// </summary>
        private void RemoveProgressForAndAfterBuilding(string targetBuildingId)
        {
            // The flattened sequence from the target building to the end, in grade-key order.
            var buildingAfterIncluded = Grades
                                            .OrderBy(grade => grade.Key)
                                            .SelectMany(grade => grade.Value.Buildings)
                                            .SkipWhile(buildingById => buildingById.Key != targetBuildingId);

            var buildingsAfter = buildingAfterIncluded.Skip(1);
            // The target building, which comes first in that sequence.
            var nextBuildingByIdToPlay = buildingAfterIncluded.First();
            var nextBuildingToPlay = nextBuildingByIdToPlay.Value;

            // Buildings after the target are reset and left not unlockable.
            foreach ((var _, var buildingProgress) in buildingsAfter)
            {
                ResetProgressOfBuilding(buildingProgress, buildingIsUnlockable: false);
            }

            // The target is reset but marked unlockable, so it can be opened next.
            ResetProgressOfBuilding(nextBuildingToPlay, buildingIsUnlockable: true);

            // SkipWhile drops leading grades, in unsorted dictionary order, that contain the
            // target building; in each remaining grade a locked first building is marked
            // unlockable.
            foreach (var (_, gradeProgress) in Grades.SkipWhile(gradeById => gradeById.Value.Buildings.ContainsKey(nextBuildingByIdToPlay.Key)))
            {
                if(gradeProgress.Buildings.Any())
                {
                    var (_, firstBuilding) = gradeProgress.Buildings.First();

                    if(firstBuilding.IsLocked) firstBuilding.IsUnlockable = true;
                }
            }
        }

        /// <summary>
        /// Clears both lock flags on the building, then unlocks all of its lessons and their
        /// exercises.
        /// </summary>
        private void FullyUnlockBuilding(BuildingProgress targetBuilding, bool unlockMajorUpgrades)
        {
            targetBuilding.IsUnlockable = false;
            targetBuilding.IsLocked = false;

            var lessonsById = targetBuilding.Lessons;
            foreach ((var _, var lessonProgress) in lessonsById)
            {
                lessonProgress.IsLocked = false;
            }

            foreach ((var _, var exerciseProgress) in lessonsById.SelectMany(lessonById => lessonById.Value.Games))
            {
                exerciseProgress.IsLocked = false;
            }

            // The flag controls minor upgrades as well as major ones.
            if (unlockMajorUpgrades)
            {
                foreach ((var _, var majorUpgrade) in targetBuilding.MajorUpgrades)
                {
                    majorUpgrade.IsLocked = false;
                }

                foreach ((var _, var minorUpgrade) in targetBuilding.MinorUpgrades)
                {
                    minorUpgrade.IsLocked = false;
                }
            }
        }

        /// <summary>
        /// Locks and resets the whole building, then reopens its entry points: the first lesson
        /// with its exercises, the first assessment with its exercises, and the first major
        /// upgrade. Lessons and MajorUpgrades must not be empty, since First throws on an empty
        /// collection.
        /// </summary>
        private void ResetProgressOfBuilding(BuildingProgress targetBuilding, bool buildingIsUnlockable)
        {
            var lessons = targetBuilding.Lessons;
            foreach ((var _, var lessonProgress) in lessons)
            {
                lessonProgress.IsCompleted = false;
                lessonProgress.IsLocked = true;
            }

            foreach ((var _, var exerciseProgress) in lessons.SelectMany(lessonById => lessonById.Value.Games))
            {
                ResetProgressOfExercise(exerciseProgress);
            }

            foreach ((var _, var majorUpgrade) in targetBuilding.MajorUpgrades)
            {
                majorUpgrade.IsLocked = true;
            }

            foreach ((var _, var minorUpgrade) in targetBuilding.MinorUpgrades)
            {
                minorUpgrade.IsLocked = true;
            }

            // The building itself stays locked; buildingIsUnlockable decides whether it is offered
            // as the next one to open.
            targetBuilding.IsUnlockable = buildingIsUnlockable;
            targetBuilding.IsLocked = true;

            // This has to run after the exercise reset above, which locks every exercise; here the
            // first lesson's exercises are opened again.
            var lastLessonByIdInBuilding = targetBuilding.Lessons.First();

            var lastLessonInBuilding = lastLessonByIdInBuilding.Value;
            lastLessonInBuilding.IsLocked = false;
            foreach ((var _, var exerciseProgress) in lastLessonInBuilding.Games)
            {
                exerciseProgress.IsLocked = false;
            }
            
            // Assessments are optional, so this one is guarded, unlike the lesson and upgrade
            // lookups.
            if(targetBuilding.Assessments.Any())
            {
                var firstAssessment = targetBuilding.Assessments.First();
                firstAssessment.IsLocked = false;
                foreach ((var _, var exerciseProgress) in firstAssessment.Games)
                {
                    exerciseProgress.IsLocked = false;
                }
            }

            // Only the first major upgrade is reopened; minor upgrades stay locked.
            var firstMajorUpgradeInBuilding = targetBuilding.MajorUpgrades.First();
            firstMajorUpgradeInBuilding.Value.IsLocked = false;
        }

        /// <summary>
        /// Zeroes every score and counter of the exercise and locks it; callers unlock specific
        /// exercises afterwards.
        /// </summary>
        private void ResetProgressOfExercise(ExerciseProgress exerciseProgress)
        {
            exerciseProgress.IsCompleted = false;
            exerciseProgress.CurrentProgress = 0;
            exerciseProgress.IsLocked = true;
            exerciseProgress.currentInteraction = 0;
            exerciseProgress.accumulatedTotalLives = 0;
            exerciseProgress.mistakesMade = 0;
            exerciseProgress.Stars = 0;
            exerciseProgress.incorrectIteractions = 0;
        }
        #endregion
    }
}
