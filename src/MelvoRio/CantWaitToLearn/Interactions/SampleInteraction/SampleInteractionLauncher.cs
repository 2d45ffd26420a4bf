/*
 * Launches and unloads the sample interaction. The config is read by interaction id and loaded
 * under the name "SampleInteraction". That same name is InteractionType and the unload key, so all
 * three agree.
 */
using RSG;
using MelvoRio.CantWaitToLearn.Entry;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Interactions.Shared.InteractionLaunch;

namespace MelvoRio.CantWaitToLearn.Interactions.SampleInteraction
{
	public class SampleInteractionLauncher : BaseInteractionLauncher
	{
		public override string InteractionType => nameof(SampleInteraction);

		public override IPromise<BaseInteractionData> Launch(string interactionId, InteractionLaunchArgs launchArgs)
		{
			SampleInteractionData eventData = configProvider.GetInteractionConfig<SampleInteractionData>(interactionId);

			return LoadInteraction(nameof(SampleInteraction), eventData, launchArgs);
		}

		public override IPromise Unload()
		{
			return UnloadInteraction(nameof(SampleInteraction));
		}
	}
}
