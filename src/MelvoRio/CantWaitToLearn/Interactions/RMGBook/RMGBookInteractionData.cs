/*
 * Config for a book interaction: which book to open and whether narration plays by itself. It
 * counts one correct answer and adds the book id to analytics data.
 */
using System.Collections.Generic;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;

namespace MelvoRio.CantWaitToLearn.Interactions.RMGBook
{
	[System.Serializable]
	public class RMGBookInteractionData : BaseInteractionData
	{
		public string BookId { get; set; }
		public bool AutoPlayAudio{ get; set; }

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
                { "BookId", BookId }
            };
        }
	}
}
