/*
 * Download policy with fixed values: offline, Wi-Fi-only streaming, or Wi-Fi and cellular.
 */
namespace MelvoRio.CantWaitToLearn.DownloadMode
{
    public enum DownloadMode
    {
        Offline = 1,
        StreamingWifiOnly = 2,
        StreamingWifiAndCellular = 3
    }
}
