/*
 * Serializable reward record: an id, a default image, and separate images for the reward's
 * uncollected and collected states.
 */
using System;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    [Serializable]
    public class RewardEntry
    {
        public string RewardId { get; set; } 
        public ImageReference ImageReference { get; set; }
        public ImageReference ImageReferenceUncollected { get; set; }
        public ImageReference ImageReferenceCollected { get; set; }
    }
    
}
