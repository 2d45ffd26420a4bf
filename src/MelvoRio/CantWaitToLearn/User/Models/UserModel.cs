using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Utils;
using System.Linq;

namespace MelvoRio.CantWaitToLearn.User.Models
{
    /// <summary>
    /// Saved per-building progress; the JsonIgnore members are runtime links and must be set again
    /// after loading, since Id reads through CurriculumBuilding.
    /// </summary>
    [Serializable]
    public class BuildingProgress
    {
        /// <summary>
        /// This indicates if the learner has unlocked the building, if they have completed the assessment in the building it will unlock.
        /// </summary>
        public bool IsLocked = true;
        public bool IsUnlockable;
        public string Grade;
        public Dictionary<string, LessonProgress> Lessons = new();
        public Dictionary<string, MinorUpgradeProgress> MinorUpgrades = new();
        public Dictionary<string, MajorUpgradeProgress> MajorUpgrades = new();
        
        /// <summary>
        /// Not saved, so it only holds lessons completed for the first time during this session.
        /// </summary>
        [JsonIgnore]
        public List<string> RecentlyCompletedLessonIds { get; set; } = new();

        /// <summary>
        /// Evaluated lazily on each access, so it always reflects the current Lessons contents.
        /// </summary>
        public IEnumerable<LessonProgress> Assessments => Lessons.Values.Where(lesson => lesson.IsAssessment);

        [JsonIgnore] public Building CurriculumBuilding { get; set; }
        
        [JsonIgnore] public GradeProgress GradeProgress { get; set; }

        [JsonIgnore] public string Id => CurriculumBuilding.BuildingId;

        /// <summary>
        /// Adds progress for a specific game
        /// </summary>
        /// <param name="id">Game Configuration ID</param>
        /// <param name="progress">The progress in question (stars)</param>
        /// <returns>The model of the minigame that progress was added to, for double-checking the progress got added</returns>
        public ExerciseProgress AddGameProgress(string id, int progress, int stars)
        {
            // Match the explicitly passed Configuration ID
            foreach (var (lessonId, lesson) in Lessons)
            {
                // Only the first lesson containing the game id is updated, so an id shared by two
                // lessons only ever counts toward one.
                var games = Lessons[lessonId].Games;
                if (!games.ContainsKey(id))
                    continue;
                
                var minigame = games[id];
                minigame.AddProgress(progress, stars);

                // Completion is rechecked after every update so first-time completion and the
                // grade flag are raised right away.
                CheckLessonCompleted(lesson);
                return Lessons[lessonId].Games[id];
            }

            // Null means no lesson in this building holds the id; callers have to check for it.
            return null;
        }
        
        public void SetAssessementFailed(string id, int mistakesmade)
        {
            // Both counters receive the same value and only the first matching lesson is touched;
            // completion is not rechecked.
            foreach (var lesson in Lessons.Values)
            {
                if (lesson.Games.ContainsKey(id))
                {
                    lesson.Games[id].mistakesMade = mistakesmade;
                    lesson.Games[id].incorrectIteractions = mistakesmade;
                    break;
                }    
            }
        }

        /// <summary>
        /// Same as <see cref="AddGameProgress"/>
        /// except instead overrides the previous progress,
        /// instead of incrementing
        /// </summary>
        /// <param name="id">Game Configuration ID</param>
        /// <param name="progress">The progress in question (stars)</param>
        public void SetGameProgress(string id, int progress, int stars)
        {
            // Match the explicitly passed Configuration ID
            foreach (var (lessonId, lesson) in Lessons)
            {
                var games = Lessons[lessonId].Games;
                if (!games.ContainsKey(id))
                    continue;
                
                var minigame = games[id];
                // For an assessment this replaces the stars even with a lower value, unlike
                // AddGameProgress.
                minigame.SetProgress(progress, stars);

                CheckLessonCompleted(lesson);
                break;
            }
        }

        /// <summary>
        /// Checks if lesson is completed, and if a lesson is the last lesson of the grade, set the GradeProgress.IsCompleted
        /// </summary>
        /// <param name="lesson"></param>
        void CheckLessonCompleted(LessonProgress lesson)
        {
            // A lesson with no games counts as completed, because the loop never clears the flag.
            var lessonIsCompleted = true;
            foreach (var key in lesson.Games.Keys)
            {
                if (!lesson.Games[key].IsCompleted)
                {
                    lessonIsCompleted = false;
                    break;
                }
            }
            
            // Read before overwriting so a lesson that was already complete is not counted again.
            var wasLessonCompleted = lesson.IsCompleted;
            
            // This can also reset a completed lesson to incomplete, for example after
            // SetGameProgress lowers progress.
            lesson.IsCompleted = lessonIsCompleted; // Keep the bool for easy access

            var isFirstLessonCompletion = !wasLessonCompleted && lessonIsCompleted;
            
            if (isFirstLessonCompletion)
            {
                RecentlyCompletedLessonIds.Add(lesson.Id);
            }
            
            // Requires lesson.BuildingProgress and its GradeProgress to be linked, or this throws.
            if (isFirstLessonCompletion && lesson.CurriculumLesson.IsLastLessonOfTheGrade)
            {
                lesson.BuildingProgress.GradeProgress.IsCompleted = true;
            }
            if (lessonIsCompleted)
            {
                // Uses lesson.Id as the key, so Lessons must be keyed by the curriculum lesson id.
                Lessons[lesson.Id].IsLocked = false;
            }
        }
        
