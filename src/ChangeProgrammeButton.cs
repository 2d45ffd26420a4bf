/*
 * Cycles a button through an inspector-set list of programme id and icon pairs, resolving each id
 * through a ProgrammeLibrary and announcing the choice with ChangeProgrammePressed. Init must run
 * before any click, because ChangeProgramme reads the library that Init stores. Init publishes the
 * entry at the current index and hides the whole object unless the library reports several
 * programmes. Each click advances the index with wrap-around, swaps the icon and, when the id
 * resolves, updates ActiveProgramme and raises the event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Programme.Model;

public class ChangeProgrammeButton : MonoBehaviour
{
    [SerializeField] private Button _button;
    [SerializeField] private Image _programmeIcon;
    [SerializeField] private ChangeProgrammeButtonKvp[] _items;

    /// <summary>
    /// Index into _items; it starts at 0, so Init picks the first entry.
    /// </summary>
    private int _currentProgrammeIndex;
    private ProgrammeLibrary _programmeLibrary;

    public Programme ActiveProgramme { get; private set; }
        
    public bool IsInteractable
    {
        get => _button.interactable;
        set => _button.interactable = value;
    }

    public event Action<Programme> ChangeProgrammePressed;

    public void Init(ProgrammeLibrary programmeLibrary)
    {
        _programmeLibrary = programmeLibrary;

        var obj = _items[_currentProgrammeIndex];
        ActiveProgramme = programmeLibrary.GetProgrammeById(obj.ProgrammeId);
        _programmeIcon.sprite = obj.ProgrammeIcon;

        ChangeProgrammePressed?.Invoke(ActiveProgramme);
        gameObject.SetActive(programmeLibrary.HasMultipleProgrammesAvailable);
    }
        

    private void Awake()
    {
        _button.onClick.AddListener(OnButtonClicked);
    }
        
    private void OnButtonClicked()
    {
        ChangeProgramme();
    }

    public void ChangeProgramme()
    {
        _currentProgrammeIndex++;
        // Wraps past the end: with three items, index 2 becomes 3 and resets to 0.
        if (_currentProgrammeIndex >= _items.Length)
        {
            _currentProgrammeIndex = 0;
        }

        var obj = _items[_currentProgrammeIndex];
        _programmeIcon.sprite = obj.ProgrammeIcon;

        var programme = _programmeLibrary.GetProgrammeById(obj.ProgrammeId);
        // On a failed lookup the index and icon have already moved on, while ActiveProgramme and
        // listeners keep the previous programme.
        if (programme == null)
        {
            Debug.LogError("Cannot find programme: " + obj.ProgrammeId);
            return;
        }
        ActiveProgramme = programme;
        ChangeProgrammePressed?.Invoke(programme);
    }
}

[Serializable]
public class ChangeProgrammeButtonKvp
{
    public string ProgrammeId;
    public Sprite ProgrammeIcon;
}
