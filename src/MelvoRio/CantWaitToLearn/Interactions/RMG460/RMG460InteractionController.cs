/*
 * Runs the interaction by initialising the view with the interaction data. Each time the view
 * reports a submitted answer, it submits the answer as correct and shows positive feedback. The
 * base class's subscriptions are set up first.
 */
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Exercise.Streetwise.Interactions.BaseInteraction;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    public class RMG460InteractionController : BaseInteractionController<RMG460InteractionData>
    {
        [Inject] protected RMG460InteractionView view;

        protected override async UniTask Init()
        {
            await view.Init(data);
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            view.SubmittedAnswerRx.Subscribe(_ =>
            {
                SubmitAnswer(true);
                view.ShowFeedback(true, true);
            });
        }
    }
}
