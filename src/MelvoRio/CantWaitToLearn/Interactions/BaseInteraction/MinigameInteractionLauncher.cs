using RSG;
using MelvoRio.CantWaitToLearn.Interactions.Shared.InteractionLaunch;

namespace MelvoRio.CantWaitToLearn.Interactions.BaseInteraction
{
    /// <summary>
    /// A launcher whose interaction lives in a scene of its own, named by InteractionScene.
    /// </summary>
    public abstract class MinigameInteractionLauncher : BaseInteractionLauncher
    {
        public abstract string InteractionScene { get; }
        public abstract BaseInteractionData GetData(string interactionId);

        public override IPromise<BaseInteractionData> Launch(string interactionId, InteractionLaunchArgs launchArgs)
        {
            return LoadInteraction(InteractionScene, GetData(interactionId), launchArgs);
        }

        public override IPromise Unload()
        {
            return UnloadInteraction(InteractionScene);
        }
    }
}
