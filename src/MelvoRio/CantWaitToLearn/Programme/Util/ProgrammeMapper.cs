/*
 * Copies a programme entry of the remote config into the app's Programme model, property by
 * property. Enabled and SupportedVersionRange are not copied. Lists and reference values are
 * assigned, so the model shares them with the config rather than holding copies.
 */
using MelvoRio.CantWaitToLearn.RemoteConfiguration;

namespace MelvoRio.CantWaitToLearn.Programme.Util
{
    public static class ProgrammeMapper
    {
        public static Model.Programme ProgrammeFromConfig(ALVERIXRemoteConfig.ProgrammeConfig config)
        {
            // A null config throws NullReferenceException at the first property read.
            return new Model.Programme
            {
                Id = config.Id,
                Label = config.Label,
                Course = config.Course,
                Gameworld = config.Gameworld,
                RemoteContentHostAddress = config.RemoteContentHostAddress,
                RemoteContentStreamingHostAddress = config.RemoteContentStreamingHostAddress,
                UserProgressDataPostfix = config.UserProgressDataPostfix,
                OnboardingVideo = config.OnboardingVideo,
                Fonts = config.Fonts,
                Colors = config.Colors,
                DefaultFont = config.DefaultFont,
                MoreInfoUrl = config.MoreInfoUrl,
                PrivacyPolicyUrl = config.PrivacyPolicyUrl,
                ExperienceApiConfig = config.ExperienceApiConfig,
            };
        }
    }
}
