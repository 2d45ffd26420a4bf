/*
 * Registers the removal panels and controller as eagerly created singletons, plus the flow command
 * factory. The panels are instantiated from their serialized prefabs, the controller gets a new
 * game object, and each factory Create builds a fresh LaunchRemoveContentFlowCommand.
 */
using Syvovo.ScreenTransition;
using UnityEngine;
using Zenject;

namespace MelvoRio.CantWaitToLearn.RemoveContent {
    public class RemoveContentInstaller : MonoInstaller {
        [SerializeField] ContentRemovalConfirmationPanelView contentRemovalConfirmationPanelView;
        [SerializeField] ContentRemovalProgressPanelView contentRemovalProgressPanelView;
        
        public override void InstallBindings() {
            // NonLazy creates the instance when the container is installed rather than on first
            // injection.
            Container.Bind<ContentRemovalConfirmationPanelView>().FromComponentInNewPrefab(contentRemovalConfirmationPanelView).AsSingle().NonLazy();
            Container.Bind<ContentRemovalProgressPanelView>().FromComponentInNewPrefab(contentRemovalProgressPanelView).AsSingle().NonLazy();
            Container.Bind<RemoveContentController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            
            Container.BindFactory<LaunchRemoveContentFlowCommand, LaunchRemoveContentFlowCommand.Factory>().AsTransient();
        }
    }
}
