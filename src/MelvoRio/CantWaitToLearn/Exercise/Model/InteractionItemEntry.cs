/*
 * Serializable pairing of an interaction item id with its image reference.
 */
using System;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Exercise.Model
{
    [Serializable]
    public class InteractionItemEntry
    {
        public string InteractionItemId { get; set; } 
        public ImageReference ImageReference { get; set; }
    }   
}
