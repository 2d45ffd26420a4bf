/*
 * Zenject installer that binds the inspector-assigned CursorData as a singleton and builds one
 * CursorProvider at install time.
 */
using UnityEngine;
using Zenject;

public class CursorInstaller : MonoInstaller
{
    public CursorData cursorData;

    public override void InstallBindings()
    {
        Container.BindInstance(cursorData).AsSingle().NonLazy();
        // NonLazy makes Zenject create the provider's GameObject right away, even when nothing
        // requests it.
        Container.Bind<CursorProvider>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
    }
}
