using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.RemoteContent;

namespace MelvoRio.CantWaitToLearn.DownloadableContent
{
    /// <summary>The toggle of one grade (content chunk) in a programme's download selection.</summary>
    public class GradeDownloadToggleView : MonoBehaviour
    {
        [SerializeField] private Toggle toggle;
        [SerializeField] private TMP_Text label;
        [SerializeField] private GameObject downloadIcon;

        public IChunkStatus ChunkStatus { get; private set; }

        public IObservable<bool> OnValueChanged => toggle.OnValueChangedAsObservable();

        /// <summary>A chunk already on the device and current is shown on and cannot be switched off.</summary>
        public void Populate(IChunkStatus chunkStatus, string gradeLabel, bool needsDownload)
        {
            ChunkStatus = chunkStatus;
            label.text = gradeLabel;
            toggle.SetIsOnWithoutNotify(!needsDownload);
            toggle.interactable = needsDownload;
            ShowDownloadIcon(false);
        }

        public void ToggleOn(bool isOn)
        {
            toggle.isOn = isOn;
        }

        public void ShowDownloadIcon(bool show)
        {
            downloadIcon.SetActive(show);
        }
    }
}
