using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Content;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Helper
{
    /// <summary>
    /// Base of the providers of content images: image files are read from the "images" library
    /// by file name; the textures made are kept by key until cleared.
    /// </summary>
    public class ImageProvider : MonoBehaviour
    {
        public const string ImagesLibrary = "images";

        [Inject] protected PersistentContentService contentService;

        private readonly Dictionary<string, List<Texture2D>> texturesByKey = new Dictionary<string, List<Texture2D>>();

        /// <summary>Null when the file is not in the content.</summary>
        public async UniTask<Sprite> GetSprite(string fileName, string key)
        {
            var path = string.IsNullOrEmpty(fileName) ? null : contentService.GetFullPath(ImagesLibrary, fileName);
            if (path == null || !File.Exists(path)) return null;
            var bytes = await File.ReadAllBytesAsync(path);
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            if (!texturesByKey.TryGetValue(key ?? "", out var textures)) texturesByKey[key ?? ""] = textures = new List<Texture2D>();
            textures.Add(texture);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        public void ClearUnmanagedTextures()
        {
            foreach (var key in new List<string>(texturesByKey.Keys)) ClearUnmanagedTextures(key);
        }

        protected void ClearUnmanagedTextures(string key)
        {
            if (!texturesByKey.TryGetValue(key, out var textures)) return;
            foreach (var texture in textures) Destroy(texture);
            texturesByKey.Remove(key);
        }
    }
}
