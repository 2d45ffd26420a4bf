/*
 * Shows one traceable letter, chosen in the inspector by its character, so it can be tried outside
 * an interaction. Start instantiates the letter at the view's centre and then hides the global
 * loader.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using Syvovo.ScreenTransition;
using Sirenix.OdinInspector;
using UnityEngine;
using MelvoRio.CantWaitToLearn.App;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.RMG460
{
    public class RMG460PlaygroundView : MonoBehaviour
    {
        [SerializeField] private char letterId;
        [SerializeField] private TraceableLettersCollection traceableLettersCollection;
        [Inject(Id = LoaderInstances.GlobalLoader)] private readonly FadeLoaderView globalLoaderView;

        private TraceableLetter traceableLetter;
        
        protected ValueDropdownList<char> GetLetters()
        {
            var letterDropdown = new ValueDropdownList<char>();
            // Lists the characters of every letter in the collection for an inspector dropdown.
            foreach (var letterId in traceableLettersCollection.TraceableLetters.Select(letterData => letterData.Character))
            {
                letterDropdown.Add(letterId);
            }
            return letterDropdown;
        }

        async UniTaskVoid Start()
        {
            await Init();
            await globalLoaderView.HideAsync();
        }
        
        public UniTask Init()
        {
            // Matches the character exactly, so case matters. If nothing matches, Find returns
            // null.
            var letterPrefab = traceableLettersCollection.TraceableLetters.Find(letterData => letterData.Character == letterId);
            var letter = Instantiate(letterPrefab, transform).GetComponent<TraceableLetter>();
            letter.transform.localPosition = Vector3.zero;
            return UniTask.CompletedTask;
        }
    }
}
