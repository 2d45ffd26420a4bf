/*
 * Launches the book interaction in the RMGBook scene, taking its data from the exercise config,
 * and gives the scene an RMGBookInstructionProvider.
 */
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.RMGBook
{
    public class RMGBookInteractionLauncher : MinigameInteractionLauncher
    {
        public override string InteractionType => "MGBookInteraction";
        public override string InteractionScene => "RMGBook";
        public virtual string InstructionId => "RMGBook_Introduction";

        public override BaseInteractionData GetData(string interactionId)
        {
            return configProvider.GetInteractionConfig<RMGBookInteractionData>(interactionId);
        }

        protected override void BindInstructionProvider(DiContainer container)
        {
            // The instruction id string is bound only for injection into
            // RMGBookInstructionProvider, so other string injections in the scene don't receive
            // it.
            container.BindInstance(InstructionId).WhenInjectedInto<RMGBookInstructionProvider>();
            container.Bind<BaseInstructionProvider>().To<RMGBookInstructionProvider>().AsSingle();
        }
    }
}
