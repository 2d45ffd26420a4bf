using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Utils
{
    public static class ImageLoadUtils
    {
        /// <summary>
        /// Frees the textures that were loaded at run time and are no longer referenced.
        /// </summary>
        public static void ClearUnmanagedTextures()
        {
            Resources.UnloadUnusedAssets();
        }
    }
}
