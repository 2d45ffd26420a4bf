using UniRx;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.Shared.ProgressionSystem
{
    /// <summary>
    /// Counts the correct answers given against the number the interaction's data expects.
    /// </summary>
    public class InteractionProgressionSystemController
    {
        [Inject] private BaseInteractionData data;

        public IReactiveProperty<int> CorrectAnswersRX { get; } = new ReactiveProperty<int>();
        public int TotalCorrectAnswers => data.CountCorrectAnswers();
    }
}
