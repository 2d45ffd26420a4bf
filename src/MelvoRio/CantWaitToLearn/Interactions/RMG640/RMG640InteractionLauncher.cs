/*
 * Sets up a sound-match interaction where both the target and the answers are phonics played as
 * audio. It loads the phonic config, picks one target phonic at random, and passes it to the base
 * builder together with the configured count and pool of incorrect phonics.
 */
using IEnumerableExtensions;
using MelvoRio.CantWaitToLearn.Interactions.ReadingContent;
using MelvoRio.CantWaitToLearn.Interactions.SimpleSoundMatch;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG640
{
    public class RMG640InteractionLauncher : SimpleSoundMatchInteractionLauncher<PhonicData, PhonicData, PhonicToMatchingAnswerConverter, PhonicToMatchingAnswerConverter>
    {
        public override string InteractionType => "MG640Interaction";
        public override string InstructionId => MinigameInstructionHelper.RMG640_Introduction;
        
        protected override SimpleSoundMatchContentType TargetContentType => SimpleSoundMatchContentType.Audio;
        protected override SimpleSoundMatchContentType AnswersContentType => SimpleSoundMatchContentType.Audio;
        protected override SimpleSoundMatchContentType AnswersAudioType => SimpleSoundMatchContentType.Audio;
        
        protected override SimpleSoundMatchInteractionData CreateSoundMatchInteractionData(string interactionId)
        {
            var data = configProvider.GetInteractionConfig<PhonicMatchingInteractionData>(interactionId);
            var targetPhonic = data.TargetPhonicOptions.RandomOrDefault();
            // The only correct answer is the randomly chosen target phonic itself.
            var correctPhonics = new[] { targetPhonic };

            var incorrectOptionCount = data.IncorrectOptionsCount;
            var incorrectOptions = data.IncorrectPhonicOptions;
            
            // No answer filter is passed here, unlike the word-based launchers.
            return CreateSoundMatchInteractionData(data, incorrectOptionCount, targetPhonic, correctPhonics, incorrectOptions);
        }
    }
}
