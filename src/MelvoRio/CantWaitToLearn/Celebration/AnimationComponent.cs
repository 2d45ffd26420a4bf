/*
 * Stores spritesheets by name. PlayAnimation selects one and records the start time, and Update
 * derives the frame to show from the elapsed time on each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.Celebration
{
    /// <summary>
    /// Plays frame animations made from spritesheets on the Image beside it.
    /// </summary>
    public class AnimationComponent : MonoBehaviour
    {
        [SerializeField] private Image image;

        private readonly Dictionary<string, SpritesheetData> animations = new Dictionary<string, SpritesheetData>();
        private SpritesheetData current;
        private bool loop;
        private float startTime;

        public string CurrentAnimation => current?.spritesheetId;

        public bool HasAnimation(string animationName) => animations.ContainsKey(animationName);

        public void CreateAnimation(string animationName, SpritesheetData data)
        {
            if (data != null) animations[animationName] = data;
        }

        public void PlayAnimation(string animationName, bool loop)
        {
            // On an unknown name, TryGetValue sets current to null. Update then stops changing the
            // sprite, and the last frame shown stays on the image.
            if (!animations.TryGetValue(animationName, out current)) return;
            this.loop = loop;
            startTime = Time.time;
        }

        private void Update()
        {
            if (current == null || current.spritesheets.Count == 0) return;
            // Elapsed time times frames per second, truncated. For example, 0.5 s at 12 fps gives
            // frame 6. Rates below 1 are treated as 1.
            var frame = (int)((Time.time - startTime) * Mathf.Max(1, current.framesPerSecond));
            var count = current.spritesheets.Count;
            // With 4 sprites, frame 6 wraps to sprite 2 when looping and is clamped to sprite 3,
            // the last one, when not looping.
            image.sprite = current.spritesheets[loop ? frame % count : Mathf.Min(frame, count - 1)];
        }
    }
}
