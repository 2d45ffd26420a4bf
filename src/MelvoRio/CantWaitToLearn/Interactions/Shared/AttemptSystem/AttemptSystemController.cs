using System;
using UniRx;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Interactions.Shared.InteractionLaunch;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.Shared.AttemptSystem
{
    /// <summary>
    /// Counts the mistakes of an interaction against its lives (TotalLives plus the launch's bonus
    /// lives); with no lives configured the interaction can't run out of attempts.
    /// </summary>
    public class AttemptSystemController : IInitializable
    {
        [Inject] private BaseInteractionData data;
        [Inject] private InteractionLaunchArgs launchArgs;

        public IReactiveProperty<int> CurrentMistakesRX { get; } = new ReactiveProperty<int>();
        public IReactiveProperty<int> CurrentLivesRX { get; } = new ReactiveProperty<int>();
        public IObservable<bool> OnInteractionFailedRX => CurrentLivesRX.Select(lives => MaxLives > 0 && lives <= 0);
        public int MaxLives => data.TotalLives;

        public void Initialize()
        {
            CurrentMistakesRX.Subscribe(mistakes => CurrentLivesRX.Value = System.Math.Max(0, MaxLives + launchArgs.BonusLives - mistakes));
        }
    }
}
