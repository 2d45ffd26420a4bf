/*
 * Only the child of content at CurrentPage is active. Each move clamps the index and re-runs
 * Refresh, which also hides the previous button on the first page and the next button on the last.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.Shared
{
    /// <summary>
    /// Shows one lesson page of the map at a time; the previous and next buttons swipe between them.
    /// </summary>
    public class PageSwiper : MonoBehaviour, IPageSwiper
    {
        [SerializeField] private Transform content;
        [SerializeField] private Button previousButton;
        [SerializeField] private Button nextButton;

        public int CurrentPage { get; private set; }

        public void Initialize()
        {
            previousButton.onClick.AddListener(() => MovePanelToIndex(CurrentPage - 1).Forget());
            nextButton.onClick.AddListener(() => MovePanelToIndex(CurrentPage + 1).Forget());
            Refresh();
        }

        public UniTask MovePanelToIndex(int index, bool instant = false)
        {
            // With 3 children, index 5 gives 2 and -1 gives 0. With no children the page stays 0.
            CurrentPage = Mathf.Clamp(index, 0, Mathf.Max(0, content.childCount - 1));
            Refresh();
            // The page has already switched by this point, so instant only skips the 300 ms wait
            // on the returned task.
            return instant ? UniTask.CompletedTask : UniTask.Delay(300);
        }

        public void SetInteractivity(bool interactive)
        {
            // This only enables or disables the buttons; whether they are shown is set by Refresh.
            previousButton.interactable = interactive;
            nextButton.interactable = interactive;
        }

        private void Refresh()
        {
            for (var i = 0; i < content.childCount; i++) content.GetChild(i).gameObject.SetActive(i == CurrentPage);
            previousButton.gameObject.SetActive(CurrentPage > 0);
            nextButton.gameObject.SetActive(CurrentPage < content.childCount - 1);
        }
    }
}
