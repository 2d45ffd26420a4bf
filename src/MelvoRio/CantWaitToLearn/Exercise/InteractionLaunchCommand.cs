using System.Collections.Generic;
using System.Linq;
using RSG;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Interactions.Shared.InteractionLaunch;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Exercise
{
    /// <summary>
    /// Launches one interaction by id through the launcher of its type (the type named in its config).
    /// </summary>
    public class InteractionLaunchCommand
    {
        [Inject] private ExerciseConfigProvider configProvider;
        [Inject] private List<IInteractionLauncher> launchers;

        private readonly string interactionId;
        private readonly InteractionLaunchArgs launchArgs;

        public IInteractionLauncher Launcher { get; private set; }

        public InteractionLaunchCommand(string interactionId, bool isFirstInteraction, int bonusLives, bool isAssessment)
        {
            this.interactionId = interactionId;
            launchArgs = new InteractionLaunchArgs(interactionId, isFirstInteraction, bonusLives, isAssessment);
        }

        // Runs when the command is made, so that an id with no launcher fails before anything runs.
        [Inject]
        private void FindLauncher()
        {
            var type = configProvider.GetInteractionConfig<BaseInteractionData>(interactionId)?.InteractionType;
            Launcher = launchers.FirstOrDefault(l => l.InteractionType == type);
            if (Launcher == null)
                throw new KeyNotFoundException($"No launcher for interaction '{interactionId}' of type '{type}'");
        }

        public IPromise<BaseInteractionData> Execute()
        {
            return Launcher.Launch(interactionId, launchArgs);
        }

        public class Factory : PlaceholderFactory<string, bool, int, bool, InteractionLaunchCommand>
        {
        }
    }
}
