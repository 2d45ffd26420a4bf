/*
 * Lays out textures into atlas page manifests for a given atlas size and padding.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Syvovo.RuntimeAtlas
{
    public interface IAtlasLayoutStrategy
    {
        IEnumerable<AtlasManifest> GenerateAtlasPagesManifests(IEnumerable<Texture2D> textures, int atlasSize, int atlasPadding);
    }
}
