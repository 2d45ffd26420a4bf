/*
 * Writes text into TextMeshPro fields after Unicode normalization, either directly or by first
 * resolving a localization key.
 */
using ALVERIX.Utils;
using Polyglot;
using TMPro;
using UnityEngine;
using Zenject;

public class TextFieldSetter : MonoBehaviour
{
    [Inject]
    TextNormalizer textNormalizer;
    [Inject]
    MelvoRio.CantWaitToLearn.Localization.LocalizationProvider localizationProvider;

    public void SetText(TextMeshProUGUI textMeshProUGUI, string text)
    {
        // All text passes through the injected TextNormalizer, so composed and decomposed accented
        // input render alike.
        textMeshProUGUI.text = textNormalizer.NormalizeText(text);
    }

    public void SetKey(LocalizedTextMeshProUGUI localizedTextMeshProUGUI, string key)
    {
        var text = localizationProvider.GetText(key);
        // The localized component's GameObject must also carry a TextMeshProUGUI; otherwise
        // GetComponent returns null and SetText throws.
        var textMeshProUGUI = localizedTextMeshProUGUI.gameObject.GetComponent<TextMeshProUGUI>();
        SetText(textMeshProUGUI, text);
    }
}
