// Stand-in for Zenject's ZenjectSceneLoader: loads a scene through SceneManager and hands the extraBindings
// action to that scene's SceneContext, which runs it on its container before the scene's installers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public class ZenjectSceneLoader
    {
        private static readonly List<(string scene, Action<DiContainer> bindings)> pendingExtraBindings = new List<(string, Action<DiContainer>)>();

        /// <summary>
        /// Unlike Zenject's loader, these overloads take no containerMode or extraBindingsLate
        /// argument, so a loaded scene's container cannot be parented to the caller's and only
        /// extraBindings reach the new SceneContext.
        /// </summary>
        public void LoadScene(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single, Action<DiContainer> extraBindings = null)
        {
            Prepare(sceneName, extraBindings);
            SceneManager.LoadScene(sceneName, loadMode);
        }

        public AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single, Action<DiContainer> extraBindings = null)
        {
            Prepare(sceneName, extraBindings);
            return SceneManager.LoadSceneAsync(sceneName, loadMode);
        }

        public void LoadScene(int sceneIndex, LoadSceneMode loadMode = LoadSceneMode.Single, Action<DiContainer> extraBindings = null) =>
            LoadScene(SceneName(sceneIndex), loadMode, extraBindings);

        public AsyncOperation LoadSceneAsync(int sceneIndex, LoadSceneMode loadMode = LoadSceneMode.Single, Action<DiContainer> extraBindings = null) =>
            LoadSceneAsync(SceneName(sceneIndex), loadMode, extraBindings);

        private static string SceneName(int index)
        {
            var scenes = SceneManager.RegisteredScenes;
            if (index < 0 || index >= scenes.Count) throw new ZenjectException($"Unable to load scene with index {index}: {scenes.Count} scenes are registered.");
            return scenes[index];
        }

        private static void Prepare(string sceneName, Action<DiContainer> extraBindings)
        {
            if (!SceneManager.IsRegistered(sceneName))
                throw new ZenjectException($"Unable to load scene '{sceneName}': no such scene is registered (SceneManager.RegisterScene).");
            Kernel.EnsureHooks();
            if (extraBindings != null) pendingExtraBindings.Add((sceneName, extraBindings));
        }

        // The SceneContext of the scene being loaded takes its extra bindings.
        internal static Action<DiContainer> TakeExtraBindings(string sceneName)
        {
            int i = pendingExtraBindings.FindIndex(p => p.scene == sceneName);
            if (i < 0) return null;
            var action = pendingExtraBindings[i].bindings;
            pendingExtraBindings.RemoveAt(i);
            return action;
        }

        internal static void ClearExtraBindings() => pendingExtraBindings.Clear();
    }
}
