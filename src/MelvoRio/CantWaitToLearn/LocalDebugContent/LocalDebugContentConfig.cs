using MelvoRio.CantWaitToLearn.Utils;

namespace MelvoRio.CantWaitToLearn.LocalDebugContent
{
    /// <summary>Whether the content is read from the local debug folder instead of the hosts (a player preference, off by default).</summary>
    public class LocalDebugContentConfig
    {
        public bool IsEnabled => PlayerPrefsUtils.GetBool(PlayerPrefBools.IsDebugLocalContentActivated, false);
    }
}
