/*
 * Holds a sound-match round built by the launcher: the target, the shuffled answers, and the
 * content types for the target, the answer display and the answer audio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;

namespace MelvoRio.CantWaitToLearn.Interactions.SimpleSoundMatch
{
    /// <summary>
    /// A sound-match round: a target, and answers of which the correct ones match it.
    /// </summary>
    [Serializable]
    public class SimpleSoundMatchInteractionData : BaseInteractionData
    {
        public MatchingAnswer Target;
        public List<MatchingAnswer> Answers = new List<MatchingAnswer>();
        public SimpleSoundMatchContentType TargetContentType;
        public SimpleSoundMatchContentType AnswersContentType;
        public SimpleSoundMatchContentType AnswersAudioType;

        /// <summary>
        /// The progression controller uses this count as the number of correct answers to reach.
        /// </summary>
        public override int CountCorrectAnswers() => Answers.Count(a => a.IsCorrect);

        /// <summary>
        /// Answer ids are joined with commas, and a null target gives a null Target value.
        /// </summary>
        public override Dictionary<string, object> GetAdditionalAnalyticsData() => new Dictionary<string, object>
        {
            { "Target", Target?.Id },
            { "Answers", string.Join(",", Answers.Select(a => a.Id)) },
        };
    }
}
