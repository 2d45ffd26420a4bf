/*
 * Exercise results enter through UpdateMinigameProgression, which turns the mistake count into
 * stars, passes them to UpdateStars and queues the run's data. UpdateStars keeps the best count in
 * an in-memory map and publishes each result on OnScoreUpdate. Every read goes through the
 * injected user service at call time: buildings come from its current grade config, the current
 * building from its progress, and button and lesson flags supply completion and locks.
 * Neighbourhood ids are matched against building ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Score
{
    /// <summary>
    /// Scores exercises (stars from mistakes) and reads lesson and building progress from the
    /// current grade's buttons. A building stage is the lessons up to and including its next assessment.
    /// </summary>
    public class ScoreService : IScoreService
    {
        [Inject] private IUserService userService;

        /// <summary>
        /// Stars set in this session, by exercise id. Exercises missing here fall back to 1 if
        /// their button is completed and 0 if not.
        /// </summary>
        private readonly Dictionary<string, int> stars = new Dictionary<string, int>();

        public ISubject<ScoreUpdateResult> OnScoreUpdate { get; } = new Subject<ScoreUpdateResult>();
        /// <summary>
        /// This class only adds to it, and each entry holds one run's stars, not the best.
        /// </summary>
        public List<ExerciseScoreData> QueuedMinigameProgression { get; } = new List<ExerciseScoreData>();

        /// <summary>
        /// A missing grade config gives an empty list, so lookups yield null, zero or false instead
        /// of failing.
        /// </summary>
        private IEnumerable<Building> Buildings => userService.CurrentGradeConfig?.Buildings ?? new List<Building>();
        private Building CurrentBuilding => Buildings.FirstOrDefault(b => b.BuildingId == userService.Progress.PlayerCurrentBuilding.Value);
        private IEnumerable<ButtonConfig> Buttons(Building building) => building == null ? Enumerable.Empty<ButtonConfig>() : building.Lessons.SelectMany(l => l.Configuration);
        private ButtonConfig Button(string exerciseId) => Buildings.SelectMany(Buttons).FirstOrDefault(b => b.ExerciseId == exerciseId);

        public ScoreUpdateResult UpdateStars(string exerciseId, int newStars, bool force = false)
        {
            var result = new ScoreUpdateResult { ExerciseId = exerciseId, PreviousStars = GetStarsWonInExercise(exerciseId) };
            // Without force the best count stays: previous 2 and new 1 give 2, while with force
            // they give 1. PreviousStars of a completed exercise with no stored stars is 1.
            result.Stars = force ? newStars : Math.Max(newStars, result.PreviousStars);
            stars[exerciseId] = result.Stars;
            OnScoreUpdate.OnNext(result);
            return result;
        }

        /// <summary>
        /// Each button is worth three stars, so a building with 4 buttons gives 12 and an unknown
        /// id gives 0.
        /// </summary>
        public int GetTotalStarsInNeighbourhood(string neighbourhoodId) => Buttons(Buildings.FirstOrDefault(b => b.BuildingId == neighbourhoodId)).Count() * 3;
        public int GetStarsWonInNeighbourhood(string neighbourhoodId) => Buttons(Buildings.FirstOrDefault(b => b.BuildingId == neighbourhoodId)).Sum(b => GetStarsWonInExercise(b.ExerciseId));
        public bool IsNewNeighborhood(string neighborhoodId) => GetStarsWonInNeighbourhood(neighborhoodId) == 0 && !IsNeighborhoodCompleted(neighborhoodId);
        public int GetStarsWonInExercise(string exerciseId) => stars.TryGetValue(exerciseId, out var s) ? s : (IsExerciseCompleted(exerciseId) ? 1 : 0);
        public bool IsExerciseUnlocked(string exerciseId) => Button(exerciseId) is ButtonConfig b && !b.IsLocked;
        public bool IsExerciseCompleted(string exerciseId) => Button(exerciseId)?.IsCompleted ?? false;
        public bool IsNeighborhoodUnlocked(string neighborhoodId) => Buttons(Buildings.FirstOrDefault(b => b.BuildingId == neighborhoodId)).Any(b => !b.IsLocked);
        public bool IsNeighborhoodCompleted(string neighborhoodId)
        {
            var buttons = Buttons(Buildings.FirstOrDefault(b => b.BuildingId == neighborhoodId)).ToList();
            // A building with no buttons never counts as complete, and optional buttons need not
            // be completed.
            return buttons.Count > 0 && buttons.All(b => b.IsCompleted || b.IsOptional);
        }

        public ExerciseScoreData UpdateMinigameProgression(string exerciseId, string buildingId, string[] rewardId, int finishedInteractions, int incorrectInteractions, bool isAssessment)
        {
            // Stars: 0 mistakes give 3, 1 gives 2, and any other count, negatives included, gives
            // 1.
            var data = new ExerciseScoreData
            {
                ExerciseId = exerciseId,
                BuildingId = buildingId,
                RewardId = rewardId ?? new string[0],
                Score = finishedInteractions,
                Stars = incorrectInteractions == 0 ? 3 : incorrectInteractions == 1 ? 2 : 1,
                IsAssessment = isAssessment,
            };
            // Not forced, so a worse replay keeps the stored best while the queued data still
            // carries this run's stars.
            UpdateStars(exerciseId, data.Stars);
            QueuedMinigameProgression.Add(data);
            return data;
        }

        public string GetFirstLessonIdForCurrentBuildingStage(Building building)
        {
            var lastAssessment = building.Lessons.FindLastIndex(l => l.IsAssessment && l.IsCompleted);
            // The stage starts after the last completed assessment. For [A, Q1 done, B, Q2] it is
            // B, and with no assessment done it is A. If the last lesson is a completed assessment
            // nothing follows it, so that lesson's id is returned.
            return building.Lessons.Skip(lastAssessment + 1).FirstOrDefault()?.LessonId ?? building.Lessons.LastOrDefault()?.LessonId;
        }

        public List<Lesson> GetCurrentStageLessons()
        {
            var building = CurrentBuilding;
            if (building == null) return new List<Lesson>();
            var first = building.Lessons.FindIndex(l => l.LessonId == GetFirstLessonIdForCurrentBuildingStage(building));
            var stage = new List<Lesson>();
            // An id that is not found gives -1, which is clamped to 0. Lessons are taken up to and
            // including the first assessment, or to the end if none follows.
            foreach (var lesson in building.Lessons.Skip(Math.Max(0, first)))
            {
                stage.Add(lesson);
                if (lesson.IsAssessment) break;
            }
            return stage;
        }

        public int GetProgressPointsCurrentStage(List<Lesson> currentStageLessonsList) => currentStageLessonsList.SelectMany(l => l.Configuration).Count(b => b.IsCompleted);
        public int GetTotalPointsCurrentStage(List<Lesson> currentStageLessonsList) => currentStageLessonsList.SelectMany(l => l.Configuration).Count();

        public int GetCurrentLessonIndex()
        {
            var building = CurrentBuilding;
            if (building == null) return 0;
            // The lesson holding the last played exercise comes first, then the first lesson that
            // is neither completed nor locked, then index 0.
            var index = building.Lessons.FindIndex(l => l.Configuration.Any(b => b.ExerciseId == userService.LastExerciseId));
            if (index < 0) index = building.Lessons.FindIndex(l => !l.IsCompleted && !l.IsLocked);
            return Math.Max(0, index);
        }
    }
}
