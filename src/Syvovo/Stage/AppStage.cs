using UnityEngine;

namespace Syvovo.Stage
{
    /// <summary>
    /// The stage this build runs in, read from the Resources asset "AppStage"; without one the
    /// stage is Development.
    /// </summary>
    public class AppStage : ScriptableObject
    {
        public enum Environment
        {
            Development,
            Staging,
            Production
        }

        private const string ResourcePath = "AppStage";

        [SerializeField] private Environment stage = Environment.Development;

        public Environment Stage => stage;

        public static AppStage GetAppStage()
        {
            return Resources.Load<AppStage>(ResourcePath) ?? CreateInstance<AppStage>();
        }
    }
}
