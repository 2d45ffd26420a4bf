/*
 * Holds the current programme's fonts by id and a default font that is set separately. Reset
 * clears both when the programme changes.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Programme.Provider;

namespace MelvoRio.CantWaitToLearn.Content
{
    /// <summary>The current programme's fonts (font files of the "fonts" library) and its default font.</summary>
    public class FontProvider : IProgrammeResettableProvider
    {
        private readonly Dictionary<string, FontReference> fontsById = new Dictionary<string, FontReference>();

        public FontReference DefaultFont { get; private set; }

        public UniTask AddFonts(IEnumerable<FontReference> fonts)
        {
            // A font without a FontId is keyed by its filename, so hash "f1" with ext ".ttf" gets
            // the key "f1.ttf". A repeated key overwrites the earlier font.
            foreach (var font in fonts ?? new List<FontReference>()) fontsById[font.FontId ?? font.Filename] = font;
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// The default is stored on its own and is not checked against the added fonts.
        /// </summary>
        public void SetDefaultFont(FontReference font)
        {
            DefaultFont = font;
        }

        public UniTask Reset()
        {
            fontsById.Clear();
            DefaultFont = null;
            return UniTask.CompletedTask;
        }
    }
}
