/*
 * Star scoring and progression: stars per exercise and neighbourhood, unlock and completion
 * checks, queued minigame progression as ExerciseScoreData, and the lessons and points of the
 * current building stage. Score changes are exposed through a UniRx subject.
 */
using System.Collections.Generic;
using UniRx;
using MelvoRio.CantWaitToLearn.Grades;

namespace MelvoRio.CantWaitToLearn.Score
{
    public interface IScoreService
    {
        ISubject<ScoreUpdateResult> OnScoreUpdate { get; }
        List<ExerciseScoreData> QueuedMinigameProgression { get; }
        /// <summary>
        /// force defaults to false. The result type, ScoreUpdateResult, is the same type that
        /// OnScoreUpdate carries.
        /// </summary>
        ScoreUpdateResult UpdateStars(string exerciseId, int stars, bool force = false);
        int GetTotalStarsInNeighbourhood(string neighbourhoodId);
        int GetStarsWonInNeighbourhood(string neighbourhoodId);
        bool IsNewNeighborhood(string neighborhoodId);
        int GetStarsWonInExercise(string exerciseId);
        bool IsExerciseUnlocked(string exerciseId);
        bool IsExerciseCompleted(string exerciseId);
        bool IsNeighborhoodUnlocked(string neighborhoodId);
        bool IsNeighborhoodCompleted(string neighborhoodId);

        ExerciseScoreData UpdateMinigameProgression(string exerciseId, string buildingId, string[] rewardId, int finishedInteractions, int incorrectInteractions,
            bool isAssessment);
        string GetFirstLessonIdForCurrentBuildingStage(Building building);
        List<Lesson> GetCurrentStageLessons();
        int GetProgressPointsCurrentStage(List<Lesson> currentStageLessonsList);
        int GetTotalPointsCurrentStage(List<Lesson> currentStageLessonsList);
        int GetCurrentLessonIndex();
    }
}
