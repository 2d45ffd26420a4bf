/*
 * Sets up an interaction scene's bindings. The injected BaseInteractionData is rebound as its
 * concrete type T. The shared attempt, progression and feedback controllers become scene
 * singletons. The character and interaction-block views are found among the components already
 * placed in the scene.
 */
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Interactions.Shared.AttemptSystem;
using MelvoRio.CantWaitToLearn.Interactions.Shared.Feedback;
using MelvoRio.CantWaitToLearn.Interactions.Shared.ProgressionSystem;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.BaseInteraction
{
    /// <summary>
    /// Binds an interaction scene's data (given by its launcher) as T and the shared systems its controller drives.
    /// </summary>
    public class BaseInteractionInstaller<T> : MonoInstaller where T : BaseInteractionData
    {
        [Inject] private BaseInteractionData data;

        public override void InstallBindings()
        {
            // The cast throws InvalidCastException if the launcher bound data of a type other than
            // T.
            Container.BindInstance((T)data);
            Container.BindInterfacesAndSelfTo<AttemptSystemController>().AsSingle();
            Container.Bind<InteractionProgressionSystemController>().AsSingle();
            Container.Bind<FeedbackSystemController>().AsSingle();
            Container.Bind<ExerciseCharacterView>().FromComponentInHierarchy().AsSingle();
            Container.Bind<ExerciseInteractionBlockView>().FromComponentInHierarchy().AsSingle();
            Container.Bind<MiniGameInstructor>().FromNewComponentOnNewGameObject().AsSingle();
        }
    }
}
