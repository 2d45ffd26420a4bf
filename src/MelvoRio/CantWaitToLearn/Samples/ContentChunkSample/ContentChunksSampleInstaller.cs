/*
 * Binds the sample controller already in the scene, including inactive objects, as an eagerly
 * resolved single instance so its fields are injected.
 */
using Zenject;

namespace MelvoRio.CantWaitToLearn.Samples.ContentChunkSample {
    public class ContentChunksSampleInstaller : MonoInstaller {
        public override void InstallBindings() {
            Container.Bind<ContentChunkSampleController>().FromComponentInHierarchy(true).AsSingle().NonLazy();
        }
    }
}
