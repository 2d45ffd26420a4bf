/*
 * Plain serializable records that make up a user's saved progress. Exercises and grades are kept
 * as id lists, assessments as remaining attempts with failed competencies, and upgrades as
 * building and upgrade id pairs.
 */
using System;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.User.Models
{
    /// <summary>
    /// The compact saved form of one user's progress in one programme, as the server keeps it;
    /// CompressedUserProgressTranslator packs and unpacks it.
    /// </summary>
    [Serializable]
    public class CompressedUserProgress
    {
        public Guid PlayerGuid;
        public string ProgrammeId;
        public int PlayerGrade;
        /// <summary>
        /// The total play time as a TimeSpan.
        /// </summary>
        public TimeSpan TotalPlaytime;
        public List<OnBoardedCutsceneProgress> OnboardedCutscenes;
        public List<string> CompletedExerciseIds;
        public List<AssessmentProgress> AssessmentProgress;
        public List<string> CompletedGradeIds;
        public List<string> GradeIdsWithAwardedDiploma;
        public List<UpgradeProgress> UnlockedUpgrades;
        public List<string> UnlockedBuildingIds;
    }

    [Serializable]
    public class OnBoardedCutsceneProgress
    {
        public string Cutscene;
        public bool Status;
    }

    [Serializable]
    public class AssessmentProgress
    {
        public string ExerciseId;
        /// <summary>
        /// The attempts still left for this assessment exercise.
        /// </summary>
        public int RemainingAttempts;
        public List<string> FailedCompetencies;
    }

    [Serializable]
    public class UpgradeProgress
    {
        public string BuildingId;
        public string UpgradeId;
        /// <summary>
        /// Tells whether UpgradeId names a major or a minor upgrade of BuildingId.
        /// </summary>
        public bool IsMajor;
    }
}
