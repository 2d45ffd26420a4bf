/*
 * Typing answer types: Word, Words, Sentence and Sentences.
 */
namespace MelvoRio.CantWaitToLearn.Interactions.TypingInteraction
{
    public enum TypingInteractionAnswerType
    {
        Word,
        Words,
        Sentence,
        Sentences,
    }
}
