/*
 * Registers the teacher-tool services in Zenject: one shared ViewManager, built from the
 * serialized view prefabs and UI container. It also binds ITeacherSearchService to
 * RemoteTeacherSearchService and creates it eagerly.
 */
using System.Collections.Generic;
using _UkraineMath.Scripts.TeacherSearch.Service;
using ALVERIX.UI;
using UnityEngine;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using Zenject;

namespace MelvoRio.CantWaitToLearn.TeachersTool
{
    public class TeacherToolInstaller : MonoInstaller
    {
        public RectTransform _uiContainer;
        public List<View> _viewPrefabs;

        public override void InstallBindings()
        {
            Container.Bind<ViewManager>().AsSingle()
                .WithArguments(_viewPrefabs, _uiContainer);
            
            Container.Bind<ITeacherSearchService>().To<RemoteTeacherSearchService>().AsSingle().NonLazy();
        }
    }
}
