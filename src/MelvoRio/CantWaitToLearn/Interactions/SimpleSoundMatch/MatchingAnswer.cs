using System;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.Interactions.SimpleSoundMatch
{
    /// <summary>
    /// One option of a sound-match game (or its target), as text, picture and sound.
    /// </summary>
    [Serializable]
    public class MatchingAnswer
    {
        public string Id;
        public string Text;
        public ImageReference Image;
        public AudioReference Audio;
        public bool IsCorrect;
    }

    public interface IMatchingAnswerConverter<in T>
    {
        MatchingAnswer Convert(T content, bool isCorrect);
    }
}
