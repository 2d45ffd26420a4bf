/*
 * Builds a sound-match round in code. Subclasses pick the target and the candidate answers, and
 * CreateSoundMatchInteractionData converts them into MatchingAnswer objects with the two converter
 * types. The round uses the SimpleSoundMatch scene and the RMGBook instruction provider with this
 * launcher's InstructionId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Interactions.RMGBook;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.SimpleSoundMatch
{
    /// <summary>
    /// Launches a sound-match game: a target and its answers (the correct ones and a number of
    /// wrong ones, shuffled) made from the interaction's reading content by the two converters.
    /// </summary>
    public abstract class SimpleSoundMatchInteractionLauncher<TTarget, TAnswer, TConvT, TConvA> : MinigameInteractionLauncher
        where TConvT : IMatchingAnswerConverter<TTarget>, new()
        where TConvA : IMatchingAnswerConverter<TAnswer>, new()
    {
        public override string InteractionScene => "SimpleSoundMatch";
        public abstract string InstructionId { get; }
        protected abstract SimpleSoundMatchContentType TargetContentType { get; }
        protected abstract SimpleSoundMatchContentType AnswersContentType { get; }
        protected abstract SimpleSoundMatchContentType AnswersAudioType { get; }

        public override BaseInteractionData GetData(string interactionId) => CreateSoundMatchInteractionData(interactionId);

        protected abstract SimpleSoundMatchInteractionData CreateSoundMatchInteractionData(string interactionId);

        protected SimpleSoundMatchInteractionData CreateSoundMatchInteractionData(BaseInteractionData config, int incorrectOptionCount, TTarget target,
            IEnumerable<TAnswer> correctOptions, IEnumerable<TAnswer> incorrectOptions, Func<TAnswer, bool> filter = null)
        {
            var random = new Random();
            // With no filter, every option is kept.
            filter ??= _ => true;
            var answerConverter = new TConvA();
            // Every correct option that passes the filter is kept. Only incorrectOptionCount
            // randomly chosen incorrect options that pass the filter are added, and the combined
            // list is shuffled. Example: 2 correct options, 5 incorrect and a count of 3 give 5
            // answers in random order; if only 2 incorrect options pass the filter, there are 4
            // answers.
            var answers = correctOptions.Where(filter).Select(a => answerConverter.Convert(a, true))
                .Concat(incorrectOptions.Where(filter).OrderBy(_ => random.Next()).Take(incorrectOptionCount).Select(a => answerConverter.Convert(a, false)))
                .OrderBy(_ => random.Next()).ToList();
            return new SimpleSoundMatchInteractionData
            {
                InteractionId = config.InteractionId,
                InteractionType = config.InteractionType,
                TotalLives = config.TotalLives,
                Target = new TConvT().Convert(target, true),
                Answers = answers,
                TargetContentType = TargetContentType,
                AnswersContentType = AnswersContentType,
                AnswersAudioType = AnswersAudioType,
            };
        }

        protected override void BindInstructionProvider(DiContainer container)
        {
            // Scopes the instruction id string to RMGBookInstructionProvider, as the book launcher
            // does.
            container.BindInstance(InstructionId).WhenInjectedInto<RMGBookInstructionProvider>();
            container.Bind<BaseInstructionProvider>().To<RMGBookInstructionProvider>().AsSingle();
        }
    }
}
