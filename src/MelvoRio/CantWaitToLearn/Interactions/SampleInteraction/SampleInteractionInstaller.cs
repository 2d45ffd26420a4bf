/*
 * Adds to the base bindings the sample view, found even if inactive, and a new controller
 * component; both are created at install time.
 */
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.SampleInteraction
{
	public class SampleInteractionInstaller : BaseInteractionInstaller<SampleInteractionData>
	{
		public override void InstallBindings()
		{
			base.InstallBindings();
			Container.Bind<SampleInteractionView>().FromComponentInHierarchy(true).AsSingle().NonLazy();
			Container.Bind<SampleInteractionController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
		}
	}
}
