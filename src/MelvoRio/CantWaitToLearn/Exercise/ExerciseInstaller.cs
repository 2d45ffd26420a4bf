/*
 * Binds the four values injected into this installer again so the scene's objects can receive
 * them. It adds the factory that builds an InteractionLaunchCommand from an id, a
 * first-interaction flag, bonus lives and an assessment flag. It also binds the scene's exercise
 * view, settings modal, settings controller, instructor and controller as single instances found
 * in the hierarchy.
 */
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Exercise.Controller;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Exercise.View;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Exercise
{
    /// <summary>
    /// Binds what ExerciseLaunchCommand hands to the exercise scene for the scene's exercise controller and views.
    /// </summary>
    public class ExerciseInstaller : MonoInstaller
    {
        [Inject] private OrderedExerciseConfig config;
        [Inject] private ExerciseLaunchArgs args;
        [Inject] private ExerciseMode exerciseMode;
        [Inject] private UniTaskCompletionSource<ExerciseResult> resultSource;

        public override void InstallBindings()
        {
            Container.BindInstance(config);
            Container.BindInstance(args);
            Container.BindInstance(exerciseMode);
            Container.BindInstance(resultSource);
            Container.BindFactory<string, bool, int, bool, InteractionLaunchCommand, InteractionLaunchCommand.Factory>();
            Container.Bind<ExerciseView>().FromComponentInHierarchy().AsSingle();
            Container.Bind<ExerciseSettingsModal>().FromComponentInHierarchy().AsSingle();
            Container.Bind<ExerciseSettingsController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<MiniGameInstructor>().FromComponentInHierarchy().AsSingle();
            // NonLazy makes the container resolve and inject the controller at install time
            // instead of waiting for something to request it.
            Container.Bind<BaseExerciseController>().FromComponentInHierarchy().AsSingle().NonLazy();
        }
    }
}
