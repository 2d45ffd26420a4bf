using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Content;

namespace MelvoRio.CantWaitToLearn.RemoteConfiguration
{
    /// <summary>
    /// The app's remote configuration (app-config.json): the minimum app version, where the app
    /// localization lives and the programmes with their content hosts.
    /// </summary>
    public class ALVERIXRemoteConfig
    {
        public string MinimumAppVersion { get; set; }
        public string StoreUrl { get; set; }
        public string RemoteContentHostAddress { get; set; }
        public string LocalizationFileAddress { get; set; }
        public List<ProgrammeConfig> Programmes { get; set; } = new List<ProgrammeConfig>();

        public class ProgrammeConfig
        {
            public string Id { get; set; }
            public string Label { get; set; }
            public string Course { get; set; }
            public string Gameworld { get; set; }
            public bool Enabled { get; set; }
            /// <summary>A semantic versioning range of the app versions that can play it, e.g. "&gt;=1.0.0 &lt;2.0.0".</summary>
            public string SupportedVersionRange { get; set; }
            public string RemoteContentHostAddress { get; set; }
            public string RemoteContentStreamingHostAddress { get; set; }
            public string UserProgressDataPostfix { get; set; }
            public VideoReference OnboardingVideo { get; set; }
            public List<FontReference> Fonts { get; set; } = new List<FontReference>();
            public List<ColorReference> Colors { get; set; } = new List<ColorReference>();
            public FontReference DefaultFont { get; set; }
            public string MoreInfoUrl { get; set; }
            public string PrivacyPolicyUrl { get; set; }
            public RemoteExperienceApiStoreConfig ExperienceApiConfig { get; set; }
        }

        /// <summary>The learning record store of a programme; its credentials may be encrypted properties.</summary>
        public class RemoteExperienceApiStoreConfig
        {
            public string Endpoint { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
        }
    }
}
