/*
 * Sets up a sound-match interaction where the target is a letter shown as text and the answers are
 * word images that also play audio. It loads the letter-to-words config for the interaction id,
 * picks one target letter at random, and hands the correct and incorrect word lists to the base
 * builder.
 */
using IEnumerableExtensions;
using MelvoRio.CantWaitToLearn.Interactions.ReadingContent;
using MelvoRio.CantWaitToLearn.Interactions.Shared.ReadingMiniGames;
using MelvoRio.CantWaitToLearn.Interactions.SimpleSoundMatch;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG615
{
    public class RMG615InteractionLauncher : SimpleSoundMatchInteractionLauncher<LetterData, WordData, LetterNameToMatchingAnswerConverter, WordToMatchingAnswerConverter>
    {
        public override string InteractionType => "MG615Interaction";
        public override string InstructionId => MinigameInstructionHelper.RMG615_Introduction;

        protected override SimpleSoundMatchContentType TargetContentType => SimpleSoundMatchContentType.Text;
        protected override SimpleSoundMatchContentType AnswersContentType => SimpleSoundMatchContentType.Image;
        protected override SimpleSoundMatchContentType AnswersAudioType => SimpleSoundMatchContentType.Audio;

        protected override SimpleSoundMatchInteractionData CreateSoundMatchInteractionData(string interactionId)
        {
            var data = configProvider.GetInteractionConfig<LetterToWordsMatchingInteractionData>(interactionId);
            var targetLetter = data.TargetLetterOptions.RandomOrDefault();
            var correctWords = data.CorrectWordOptions;

            var incorrectOptionCount = data.IncorrectOptionsCount;
            var incorrectWords = data.IncorrectWordOptions;
            
            // Only words whose Illustration is set are passed on as answer candidates, so every
            // image answer has a picture to show.
            return CreateSoundMatchInteractionData(data, incorrectOptionCount, targetLetter, correctWords, incorrectWords, word => word.Illustration != null);
        }
    }
}
