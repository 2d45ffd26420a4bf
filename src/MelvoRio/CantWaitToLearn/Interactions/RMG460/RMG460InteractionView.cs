/*
 * Builds the traced letter for an interaction. Init picks the matching prefab, places it in the
 * view and starts its first stroke, then forwards the letter's completion property to
 * SubmittedAnswerRx.
 */
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Colors;
using MelvoRio.CantWaitToLearn.Exercise.Streetwise.Interactions.BaseInteraction;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    public class RMG460InteractionView : BaseInteractionView
    {
        public ISubject<int> SubmittedAnswerRx { get; } = new Subject<int>();

        [Inject] private readonly RuntimeColorProvider colorProviderInject;
        
        [SerializeField] private TraceableLettersCollection traceableLettersCollection;

        private TraceableLetter traceableLetter;
        public UniTask Init(RMG460InteractionData data)
        {
            // Matches the letter ignoring case, and matches the case separately through the
            // prefab's Character. For example, TargetLetter 'a' with case "Upper" selects the
            // prefab whose Character is 'A'.
            var letterPrefab = traceableLettersCollection.TraceableLetters.Find(letterData =>
                letterData.CharacterId.ToString().Equals(data.TargetLetter.ToString(), System.StringComparison.InvariantCultureIgnoreCase) && 
                char.IsUpper(letterData.Character) == data.TargetLetterIsUpperCase);
            traceableLetter = Instantiate(letterPrefab, transform);
            traceableLetter.transform.localPosition = Vector3.zero;
            lastClickedButton = traceableLetter.GetComponentInChildren<ButtonPosNegFeedback>();
            traceableLetter.ShowFirstPart(colorProviderInject);
            
            Subscribe();
            
            return UniTask.CompletedTask;
        }

        private void Subscribe()
        {
            traceableLetter.IsCompletedRX.Subscribe(x =>
            {
                // Each value from the letter's completion property is sent on as 1, and the value
                // itself is not checked.
                SubmittedAnswerRx.OnNext(1);
            }).AddTo(this);
        }
    }
}
