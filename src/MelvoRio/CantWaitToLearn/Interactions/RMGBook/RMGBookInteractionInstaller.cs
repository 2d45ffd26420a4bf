/*
 * Registers the book interaction's objects in the DI container. The view is found in the scene
 * hierarchy, including inactive objects, and the controller is created on a new GameObject. Both
 * are single and non-lazy, so each exists once installing ends. Each media provider is one
 * instance bound to its interfaces and its own type.
 */
using UnityEngine;
using Zenject;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Interactions.ReadingContent;

namespace MelvoRio.CantWaitToLearn.Interactions.RMGBook
{
	public class RMGBookInteractionInstaller : BaseInteractionInstaller<RMGBookInteractionData>
	{
		public override void InstallBindings()
		{
			base.InstallBindings();

			Container.Bind<RMGBookInteractionView>().FromComponentInHierarchy(true).AsSingle().NonLazy();
			Container.Bind<RMGBookInteractionController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<BooksMediaProvider>().AsSingle();
			Container.BindInterfacesAndSelfTo<WordsPhonicsLettersMediaProvider>().AsSingle();
		}
	}
}
