/*
 * Adds to the base bindings the RMG460 view, found even when inactive, and a controller on a new
 * GameObject; both are created eagerly.
 */
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    public class RMG460InteractionInstaller : BaseInteractionInstaller<RMG460InteractionData>
    {
        public override void InstallBindings()
        {
            base.InstallBindings();
            Container.Bind<RMG460InteractionView>().FromComponentInHierarchy(true).AsSingle().NonLazy();
            Container.Bind<RMG460InteractionController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
        }
    }
}
