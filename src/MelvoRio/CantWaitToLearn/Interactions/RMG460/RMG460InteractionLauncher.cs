/*
 * Registers the interaction under type "MG460Interaction" and scene "RMG460", loads its config as
 * RMG460InteractionData, and sets up its dependency bindings.
 */
using UnityEngine;
using MelvoRio.CantWaitToLearn.Exercise.Streetwise.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Helper;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    public class RMG460InteractionLauncher : MinigameInteractionLauncher
    {
        public override string InteractionType => "MG460Interaction";
        public override string InteractionScene => "RMG460";

        public override BaseInteractionData GetData(string interactionId)
        {
            return configProvider.GetInteractionConfig<RMG460InteractionData>(interactionId);
        }

        protected override void DoExtraBindings(DiContainer container)
        {
            base.DoExtraBindings(container);
            // EquationOperator is visible only to RMG460InteractionInstaller. Subclasses can
            // override the property to supply a value.
            container.BindInstance(EquationOperator).WhenInjectedInto<RMG460InteractionInstaller>();
        }

        public virtual EquationOperator EquationOperator { get; }

        protected override void BindInstructionProvider(DiContainer container)
        {
            // The launcher is injected only into the instruction provider. That provider is bound
            // as the single BaseInstructionProvider and created eagerly through NonLazy.
            container.BindInstance(this).WhenInjectedInto<RMG460InstructionProvider>();
            container.Bind<BaseInstructionProvider>().To<RMG460InstructionProvider>().AsSingle().NonLazy();
        }
    }
}
