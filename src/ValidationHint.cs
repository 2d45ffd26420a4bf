/*
 * Two-line hint whose header and subheader texts are set by callers. It hides itself in Start, and
 * it is shown or hidden by switching its GameObject's active state, with each change logged.
 */
using UnityEngine;
using TMPro;
using MelvoRio.CantWaitToLearn.UI;

public class ValidationHint : MonoBehaviour
{
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI SubHeaderText;

    public void Start()
    {
        Hide();
    }

    public void SetHeaderText(string text)
    {
        HeaderText.text = text;
    }

    public void SetSubHeaderText(string text)
    {
        SubHeaderText.text = text;
    }

    public void Show()
    {
        Debug.Log("Show ValidationHint:" + gameObject.name);
        gameObject.SetActive(true);
        Debug.Log("Show ValidationHint:" + gameObject.activeSelf);
    }

    public void Hide()
    {
        Debug.Log("Hide ValidationHint:" + gameObject.name);
        gameObject.SetActive(false);
    }
}
