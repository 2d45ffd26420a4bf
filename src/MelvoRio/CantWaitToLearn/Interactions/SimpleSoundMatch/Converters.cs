/*
 * Turns phonics, words and letter names into MatchingAnswer options for sound-match games. Each
 * copies the id, the text and the audio, plus the illustration for words, along with the
 * correctness flag that the caller gives.
 */
using MelvoRio.CantWaitToLearn.Interactions.ReadingContent;

namespace MelvoRio.CantWaitToLearn.Interactions.SimpleSoundMatch
{
    public class PhonicToMatchingAnswerConverter : IMatchingAnswerConverter<PhonicData>
    {
        public MatchingAnswer Convert(PhonicData phonic, bool isCorrect) =>
            new MatchingAnswer { Id = phonic.Id, Text = phonic.Grapheme, Audio = phonic.Audio, IsCorrect = isCorrect };
    }

    public class WordToMatchingAnswerConverter : IMatchingAnswerConverter<WordData>
    {
        public MatchingAnswer Convert(WordData word, bool isCorrect) =>
            new MatchingAnswer { Id = word.Id, Text = word.Spelling, Image = word.Illustration, Audio = word.Audio, IsCorrect = isCorrect };
    }

    public class LetterNameToMatchingAnswerConverter : IMatchingAnswerConverter<LetterData>
    {
        /// <summary>
        /// The displayed text is the letter itself, and the audio is its spoken name.
        /// </summary>
        public MatchingAnswer Convert(LetterData letter, bool isCorrect) =>
            new MatchingAnswer { Id = letter.Id, Text = letter.Letter, Audio = letter.NameAudio, IsCorrect = isCorrect };
    }
}
