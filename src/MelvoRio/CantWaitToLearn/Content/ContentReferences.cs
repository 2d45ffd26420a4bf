/*
 * Serializable reference types for the content JSON. Media references give their library filename
 * as hash followed by ext, with no dot added, so hash "ab12" and ext ".png" give "ab12.png".
 */
using System;

namespace MelvoRio.CantWaitToLearn.Content
{
    /// <summary>Media are files in the content library named by their content hash and extension.</summary>
    [Serializable]
    public class AudioReference
    {
        public string hash;
        public string ext;
        public string Filename => hash + ext;
    }

    [Serializable]
    public class ImageReference
    {
        public string hash;
        public string ext;
        public string Filename => hash + ext;
    }

    [Serializable]
    public class VideoReference
    {
        public string hash;
        public string ext;
        public string Filename => hash + ext;
    }

    [Serializable]
    public class FontReference
    {
        public string FontId { get; set; }
        public string hash;
        public string ext;
        public string Filename => hash + ext;
    }

    /// <summary>A named colour of the programme, as "#RRGGBB" or "#RRGGBBAA".</summary>
    [Serializable]
    public class ColorReference
    {
        public string ColorId { get; set; }
        public string Hex { get; set; }

        public UnityEngine.Color GetColor()
        {
            var hex = (Hex ?? "").TrimStart('#');
            // Channel i reads hex characters 2i and 2i+1 and falls back when the string is too
            // short. "#FF8000" gives red 1, green 128/255 and blue 0, and alpha falls back to 1.
            // Non-hex characters make Convert.ToInt32 throw a FormatException.
            float Channel(int i, float fallback) => hex.Length >= i * 2 + 2 ? Convert.ToInt32(hex.Substring(i * 2, 2), 16) / 255f : fallback;
            return new UnityEngine.Color(Channel(0, 0f), Channel(1, 0f), Channel(2, 0f), Channel(3, 1f));
        }
    }

    [Serializable]
    public class InteractionReference
    {
        public string InteractionId { get; set; }
    }
}
