/*
 * Coordinates the teacher search screens. On Awake it builds a ViewManager over the serialized
 * views, passes it to each view, subscribes to their events and opens symbol entry. A code from
 * either entry screen is searched through the service: a result opens the confirm screen with its
 * profiles, while null clears both entry screens. The code entry screen opens only after the
 * caregiver lock reports a correct answer. Back from symbol entry loads the AccountEntry scene
 * behind the global loader.
 */
using _UkraineMath.Scripts.TeacherSearch.Service;
using Cysharp.Threading.Tasks;
using Syvovo.ScreenTransition;
using Syvovo.ScreenTransition.Polyglot;
using UnityEngine;
using UnityEngine.SceneManagement;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Onboarding;
using Zenject;
using View = ALVERIX.UI.View;
using ViewManager = ALVERIX.UI.ViewManager;

namespace _UkraineMath.Scripts.TeacherSearch.View
{
    
    public class TeacherSearchView : MonoBehaviour
    {
        [SerializeField] private FindTeacherView[] _views;
        
        [Inject]
        private ITeacherSearchService _service;

        [Inject]
        private CaregiverLockController _caregiverLockController;
        
        [Inject(Id = LoaderInstances.GlobalLoader)]
        private readonly FadeLoaderView globalLoaderView;

        [Inject]
        private readonly ZenjectSceneLoader sceneLoader;

        private ViewManager _viewManager;
        private FindTeacherBySymbolsView _findTeacherBySymbols;
        private FindTeacherByCodeView _findTeacherByCode;
        
        private void Awake()
        {
            _viewManager = new ViewManager(_views);
            
            foreach (var v in _views)
            {
                v.Init(_viewManager);
            }

            // The symbol and code views are kept in fields so that a failed search can clear them.
            _findTeacherBySymbols = _viewManager.Select<FindTeacherBySymbolsView>();
            _findTeacherBySymbols.CodeEntered += OnCodeEntered;
            _findTeacherBySymbols.BackClicked += OnBackClicked;
            _findTeacherBySymbols.FindTeacherByCodeClicked += OnFindTeacherByCodeClicked;
            
            _findTeacherByCode = _viewManager.Select<FindTeacherByCodeView>();
            _findTeacherByCode.CodeEntered += OnCodeEntered;


            var confirmTeacherView = _viewManager.Select<ConfirmTeacherView>();
            confirmTeacherView.FindTeacherByCodeClicked += OnFindTeacherByCodeClicked;
            
            _viewManager.Show<FindTeacherBySymbolsView>();
        }

        private async void OnCodeEntered(string code)
        {
            var result = await _service.FindTeacherByCodeAsync(code);
            // With the shown services, null covers both no match and a failed request, so the user
            // starts over with empty inputs.
            if (result == null)
            {
                _findTeacherBySymbols.Clear();
                _findTeacherByCode.Clear();
                return;
            }
            
            // An empty but non-null array still opens the confirm screen, with no cards.
            _viewManager.Show<ConfirmTeacherView>().Init(result);
        }

        private async void OnFindTeacherByCodeClicked()
        {
            // Only the Correct lock result opens the code screen; any other result leaves the
            // current screen in place.
            var validParentalGate = await ValidateParentalGateAsync();
            if (validParentalGate)
            {
                _viewManager.Show<FindTeacherByCodeView>();
            }
        }


        private async void OnBackClicked()
        {
            await globalLoaderView.ShowWithDelayAsync(.1f);
            sceneLoader.LoadSceneAsync("AccountEntry");
        }
        
        
        
        private async UniTask<bool> ValidateParentalGateAsync()
        {
            // Toggles are reset first so selections from an earlier attempt do not carry over.
            _caregiverLockController.ResetToggles();

            return await _caregiverLockController.RequestLockAndWaitForResult() ==
                   CaregiverLockController.LockResult.Correct;
        }
    }
}
