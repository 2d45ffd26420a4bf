using MelvoRio.CantWaitToLearn.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.Startup
{
    /// <summary>
    /// The start-up screen: a loading bar, and a panel that offers a content update (or asks for an app update).
    /// </summary>
    public class StartupView : MonoBehaviour
    {
        [SerializeField] private GameObject loadingBar;
        [SerializeField] private GameObject updatePanel;
        [SerializeField] private TextMeshProUGUI updateMessage;
        [SerializeField] private Button startUpdateButton;

        public Button StartUpdateButton => startUpdateButton;

        private void Awake()
        {
            updateMessage.text = "Доступне оновлення навчальних матеріалів.";
            LabelUtils.GetOrCreateLabel(startUpdateButton).text = "Оновити";
            ShowUpdatePanel(false);
        }

        public void ShowLoadingBar(bool show)
        {
            loadingBar.SetActive(show);
        }

        public void ShowUpdatePanel(bool show)
        {
            updatePanel.SetActive(show);
            updateMessage.gameObject.SetActive(show);
            startUpdateButton.gameObject.SetActive(show);
        }

        /// <summary>Turns the panel into the app-update prompt, whose button opens the store.</summary>
        public void ShowAppUpdatePanel(string storeUrl)
        {
            updateMessage.text = "Потрібно оновити застосунок до нової версії.";
            startUpdateButton.onClick.AddListener(() => Application.OpenURL(storeUrl));
            ShowUpdatePanel(true);
        }
    }
}
