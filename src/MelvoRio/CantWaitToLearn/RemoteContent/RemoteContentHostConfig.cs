using UnityEngine;

namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    /// <summary>Paths on a programme's content host (Resources "RemoteContent/RemoteContentHostConfig").</summary>
    public class RemoteContentHostConfig : ScriptableObject
    {
        [SerializeField] private string assetsManifest = "assets.manifest";

        public string AssetsManifest => assetsManifest;
    }
}
