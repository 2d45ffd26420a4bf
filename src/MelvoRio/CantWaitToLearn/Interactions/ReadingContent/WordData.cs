/*
 * A word from the content library: its id, spelling, spoken audio and illustration.
 */
using System;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Interactions.ReadingContent
{
    [Serializable]
    public class WordData : IReadingContentData
    {
        public string Id { get; set; }
        public string Spelling { get; set; }
        public AudioReference Audio { get; set; }
        public ImageReference Illustration { get; set; }
    }
}
