/*
 * Restyles a selectable button. When selected it uses selectedSprite with white text, and when
 * unselected it uses generalSprite with every text in generalColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class SelectableButtonWithText : SelectableButton
{
    [SerializeField] private Sprite generalSprite;
    [SerializeField] private Sprite selectedSprite;
    [SerializeField] private Image backgroundImage;
    [SerializeField] protected List<TextMeshProUGUI> texts;
    [SerializeField] private Color generalColor;

    /// <summary>
    /// The base call keeps isSelected in step. Because isSelected defaults to false, the base Awake
    /// applies the unselected style at startup.
    /// </summary>
    public override void SetSelected(bool selected)
    {
        base.SetSelected(selected);
        if (selected)
        {
            backgroundImage.sprite = selectedSprite;
            // Every entry in texts is recoloured, so the list must contain no null entries.
            texts.ForEach(t => t.color = Color.white);
        }
        else
        {
            backgroundImage.sprite = generalSprite;
            texts.ForEach(t => t.color = generalColor);
        }
    }
}
