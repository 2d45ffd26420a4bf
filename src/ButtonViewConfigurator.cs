/*
 * Styles a button from its serialized settings when Start runs, and ExecuteInEditMode makes Start
 * also run in the editor. UpdateIconColors first picks the background sprite and the colours of
 * the background, text and icons from the outline and iconOnly flags. UpdateButtonBackground then
 * keeps the RGB chosen by the first step and replaces only the alpha. The order matters: running
 * the alpha step first would have its result overwritten by the colour step. All image and text
 * references must be assigned, because neither step checks them for null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[ExecuteInEditMode]
public class ButtonViewConfigurator : MonoBehaviour
{
    public enum Size { L, M, S, XS }
    public enum State { Active, Inactive }
    public enum IconType
    {
        ArrowBackIcon,
        ArrowIcon,
        CheckIcon,
        CloseIcon,
        DownloadIcon,
        DropdownIcon,
        HelpIcon,
        UserIcon,
        ReloadIcon,
        ExitIcon,
        AddIcon
    }





    [Header("Settings")]
    [SerializeField] private Size buttonSize;
    [SerializeField] private State buttonState;
    [SerializeField] private bool outline;
    [SerializeField] private bool iconOnly;
    [SerializeField] private bool showLeftIcon;
    [SerializeField] private bool showRightIcon;
    [SerializeField] private IconType selectedLeftIcon;
    [SerializeField] private IconType selectedRightIcon;
    [SerializeField] private bool showText;
    [SerializeField] private bool showButtonBackground = true;


    [Header("Components")]
    [SerializeField] private Button button;
    [SerializeField] private Sprite outlineSprite;
    [SerializeField] private Sprite backgroundSprite;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Image leftIcon;
    [SerializeField] private Image rightIcon;
    [SerializeField] private RectTransform rectTransform;
    [SerializeField] private TextMeshProUGUI buttonText;
    [SerializeField] private HorizontalLayoutGroup horizontalLayoutGroup;


    [Header("Background Sprites")]
    [SerializeField] private Sprite backgroundIconOnly;
    [SerializeField] private Sprite backgroundIconOnlyOutline;

    [Header("Icon Sprites")]
    [SerializeField] private List<Sprite> iconSprites;

    /// <summary>
    /// confirmColor fills the background of non-outlined buttons, and generalColor tints every
    /// element of outlined ones.
    /// </summary>
    [SerializeField] private Color confirmColor;
    [SerializeField] private Color generalColor;


    private void Start()
    {
        UpdateIconColors();
        UpdateButtonBackground();
    }

    private void UpdateIconColors()
    {

        // Outlined style: the sprite, text and both icons all take generalColor, and icon-only
        // buttons get their own outline sprite.
        if (outline)
        {

            backgroundImage.sprite = iconOnly ? backgroundIconOnlyOutline : outlineSprite;
            backgroundImage.color = generalColor;
            buttonText.color = generalColor;
            leftIcon.color = generalColor;
            rightIcon.color = generalColor;

        }
        else
        {

            // Filled style: the background takes confirmColor and the text and icons are set to
            // white.
            backgroundImage.sprite = iconOnly ? backgroundIconOnly : backgroundSprite;
            backgroundImage.color = confirmColor;
            buttonText.color = Color.white;
            leftIcon.color = Color.white;
            rightIcon.color = Color.white;

        }
    }

    /// <summary>
    /// Rebuilds the colour with the alpha set to 0 when the background is hidden and 1 otherwise,
    /// so any alpha stored in confirmColor or generalColor is overridden.
    /// </summary>
    private void UpdateButtonBackground()
    {
        if (!showButtonBackground)
        {
            backgroundImage.color = new Color(backgroundImage.color.r, backgroundImage.color.g, backgroundImage.color.b, 0);
        }
        else
        {
            backgroundImage.color = new Color(backgroundImage.color.r, backgroundImage.color.g, backgroundImage.color.b, 1);
        }
    }

}
