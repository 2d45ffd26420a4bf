/*
 * Binds the scene's CelebrationView and supplies its data. That data is the CelebrationViewData
 * injected from a parent container when one exists, otherwise the serialized dummy. Both bindings
 * apply only to injections into CelebrationView.
 */
using UnityEngine;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Celebration.Context
{
    public class CelebrationSceneInstaller : MonoInstaller
    {
        [SerializeField]
        private CelebrationViewData dummyCelebrationViewData;

        [Inject(Optional = true)]
        private CelebrationViewData celebrationViewData;

        public override void InstallBindings()
        {
            Container.Bind<CelebrationView>().FromComponentInHierarchy().AsSingle().NonLazy();

            if (celebrationViewData != null)
            {
                Container.BindInstance(celebrationViewData).WhenInjectedInto<CelebrationView>();
            }
            else
            {
                Container.BindInstance(dummyCelebrationViewData).WhenInjectedInto<CelebrationView>();
            }
        }
    }
}
