using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace ALVERIX.UI
{
    /// <summary>
    /// Shows one of its views at a time. Views start hidden.
    /// </summary>
    public class ViewManager
    {
        private readonly List<View> views;

        public IEnumerable<View> Views => views;
        public View ActiveView { get; private set; }

        /// <summary>
        /// Instantiates each page prefab under the container through the DI container, so the
        /// pages get their injections.
        /// </summary>
        [Inject]
        public ViewManager(List<View> viewPrefabs, RectTransform container, DiContainer diContainer)
        {
            views = viewPrefabs.Select(prefab => diContainer.InstantiatePrefabForComponent<View>(prefab, container)).ToList();
            HideAll();
        }

        /// <summary>
        /// Wraps views that already exist.
        /// </summary>
        public ViewManager(IEnumerable<View> views)
        {
            this.views = views.ToList();
            HideAll();
        }

        public T Select<T>() where T : View
        {
            return views.OfType<T>().FirstOrDefault();
        }

        public T Show<T>() where T : View
        {
            return Show(Select<T>());
        }

        public T Show<T>(T view) where T : View
        {
            if (ActiveView != null && ActiveView != view)
            {
                ActiveView.Hide().Forget();
            }
            ActiveView = view;
            view.Show().Forget();
            return view;
        }

        public void HideActiveView()
        {
            if (ActiveView == null) return;
            ActiveView.Hide().Forget();
            ActiveView = null;
        }

        private void HideAll()
        {
            foreach (var view in views)
            {
                view.gameObject.SetActive(false);
            }
        }
    }
}
