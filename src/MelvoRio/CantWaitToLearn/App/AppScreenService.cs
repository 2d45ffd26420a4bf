using UnityEngine;

namespace MelvoRio.CantWaitToLearn.App
{
    /// <summary>
    /// Keeps the device screen awake, e.g. during long downloads.
    /// </summary>
    public class AppScreenService
    {
        public void SetScreenNeverSleep(bool neverSleep)
        {
            Screen.sleepTimeout = neverSleep ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
        }
    }
}
