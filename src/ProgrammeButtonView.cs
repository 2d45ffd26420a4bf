/*
 * Shows one programme as a button with a course image and a label. Clicks on its two buttons are
 * forwarded as UniRx subject events that a listener can subscribe to.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using MelvoRio.CantWaitToLearn.Programme.Model;
using System.Collections.Generic;

public class ProgrammeButtonView : MonoBehaviour
{
    [SerializeField] public TMP_Text labelTextField;
    [SerializeField] public Button programmeButton;
    [SerializeField] public Button updateButton;
    [SerializeField] public Image image;
    [SerializeField] public Sprite imageMath;
    [SerializeField] public Sprite imageReading;

    /// <summary>
    /// Rebuilt on every read, so it reflects the current sprite fields. A Course other than "math"
    /// or "reading" makes the Programme setter throw KeyNotFoundException.
    /// </summary>
    private Dictionary<string, Sprite> imageLookup => new Dictionary<string, Sprite>() { { "math", imageMath }, { "reading", imageReading } };

    /// <summary>
    /// Emits the constant 1 on each click of programmeButton; the value carries no information.
    /// </summary>
    public ISubject<int> TappedButton = new Subject<int>();
    public ISubject<bool> TappedUpdateButton = new Subject<bool>();

    private Programme programme;
    public Programme Programme {
        get => programme;
        set {
            programme = value;
            image.sprite = imageLookup[programme.Course];
            labelTextField.text = programme.Label;
        }
    }
    private void Start()
    {
        // AddTo ties these subscriptions to this component's lifetime, so they end when it is
        // destroyed.
        programmeButton.OnClickAsObservable().Subscribe(x =>
        {
            TappedButton.OnNext(1);
        }).AddTo(this);

        updateButton.OnClickAsObservable().Subscribe(x =>
        {
            TappedUpdateButton.OnNext(true);
        }).AddTo(this);
    }

    public void ShowUpdate(bool show)
    {
        updateButton.gameObject.SetActive(show);
    }
}
