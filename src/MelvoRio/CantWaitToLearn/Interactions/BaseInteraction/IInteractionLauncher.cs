/*
 * Launcher for one interaction type: loads an interaction by id and returns its data through an
 * RSG promise; a second promise covers unloading.
 */
using RSG;
using MelvoRio.CantWaitToLearn.Interactions.Shared.InteractionLaunch;

namespace MelvoRio.CantWaitToLearn.Interactions.BaseInteraction
{
    public interface IInteractionLauncher
    {
        string InteractionType { get; }
        IPromise<BaseInteractionData> Launch(string interactionId, InteractionLaunchArgs launchArgs);
        IPromise Unload();
    }
}
