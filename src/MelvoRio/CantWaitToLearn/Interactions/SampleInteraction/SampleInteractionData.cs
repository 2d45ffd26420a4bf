/*
 * Config for the sample interaction: one question text, counted as one correct answer. It is
 * reported to analytics under the interaction type, with the question attached.
 */
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;

namespace MelvoRio.CantWaitToLearn.Interactions.SampleInteraction
{
	[System.Serializable]
	public class SampleInteractionData : BaseInteractionData
	{
		public string Question;

		public override int CountCorrectAnswers()
		{
			return 1;
		}

		public override string GetAnalyticsId()
		{
			return InteractionType;
		}
		
		public override Dictionary<string, object> GetAdditionalAnalyticsData()
        {
            return new Dictionary<string, object>
            {
                { "Question", Question }
            };
        }
	}
}
