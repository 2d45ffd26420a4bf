/*
 * Plain configuration record for one programme: Id and Label, course, gameworld scene name, remote
 * content hosts, progress data postfix, onboarding video, font and colour references, info links
 * and an experience API store config. It holds no logic.
 */
using UnityEngine;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.RemoteConfiguration;

namespace MelvoRio.CantWaitToLearn.Programme.Model
{
    public class Programme
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string Course { get; set; }
        public string Gameworld { get; set; }

        public string RemoteContentHostAddress { get; set; }
        public string RemoteContentStreamingHostAddress { get; set; }
        public string UserProgressDataPostfix { get; set; }

        public VideoReference OnboardingVideo { get; set; }

        public System.Collections.Generic.List<FontReference> Fonts { get; set; }
        public System.Collections.Generic.List<ColorReference> Colors { get; set; }

        public FontReference DefaultFont { get; set; }

        public string MoreInfoUrl { get; set; }
        public string PrivacyPolicyUrl { get; set; }

        public ALVERIXRemoteConfig.RemoteExperienceApiStoreConfig ExperienceApiConfig { get; set; }

    }
}
