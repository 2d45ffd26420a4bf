/*
 * Draws one axis label button at a given position with lesson or assessment artwork and active or
 * passive colours, and reports clicks with itself as the argument so the owner can read Index.
 * Init sets the visuals and clears the selection. SetSelected then only swaps the icon colour,
 * falling back to the active or passive colour fixed at the last Init.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HorizontalButton : MonoBehaviour
{
    [SerializeField] private Button button = null;
    [SerializeField] private TextMeshProUGUI label = null;
    [SerializeField] private RectTransform rect = null;

    [Header("Visual References")]
    [SerializeField] private Image imageIcon = null;
    [SerializeField] private Image imageOutline = null;
    [SerializeField] private Sprite assessmentIcon = null;
    [SerializeField] private Sprite lessonIcon = null;
    [SerializeField] private Sprite assessmentOutline = null;
    [SerializeField] private Sprite lessonOutline = null;

    [Header("Color Settings")]
    [SerializeField] private Color selectedColor;
    [SerializeField] private Color activeTextColor;
    [SerializeField] private Color passiveTextColor;
    [SerializeField] private Color activeIconColor;
    [SerializeField] private Color passiveIconColor;

    public int Index { get; private set; }
    private bool _isActive;
    public event Action<HorizontalButton> ButtonClicked;

    private void Start()
    {
        if (button != null)
        {
            // Clearing first leaves this handler as the only one, including over listeners set up
            // in the prefab.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnButtonClicked);
        }
    }

    public void Init(string text, Vector2 pos, int index, bool isActive)
    {
        if (label != null)
        {
            label.text = text;
        }

        rect.anchoredPosition = pos;
        Index = index;
        _isActive = isActive;
        SetVisual(text, isActive);
        SetSelected(false);
    }

    public void SetSelected(bool isSelected)
    {
        // The selected colour wins over the active or passive icon colour.
        imageIcon.color = isSelected ? selectedColor : _isActive ? activeIconColor : passiveIconColor;
    }

    private void SetVisual(string text, bool isActive)
    {
        // The assessment sprites are used when the label contains this exact character; any other
        // text gets the lesson sprites.
        bool hasT = text.Contains("Т");

        imageIcon.sprite = hasT ? assessmentIcon : lessonIcon;
        imageOutline.sprite = hasT ? assessmentOutline : lessonOutline;

        imageIcon.color = isActive ? activeIconColor : passiveIconColor;
        label.color = isActive ? activeTextColor : passiveTextColor;

        // The outline shows only on active buttons, those the axis controller marks as having a
        // non-zero value.
        imageOutline.enabled = isActive;
    }

    private void OnButtonClicked()
    {
        this.ButtonClicked?.Invoke(this);
    }
}
