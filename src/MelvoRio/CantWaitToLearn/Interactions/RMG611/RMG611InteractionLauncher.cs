/*
 * Sets up a sound-match interaction where the target is a phonic given as audio and the answers
 * are word images that also play audio. It loads the config for the interaction id, picks one
 * target phonic at random, and passes the correct and incorrect word lists to the shared base
 * builder.
 */
using IEnumerableExtensions;
using MelvoRio.CantWaitToLearn.Interactions.ReadingContent;
using MelvoRio.CantWaitToLearn.Interactions.Shared.ReadingMiniGames;
using MelvoRio.CantWaitToLearn.Interactions.SimpleSoundMatch;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG611
{
    public class RMG611InteractionLauncher : SimpleSoundMatchInteractionLauncher<PhonicData, WordData, PhonicToMatchingAnswerConverter, WordToMatchingAnswerConverter>
    {
        public override string InteractionType => "MG611Interaction";
        public override string InstructionId => MinigameInstructionHelper.RMG611_Introduction;

        protected override SimpleSoundMatchContentType TargetContentType => SimpleSoundMatchContentType.Audio;
        protected override SimpleSoundMatchContentType AnswersContentType => SimpleSoundMatchContentType.Image;
        protected override SimpleSoundMatchContentType AnswersAudioType => SimpleSoundMatchContentType.Audio;
        
        protected override SimpleSoundMatchInteractionData CreateSoundMatchInteractionData(string interactionId)
        {
            var data = configProvider.GetInteractionConfig<PhonicToWordsMatchingInteractionData>(interactionId);
            var targetPhonic = data.TargetPhonicOptions.RandomOrDefault();
            var correctWords = data.CorrectWordOptions;

            var incorrectOptionCount = data.IncorrectOptionsCount;
            var incorrectWords = data.IncorrectWordOptions;
            // The predicate keeps only words that have an Illustration, which matches the Image
            // answer content type above.
            return CreateSoundMatchInteractionData(data, incorrectOptionCount, targetPhonic, correctWords, incorrectWords, word => word.Illustration != null);
        }
    }
}
