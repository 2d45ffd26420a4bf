/*
 * Experience API settings: debug endpoint, override flags, programme id tracking, and retry count
 * and interval.
 */
namespace MelvoRio.CantWaitToLearn.ExperienceApi.Model
{
    public interface IExperienceApiConfig
    {
        string DebugApiEndpoint { get; }
        bool OverrideApiEndpoint { get; }
        bool OverrideStatementTrackingConfig { get; }
        bool TrackProgrammeIdInExtensions { get; }
        int RetryTimes { get; }
        int RetryInterval { get; }
    }
}
