/*
 * Lists programmes as instantiated button views under a layout and controls a download
 * confirmation panel. CreateButtons fills ProgrammeButtons so callers can subscribe to each
 * button's events. The download buttons are exposed read-only for the same purpose.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Polyglot;
using Zenject;
using MelvoRio.CantWaitToLearn.Programme.Model;

public class ProgrammeView : MonoBehaviour
{
    [SerializeField] public Button BackButton;
    [SerializeField] public Transform layout;
    [SerializeField] public ProgrammeButtonView ProgrammeButtonPrefab;

    #region DownloadPopup
    
    [Header("Update & Download")]
    [SerializeField] GameObject downloadConfirmPanel;
    [SerializeField] Button downloadBackButton;
    public Button DownloadBackButton => downloadBackButton;
    [SerializeField] Button downloadStartButton;
    public Button DownloadStartButton => downloadStartButton;
    [SerializeField] LocalizedTextMeshProUGUI downloadConfirmText;
    #endregion

    #region Zenject
    [Inject] ProgrammeLibrary programmeLibrary;
    #endregion

    public List<ProgrammeButtonView> ProgrammeButtons { get; } = new List<ProgrammeButtonView>(); 
    
    void Start()
    {
        // The back button is switched on only in the scene named Programme; elsewhere it keeps
        // whatever active state it was given.
        if (SceneManager.GetActiveScene().name == "Programme")
        {
            BackButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// programmeHasUpdate is indexed in step with programmes, so it needs at least as many entries.
    /// Each call appends to ProgrammeButtons without clearing earlier buttons.
    /// </summary>
    public void CreateButtons(List<Programme> programmes, List<bool> programmeHasUpdate)
    {
        for (int i = 0; i < programmes.Count; ++i)
        {
            var view = Instantiate(ProgrammeButtonPrefab, layout);
            // Activated in case the prefab is stored inactive.
            view.gameObject.SetActive(true);
            view.Programme = programmes[i];
            view.ShowUpdate(programmeHasUpdate[i]);
            ProgrammeButtons.Add(view);
        }

        // Forces the layout to recompute now, so the new buttons have positions in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(layout.GetComponent<RectTransform>());
    }

    public void UpdateDownloadSize(long size)
    {
        // Passes the size as plain number text into the localized string's parameters; no unit
        // conversion happens here.
        downloadConfirmText.SetParameters(size.ToString());
    }

    public void ShowDownloadConfirmPanel(bool show) {
        downloadConfirmPanel.SetActive(show);
    }
}
