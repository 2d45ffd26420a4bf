/*
 * Registers the progression controller and the scene's progression, showcase, collection and
 * interaction-block views as single instances. NonLazy builds them when the container starts.
 */
using Zenject;

namespace MelvoRio.CantWaitToLearn.Exercise.ProgressionSystem
{
    public class ExerciseProgressionSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // BindInterfacesAndSelfTo also exposes the controller through any interfaces it
            // implements.
            Container.BindInterfacesAndSelfTo<ExerciseProgressionSystemController>()
                .AsSingle()
                .NonLazy();

            Container.Bind<ExerciseProgressionSystemView>()
                .FromComponentInHierarchy()
                .AsSingle()
                .NonLazy();

            Container.Bind<RewardShowcaseView>()
                .FromComponentInHierarchy()
                .AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<Rewards.RewardsCollectionsSystemView>()
                .FromComponentInHierarchy()
                .AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<ExerciseInteractionBlockView>()
                .FromComponentInHierarchy()
                .AsSingle()
                .NonLazy();
        }
    }
}
