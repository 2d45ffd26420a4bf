/*
 * When the scene starts, fills the account entry view from the current profile and then hides the
 * global loader. The view is set up before the loader hides, so the screen is already filled when
 * it is revealed.
 */
using _UkraineMath.Scripts.AccountEntry.View;
using UnityEngine;
using Zenject;

namespace _UkraineMath.Scripts.AccountEntry.Controller
{
    public class AccountEntryController : MonoBehaviour
    {
        [SerializeField] private AccountEntryView _view;
        
        [Inject(Id = MelvoRio.CantWaitToLearn.App.LoaderInstances.GlobalLoader)]
        protected Syvovo.ScreenTransition.FadeLoaderView globalLoaderView;
        
        private async void Start()
        {
            _view.Intialize();
            await globalLoaderView.HideAsync(false);
        }
    }
}
