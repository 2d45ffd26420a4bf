/*
 * Converts strings to Unicode Normalization Form C, so "e" followed by a combining acute accent
 * becomes the single character "é".
 */
using System.Text;
using UnityEngine;

public class TextNormalizer
{
    public string NormalizeText(string input)
    {
        string output = input.Normalize(NormalizationForm.FormC);
        return output;
    }
}
