/*
 * Loads an interaction scene additively through Zenject's scene loader and returns a promise that
 * resolves with the data once loading completes. Before the new scene's installers run, the
 * interaction data, the launch arguments and an instruction provider are bound into its container.
 * Subclasses supply the type, the scene and the data, and DoExtraBindings and
 * BindInstructionProvider are the hooks for extra bindings. Unloading resolves at once when no
 * loaded scene has the given name.
 */
using RSG;
using UnityEngine.SceneManagement;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Interactions.Shared.InteractionLaunch;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.BaseInteraction
{
    /// <summary>
    /// Loads an interaction's scene additively with its data and launch arguments bound, and unloads it.
    /// </summary>
    public abstract class BaseInteractionLauncher : IInteractionLauncher
    {
        [Inject] protected ExerciseConfigProvider configProvider;
        [Inject] protected ZenjectSceneLoader sceneLoader;

        public abstract string InteractionType { get; }
        public abstract IPromise<BaseInteractionData> Launch(string interactionId, InteractionLaunchArgs launchArgs);
        public abstract IPromise Unload();

        protected IPromise<BaseInteractionData> LoadInteraction(string sceneName, BaseInteractionData data, InteractionLaunchArgs launchArgs)
        {
            var promise = new Promise<BaseInteractionData>();
            // Data configured without an id takes its id from the launch arguments.
            if (data.InteractionId == null) data.InteractionId = launchArgs.InteractionId;
            sceneLoader.LoadSceneAsync(sceneName, LoadSceneMode.Additive, container =>
            {
                container.BindInstance(data);
                container.BindInstance(launchArgs);
                DoExtraBindings(container);
            }).completed += _ => promise.Resolve(data);
            return promise;
        }

        protected IPromise UnloadInteraction(string sceneName)
        {
            var promise = new Promise();
            var loaded = false;
            // Checks every loaded scene by name, so that UnloadSceneAsync is only called for a
            // scene that is present.
            for (var i = 0; i < SceneManager.sceneCount; i++) loaded |= SceneManager.GetSceneAt(i).name == sceneName;
            if (!loaded)
            {
                promise.Resolve();
                return promise;
            }
            SceneManager.UnloadSceneAsync(sceneName).completed += _ => promise.Resolve();
            return promise;
        }

        protected virtual void DoExtraBindings(DiContainer container)
        {
            BindInstructionProvider(container);
        }

        protected virtual void BindInstructionProvider(DiContainer container)
        {
            container.Bind<BaseInstructionProvider>().AsSingle();
        }
    }
}
