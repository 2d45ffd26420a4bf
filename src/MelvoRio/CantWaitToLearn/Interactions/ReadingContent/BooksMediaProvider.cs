/*
 * Reads a picture file from the content library synchronously into a new texture and wraps it in a
 * centered, full-size sprite. The sprite is returned as an already completed UniTask, and a null
 * reference or a missing file yields null.
 */
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Content;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Interactions.ReadingContent
{
    /// <summary>
    /// The pictures of the books, from the content library; null when the file is missing.
    /// </summary>
    public class BooksMediaProvider
    {
        [Inject] protected PersistentContentService contentService;

        public UniTask<Sprite> GetBookImage(ImageReference image) => LoadSprite(image);

        protected UniTask<Sprite> LoadSprite(ImageReference image)
        {
            var path = image == null ? null : contentService.GetFullPath("content", image.Filename);
            if (path == null || !File.Exists(path)) return UniTask.FromResult<Sprite>(null);
            // LoadImage replaces the initial 2x2 size with the image's own dimensions.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(path));
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprite.name = image.Filename;
            return UniTask.FromResult(sprite);
        }
    }
}
