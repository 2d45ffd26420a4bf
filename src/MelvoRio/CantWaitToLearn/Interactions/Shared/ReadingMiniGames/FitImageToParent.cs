/*
 * Resizes an image to the largest size that fits inside its parent while keeping the sprite's
 * aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.Interactions.Shared.ReadingMiniGames
{
    /// <summary>
    /// Sizes an image to fit inside its parent, keeping the sprite's proportions.
    /// </summary>
    public class FitImageToParent : MonoBehaviour
    {
        public void FitImage(RectTransform target)
        {
            var parent = target.parent as RectTransform;
            var sprite = target.GetComponent<Image>()?.sprite;
            if (parent == null || sprite == null || sprite.rect.height <= 0) return;
            var aspect = sprite.rect.width / sprite.rect.height;
            var size = parent.rect.size;
            // Example: a 2:1 sprite in a 300x300 parent is wider than the parent's 1:1 ratio, so
            // it is fitted to the parent's width and gets 300x150.
            target.sizeDelta = size.x / size.y > aspect ? new Vector2(size.y * aspect, size.y) : new Vector2(size.x, size.x / aspect);
        }
    }
}
