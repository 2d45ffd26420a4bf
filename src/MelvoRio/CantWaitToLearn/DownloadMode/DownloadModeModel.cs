using UnityEngine;

namespace MelvoRio.CantWaitToLearn.DownloadMode
{
    /// <summary>
    /// The player's choice of how content arrives (a player preference; Offline until chosen):
    /// Offline downloads everything, the streaming modes leave streamable packages on the host.
    /// </summary>
    public class DownloadModeModel
    {
        private const string PrefKey = "DownloadMode";

        public DownloadMode DownloadMode
        {
            get
            {
                var mode = (DownloadMode)PlayerPrefs.GetInt(PrefKey, (int)DownloadMode.Offline);
                return System.Enum.IsDefined(typeof(DownloadMode), mode) ? mode : DownloadMode.Offline;
            }
            set
            {
                PlayerPrefs.SetInt(PrefKey, (int)value);
                PlayerPrefs.Save();
            }
        }

        public bool PreferStreaming => DownloadMode != DownloadMode.Offline;
    }
}
