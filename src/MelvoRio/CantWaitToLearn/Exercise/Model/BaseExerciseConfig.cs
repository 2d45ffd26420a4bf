/*
 * Shared base for exercise configs, holding an id, a character, a description key, flags and
 * competencies. Each subclass supplies its own ExerciseType.
 */
using System;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    [Serializable]
    public abstract class BaseExerciseConfig
    {
        public string Name;
        public string ExerciseId;
        public CharacterProfile Character;

        public abstract ExerciseType ExerciseType { get; }

        /// <summary>
        /// Alias of ExerciseId, so both always read the same value.
        /// </summary>
        public string Id => ExerciseId;

        /// <summary>
        /// Yields null when no character is assigned, instead of throwing.
        /// </summary>
        public string CharacterId => Character != null ? Character.CharacterId : null;

        public string StudentFacingDescriptionLocalizationKey { get; set; }

        public bool SingleRound { get; set; }

        public bool IsOptional { get; set; }
        public bool IsStreamingContent { get; set; }

        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public string[] Competencies { get; set; } = Array.Empty<string>();
    }
}
