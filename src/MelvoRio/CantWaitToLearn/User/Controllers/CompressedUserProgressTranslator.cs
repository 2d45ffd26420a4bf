/*
 * Converts a programme's user progress between the full in-memory tree of grades, buildings,
 * lessons, exercises and upgrades and a flat compressed record of ids and counters.
 * PopulateUserProgressData first has PopulateProgressDataCommand build the tree from the
 * curriculum. It then overlays the compressed values: playtime, grade, diplomas, cutscenes,
 * completed grades and exercises, assessment results, and unlocked upgrades and buildings.
 * GetCompressedUserProgress walks the tree the other way and keeps only what is completed,
 * unlocked or failed. Both directions use the same three-mistake threshold to decide which
 * assessments count as failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.User.Models;
using UniRx;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Controllers
{
    public class CompressedUserProgressTranslator
    {
        /// <summary>
        /// The number of mistakes at which an assessment counts as failed. When unpacking, the
        /// mistake counters are rebuilt as this value minus the remaining attempts.
        /// </summary>
        const int NumberOfMistakesToFailAssessments = 3;
        
        [Inject]
        readonly PopulateProgressDataCommand.Factory populateProgressDataCommandFactory;

        public void PopulateUserProgressData(UserProgressData progressData, CompressedUserProgress compressedProgrammeProgress, Programme.Model.Programme programme)
        {
            // Execute does all its work synchronously and returns an already completed task. The
            // tree therefore exists before the overlay below, even though the call is not awaited.
            var populateCommand = populateProgressDataCommandFactory.Create();
            populateCommand.Execute(progressData, programme);
            
            progressData.TotalPlaytime.Value = compressedProgrammeProgress.TotalPlaytime;
            progressData.PlayerGrade.Value = compressedProgrammeProgress.PlayerGrade;
            // A null diploma list becomes an empty collection. Either way, a new collection object
            // replaces the existing one.
            progressData.GradeIdsWithAwardedDiploma = new ReactiveCollection<string>(compressedProgrammeProgress.GradeIdsWithAwardedDiploma ?? new List<string>());

            // When the compressed cutscene list is null, the existing OnboardedCutscenes are left
            // as they are. ToDictionary throws if two entries name the same cutscene.
            if (compressedProgrammeProgress.OnboardedCutscenes != null)
            {
                progressData.OnboardedCutscenes = new ReactiveDictionary<string, bool>(
                    compressedProgrammeProgress.OnboardedCutscenes.ToDictionary(
                        x => x.Cutscene, 
                        x => x.Status
                    )
                );
            }
            
            foreach (string gradeId in compressedProgrammeProgress.CompletedGradeIds)
                progressData.GetGradeProgress(gradeId).IsCompleted = true;

            foreach (string exerciseId in compressedProgrammeProgress.CompletedExerciseIds)
            {
                var exerciseProgress = progressData.GetExerciseProgress(exerciseId);
                // An id that GetExerciseProgress does not resolve is skipped, so it is neither
                // marked completed nor added below.
                if (exerciseProgress == null)
                {
                    continue;
                }
                exerciseProgress.IsCompleted = true;
                exerciseProgress.IsLocked = false;
                // Find returns the first assessment entry with this exercise id, or null when
                // there is none.
                var assessmentExerciseProgress = compressedProgrammeProgress.AssessmentProgress.Find(ap => ap.ExerciseId == exerciseId);
                if (assessmentExerciseProgress != null)
                {
                    exerciseProgress.IsAssessment = true;
                    // For assessments, Stars carries the remaining attempt count.
                    // GetCompressedUserProgress writes Stars back out as RemainingAttempts, so the
                    // value survives a round trip.
                    exerciseProgress.Stars = assessmentExerciseProgress.RemainingAttempts;

                    // Zero or fewer remaining attempts means the assessment failed. With 0
                    // remaining, the mistake count becomes 3 - 0 = 3; with -1 it becomes 4. Both
                    // meet the packer's threshold.
                    if (assessmentExerciseProgress.RemainingAttempts <= 0)
                    {
                        // Both counters are set, as SetAssessementFailed does, since the packer
                        // reads mistakesMade.
                        exerciseProgress.mistakesMade = exerciseProgress.incorrectIteractions = NumberOfMistakesToFailAssessments - assessmentExerciseProgress.RemainingAttempts;
                        // Clearing IsCompleted makes the packer take its failed-assessment branch
                        // instead of the completed one.
                        exerciseProgress.IsCompleted = false;
                    }
                }

                progressData.ExerciseProgresses.Add(exerciseProgress);
            }

            if (compressedProgrammeProgress.UnlockedUpgrades != null)
            {
                foreach (UpgradeProgress unlockedUpgrade in compressedProgrammeProgress.UnlockedUpgrades)
                {
                    try
                    {
                        // Upgrades are applied only to the grade matching the player's current
                        // grade. If that grade id is missing, the indexer throws, the catch logs a
                        // warning, and the loop moves on to the next upgrade.
                        GradeProgress gradeProgress = progressData.Grades[Grade.IdFromNumber(progressData.PlayerGrade.Value)];
                        // Upgrade entries whose building or upgrade id is not in the tree are
                        // ignored without a warning.
                        if (gradeProgress.Buildings.ContainsKey(unlockedUpgrade.BuildingId))
                        {
                            BuildingProgress buildingProgress = gradeProgress.Buildings[unlockedUpgrade.BuildingId];
                            if (unlockedUpgrade.IsMajor)
                            {
                                if (buildingProgress.MajorUpgrades.ContainsKey(unlockedUpgrade.UpgradeId))
                                {
                                    buildingProgress.MajorUpgrades[unlockedUpgrade.UpgradeId].IsLocked = false;
                                }
                            }
                            else
                            {
                                if (buildingProgress.MinorUpgrades.ContainsKey(unlockedUpgrade.UpgradeId))
                                {
                                    buildingProgress.MinorUpgrades[unlockedUpgrade.UpgradeId].IsLocked = false;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning($"Failed to apply upgrade {unlockedUpgrade.UpgradeId}: {e.Message}");
                    }
                }
            }
            
            // Restore unlocked building states
            if (compressedProgrammeProgress.UnlockedBuildingIds != null && compressedProgrammeProgress.UnlockedBuildingIds.Count > 0)
            {
                // Only the current grade's buildings are restored. Unlike the upgrade loop, a
                // missing grade is skipped silently through TryGetValue.
                string currentGradeId = Grade.IdFromNumber(progressData.PlayerGrade.Value);
                if (progressData.Grades.TryGetValue(currentGradeId, out GradeProgress gradeProgress))
                {
                    foreach (string buildingId in compressedProgrammeProgress.UnlockedBuildingIds)
                    {
                        if (gradeProgress.Buildings.ContainsKey(buildingId))
                        {
                            BuildingProgress buildingProgress = gradeProgress.Buildings[buildingId];
                            buildingProgress.IsLocked = false;
                            // A building restored as unlocked is no longer marked as unlockable.
                            buildingProgress.IsUnlockable = false;
                        }
                    }
                }
            }
        }

        public CompressedUserProgress GetCompressedUserProgress(UserProfileData profileData, UserProgressData progressData, string programmeId)
        {
            // Reads the GUID from the profile and delegates to the overload below.
            return GetCompressedUserProgress(profileData.PlayerGuid.Value, progressData, programmeId);
        }

        public CompressedUserProgress GetCompressedUserProgress(Guid playerGuid, UserProgressData progressData, string programmeId)
        {
            // Collects the ids of every grade whose IsCompleted is set, taken from all grades and
            // not just the current one.
            var completedGradesIds = progressData.Grades.Where(gradeById => gradeById.Value.IsCompleted).Select(gradeById => gradeById.Key).ToList();
            // Every list starts non-null and empty. The walk below fills them, so the unpacker's
            // null checks are never hit for data produced here.
            var compressedUserProgress = new CompressedUserProgress
            {
                PlayerGuid = playerGuid, 
                PlayerGrade = progressData.PlayerGrade.Value, 
                ProgrammeId = programmeId,
                TotalPlaytime = progressData.TotalPlaytime.Value,
                OnboardedCutscenes = progressData.OnboardedCutscenes.Select(entry => new OnBoardedCutsceneProgress 
                    {
                        Cutscene = entry.Key,
                        Status = entry.Value
                    }
                ).ToList(),
                CompletedExerciseIds = new List<string>(),
                AssessmentProgress = new List<AssessmentProgress>(),
                CompletedGradeIds = completedGradesIds,
                GradeIdsWithAwardedDiploma = progressData.GradeIdsWithAwardedDiploma.ToList(),
                UnlockedUpgrades = new List<UpgradeProgress>(),
                UnlockedBuildingIds = new List<string>()
            };

            foreach (GradeProgress gp in progressData.Grades.Values)
            {
                foreach (BuildingProgress bp in gp.Buildings.Values)
                {
                    // Buildings with no curriculum building are skipped entirely, together with
                    // their upgrades, lessons and exercises.
                    if (bp.CurriculumBuilding is null)
                        continue;
                    
                    // Unlocked buildings are gathered from every grade, but the unpacker restores
                    // them only into the player's current grade.
                    if (!bp.IsLocked)
                        compressedUserProgress.UnlockedBuildingIds.Add(bp.Id);
                        
                    foreach (KeyValuePair<string, MajorUpgradeProgress> pair in bp.MajorUpgrades)
                    {
                        if (!pair.Value.IsLocked)
                        {
                            compressedUserProgress.UnlockedUpgrades.Add(new UpgradeProgress
                            {
                                BuildingId = bp.Id,
                                UpgradeId = pair.Key,
                                IsMajor = true
                            });
                        }
                    }
                            
                    foreach (KeyValuePair<string, MinorUpgradeProgress> pair in bp.MinorUpgrades)
                    {
                        if (!pair.Value.IsLocked)
                        {
                            compressedUserProgress.UnlockedUpgrades.Add(new UpgradeProgress
                            {
                                BuildingId = bp.Id,
                                UpgradeId = pair.Key,
                                IsMajor = false
                            });
                        }
                    }

                    foreach (KeyValuePair<string,LessonProgress> lp in bp.Lessons)
                    {
                        foreach (ExerciseProgress exerciseProgress in lp.Value.Games.Values)
                        {
                            // A fresh entry is made for each exercise. It is kept only when the
                            // condition after the branches holds.
                            AssessmentProgress ap = new AssessmentProgress();
                            if (exerciseProgress.IsCompleted)
                            {
                                compressedUserProgress.CompletedExerciseIds.Add(exerciseProgress.Id);
                                if (exerciseProgress.IsAssessment)
                                {   
                                    ap.ExerciseId = exerciseProgress.Id;
                                    ap.RemainingAttempts = exerciseProgress.Stars;
                                }                                
                            }
                            else if (exerciseProgress.IsAssessment && exerciseProgress.mistakesMade >= NumberOfMistakesToFailAssessments)
                            {
                                // A failed assessment is also listed as completed. This way the
                                // unpacker finds it among the completed ids and then looks up its
                                // assessment entry.
                                compressedUserProgress.CompletedExerciseIds.Add(exerciseProgress.Id);
                                ap.ExerciseId = exerciseProgress.Id;
                                ap.RemainingAttempts = exerciseProgress.Stars;
                                // We are only interested in saving the elements we got wrong.
                                foreach (var interactionMistakes in progressData.AssessmentInteractionMistakes)
                                {
                                    // Each pass adds its entry's mistakes to those before, so every
                                    // dictionary entry's mistakes are kept.
                                    ap.FailedCompetencies ??= new List<string>();
                                    // The mistakes dictionary covers the whole progress, not this
                                    // exercise alone. Each failed assessment found in this walk
                                    // therefore receives the same combined list.
                                    ap.FailedCompetencies.AddRange(interactionMistakes.Value);
                                }                                
                            }
                            // Only completed assessments and exercises with three or more mistakes
                            // get an assessment entry. The entry for every other exercise is
                            // discarded.
                            if (exerciseProgress.mistakesMade >= NumberOfMistakesToFailAssessments ||
                                exerciseProgress.IsCompleted && exerciseProgress.IsAssessment)
                            {
                                compressedUserProgress.AssessmentProgress.Add(ap);   
                            }
                        }
                    }
                }
            }
            return compressedUserProgress;
        }
    }
}
