/*
 * Holds the current programme's colours by ColorId. AddColors merges into the map, with later
 * entries replacing earlier ones of the same id, and Reset empties it when the programme changes.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.Programme.Provider;

namespace MelvoRio.CantWaitToLearn.Colors
{
    /// <summary>The current programme's named colours.</summary>
    public class RuntimeColorProvider : IProgrammeResettableProvider
    {
        private readonly Dictionary<string, ColorReference> colorsById = new Dictionary<string, ColorReference>();

        public UniTask AddColors(IEnumerable<ColorReference> colors)
        {
            // A null collection adds nothing. A repeated ColorId overwrites the earlier entry.
            foreach (var color in colors ?? new List<ColorReference>()) colorsById[color.ColorId] = color;
            return UniTask.CompletedTask;
        }

        /// <summary>Null for an unknown id.</summary>
        public ColorReference GetColorEntryById(string colorId)
        {
            // An unknown id leaves color at its default of null, which is returned.
            colorsById.TryGetValue(colorId, out var color);
            return color;
        }

        public UniTask Reset()
        {
            colorsById.Clear();
            return UniTask.CompletedTask;
        }
    }
}
