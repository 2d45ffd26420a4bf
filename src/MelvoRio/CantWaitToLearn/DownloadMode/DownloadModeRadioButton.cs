using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.DownloadMode
{
    /// <summary>One choice of the download mode panel.</summary>
    public class DownloadModeRadioButton : MonoBehaviour
    {
        [SerializeField] private DownloadMode downloadMode;
        [SerializeField] private Toggle toggle;

        private readonly Subject<DownloadModeRadioButton> selected = new Subject<DownloadModeRadioButton>();

        public DownloadMode DownloadMode
        {
            get => downloadMode;
            set => downloadMode = value;
        }

        public bool IsSelected => toggle.isOn;

        /// <summary>Fires when the player turns this choice on.</summary>
        public IObservable<DownloadModeRadioButton> OnSelected => selected;

        private void Awake()
        {
            toggle.onValueChanged.AddListener(isOn => { if (isOn) selected.OnNext(this); });
        }

        /// <summary>With notify false the change raises no OnSelected.</summary>
        public void SetSelected(bool isSelected, bool notify)
        {
            if (notify) toggle.isOn = isSelected;
            else toggle.SetIsOnWithoutNotify(isSelected);
        }
    }
}
