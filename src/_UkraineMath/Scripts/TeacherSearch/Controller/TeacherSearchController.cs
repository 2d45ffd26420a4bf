/*
 * Hides the global fade loader when the component starts, without awaiting the hide.
 */
using _UkraineMath.Scripts.TeacherSearch.View;
using Cysharp.Threading.Tasks;
using Syvovo.ScreenTransition;
using UnityEngine;
using MelvoRio.CantWaitToLearn.App;
using Zenject;

namespace _UkraineMath.Scripts.TeacherSearch.Controller
{
    public class TeacherSearchController : MonoBehaviour
    {
        [SerializeField] private TeacherSearchView _view;
        
        /// <summary>
        /// Resolved by the global loader binding id, so this is the shared loader instance rather
        /// than a local one.
        /// </summary>
        [Inject(Id = LoaderInstances.GlobalLoader)]
        private FadeLoaderView GlobalLoaderView;
        
        private void Start()
        {
            GlobalLoaderView.HideAsync().Forget();
        }
    }
}