        [CanBeNull]
        public ExerciseProgress GetMinigameProgress(string id)
        {
            foreach (var lessonId in Lessons.Keys)
            {
                var games = Lessons[lessonId].Games;
                if (!games.ContainsKey(id))
                    continue;

                return games[id];
            }
            
            return null;
        }

        /// <summary>
        /// Returns true when the building has no assessments.
        /// </summary>
        public bool AreAllAssessmentsCompleted() => Assessments.All(a => a.IsCompleted);
    }
    
    [Serializable]
    public class ExerciseProgress
    {
        [JsonIgnore] public LessonProgress LessonProgress { get; set; }
        
        /// <summary>
        /// Fixes the length of Rewards for every exercise, not only assessments.
        /// </summary>
        public const int NumberOfRewardsperAssessment = 3;
        public bool IsAssessment;
        public string Id;
        public bool IsCompleted;
        public string[] Rewards = new string[NumberOfRewardsperAssessment];
        public int CurrentProgress;
        /// <summary>
        /// Progress is clamped to this cap; with the default, adding 150 to 300 stores 400 and
        /// completes.
        /// </summary>
        public int MaxProgress = 400;
        public bool IsLocked;
        public string[] Competencies;
        public int currentInteraction;
        public int accumulatedTotalLives;
        public int mistakesMade;
        public int Stars;
        public int incorrectIteractions;

        public Dictionary<string,object> migrationData = new Dictionary<string, object>();

        /// <summary>
        /// Adds a point to current progress count
        /// </summary>
        public void AddProgress(int amount, int stars)
        {
            // Once a non-assessment is complete, later additions are ignored.
            if (!IsCompleted && !IsAssessment)
            {
                CurrentProgress += amount;
                if (CurrentProgress > MaxProgress)
                    CurrentProgress = MaxProgress;
                
                IsCompleted = CurrentProgress >= MaxProgress;
            }
            else
            {
                if (IsAssessment)
                {
                    // Keeps the best score: existing 2 stars with a new 1 stays 2, a new 3 becomes
                    // 3.
                    Stars = stars > Stars ? stars : Stars; // Make sure we don't overwrite our stars with a lower amount
                    // Any finished attempt completes an assessment, whatever its star count.
                    IsCompleted = true;
                }
            }
        }

        /// <summary>
        /// Sets current progression to equal given amount
        /// </summary>
        /// <param name="amount">How far along progress is.</param>
        public void SetProgress(int amount, int stars)
        {
            if (!IsAssessment)
            {
                // No clamping here, so values above MaxProgress or below zero are stored as given.
                CurrentProgress = amount;
                IsCompleted = CurrentProgress >= MaxProgress;
            }
            else
            {
                Stars = stars; // Always overwrite when specifically setting
                IsCompleted = true;
            }
        }
    }

    /// <summary>
    /// Only IsCompleted and Buildings are saved; the Id needs CurriculumGrade set after loading.
    /// </summary>
    [Serializable]
    public class GradeProgress
    {
        public bool IsCompleted { get; set; }
        public Dictionary<string, BuildingProgress> Buildings = new();

        [JsonIgnore] public UserProgressData UserProgressData { get; set; }

        [JsonIgnore] public Grade CurriculumGrade { get; set; }

        [JsonIgnore] public string Id => CurriculumGrade.GradeId;
    }

    [Serializable]
    public class LessonProgress
    {
        public bool IsAssessment;
        public bool RecentlyAdded;
        public bool IsCompleted;
        public bool IsLocked;


        public Dictionary<string, ExerciseProgress> Games = new ();
        
        [JsonIgnore] public BuildingProgress BuildingProgress { get; set; }

        [JsonIgnore] public Lesson CurriculumLesson { get; set; }

        /// <summary>
        /// Throws if CurriculumLesson has not been linked yet.
        /// </summary>
        [JsonIgnore] public string Id => CurriculumLesson.LessonId;
    }
    
    public class MajorUpgradeProgress
    {
        [JsonIgnore] public MajorUpgrade Config { get; set; }
        public string MajorUpgradeId;
        public bool IsLocked;
    }
    
    [Serializable]
    public class MinorUpgradeProgress
    {
        [JsonIgnore]
        public MinorUpgrade Config { get; set; }
        public string MinorUpgradeId;
        public bool IsLocked;
    }
}
