/*
 * Configuration for one letter-tracing interaction: the target letter and its case, with a fixed
 * count of one correct answer and no extra analytics fields.
 */
using System;
using System.Collections.Generic;
using AssetHelpers;
using Sirenix.OdinInspector;
using MelvoRio.CantWaitToLearn.Helper;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    [Serializable]
    public class RMG460InteractionData : BaseInteractionData
    {
        public char TargetLetter { get; set; }

        public bool TargetLetterIsUpperCase
        {
            // Parses TargetLetterCase ignoring case and treats null as Upper. For example, "lower"
            // gives false, and a string that matches no member makes Enum.Parse throw.
            get => (LetterCaseVariant)Enum.Parse(typeof(LetterCaseVariant), TargetLetterCase ?? "Upper", true) == LetterCaseVariant.Upper;
        }

        public string TargetLetterCase { get; set; }

        public override int CountCorrectAnswers()
        {
            return 1;
        }

        public enum LetterCaseVariant
        {
            Upper = 0,
            Lower = 1,
        }

        public override string GetAnalyticsId()
        {
            return InteractionType;
        }

        public override Dictionary<string, object> GetAdditionalAnalyticsData()
        {
            var dataDict = new Dictionary<string, object>
            {
            };
            return dataDict;
        }
    }
}
