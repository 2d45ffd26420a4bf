using UnityEngine;
using Zenject;

namespace ALVERIX.Utils
{
    /// <summary>
    /// Lowers the frame rate while nothing is touched for a while, to save battery; any input
    /// restores the full rate. Disabled, it keeps the full rate.
    /// </summary>
    public class FrameThrottler : ITickable
    {
        private const int FullFrameRate = 60;
        private const int IdleFrameRate = 20;
        private const float IdleSeconds = 5f;

        private bool enabled = true;
        private float lastInputTime;

        public bool Enabled
        {
            get => enabled;
            set
            {
                enabled = value;
                lastInputTime = Time.realtimeSinceStartup;
                Application.targetFrameRate = FullFrameRate;
            }
        }

        public void Tick()
        {
            if (Input.anyKey || Input.touchCount > 0)
            {
                lastInputTime = Time.realtimeSinceStartup;
            }
            var idle = enabled && Time.realtimeSinceStartup - lastInputTime > IdleSeconds;
            Application.targetFrameRate = idle ? IdleFrameRate : FullFrameRate;
        }
    }
}
