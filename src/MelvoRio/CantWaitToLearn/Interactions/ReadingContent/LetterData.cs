using System;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Interactions.ReadingContent
{
    /// <summary>
    /// A letter of the alphabet with its spoken name.
    /// </summary>
    [Serializable]
    public class LetterData : IReadingContentData
    {
        public string Id { get; set; }
        public string Letter { get; set; }
        public AudioReference NameAudio { get; set; }
    }
}
