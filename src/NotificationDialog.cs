/*
 * Shows one notification at a time through two Show overloads, one taking literal text and one
 * taking localisation keys, and returns a fresh Guid for each showing. Hide disables the canvas,
 * runs the stored onClosed callback, resets the id and deactivates the object. Both buttons call
 * Hide once Start has subscribed them. HideIfCurrent closes the dialog only if the caller's Guid
 * is still the one on show, so an older caller cannot close a newer notification.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Polyglot;
using UniRx;

public class NotificationDialog : MonoBehaviour
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button nextButton;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private LocalizedTextMeshProUGUI title;
    [SerializeField]
    private LocalizedTextMeshProUGUI message;
    [SerializeField]
    private GameObject interactionBlocker;

    private Action onClosed;

    /// <summary>
    /// new Guid() equals Guid.Empty and marks that nothing is showing. HideIfCurrent(Guid.Empty)
    /// therefore also matches in that state and runs Hide.
    /// </summary>
    private Guid currentNotificationId = new Guid();

    public Button CloseButton { get => closeButton; }
    public Button NextButton { get => nextButton; }

    // Start is called before the first frame update
    void Start() {
        Subscribe();
    }

    ///
    /// Show a notification with a real string and text
    ///
    public Guid Show(string titleText, string messageText, Action onClosed)
    {
        gameObject.SetActive(true);
        if (canvas != null) canvas.enabled = true;
        this.onClosed = onClosed;

        // Disabling the localized components before writing Text.text, and enabling them again in
        // the key overload, switches each label between literal text and key-driven text.
        title.enabled = false;
        message.enabled = false;

        title.Text.text = titleText;
        message.Text.text = messageText;

        // This overload always shows the next button and the blocker and leaves the close button
        // as it was. Unlike the key overload, it does not null-check interactionBlocker.
        nextButton.gameObject.SetActive(true);

        interactionBlocker.SetActive(true);

        return currentNotificationId = Guid.NewGuid();
    }

    ///
    /// Show a notification with a string key that has a translation and close button
    ///
    public Guid Show(string titleKey, string messageKey, bool allowClose = true, bool allowContinue = false, Action onClosed = null, bool isModal = true) {
        gameObject.SetActive(true);
        if (canvas != null) canvas.enabled = true;
        this.onClosed = onClosed;

        title.enabled = true;
        message.enabled = true;

        title.Key = titleKey;
        message.Key = messageKey;

        // A new showing replaces the previous onClosed without invoking it.
        closeButton.gameObject.SetActive(allowClose);
        nextButton.gameObject.SetActive(allowContinue);

        if (interactionBlocker) 
            interactionBlocker.SetActive(isModal);

        return currentNotificationId = Guid.NewGuid();
    }

    private void Subscribe() {
        closeButton.OnClickAsObservable().Subscribe(x => {
            Hide();
        }).AddTo(this);
        nextButton.OnClickAsObservable().Subscribe(x => {
            Hide();
        }).AddTo(this);
    }

    public void Hide() {
        if (canvas != null)
        {
            canvas.enabled = false;
        }
        // onClosed is kept after it runs, so calling Hide again without a new Show runs it again.
        onClosed?.Invoke();
        currentNotificationId = new Guid();
        gameObject.SetActive(false);
    }

    public bool HideIfCurrent(Guid guid)
    {
        if (currentNotificationId == guid)
        {
            Hide();
            return true;
        }
        return false;
    }
}
