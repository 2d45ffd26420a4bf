using System;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Interactions.ReadingContent
{
    /// <summary>
    /// A sound of the language with the letters that write it.
    /// </summary>
    [Serializable]
    public class PhonicData : IReadingContentData
    {
        public string Id { get; set; }
        public string Grapheme { get; set; }
        public AudioReference Audio { get; set; }
    }
}
