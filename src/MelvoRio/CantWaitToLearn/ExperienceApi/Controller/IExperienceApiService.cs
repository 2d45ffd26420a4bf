/*
 * Async contract for Experience API data through the TinCan library. It covers setup, state and
 * agent profile saves, syncing the current user's profile, and saving statements for a given
 * programme, the current programme or no programme. Each statement method has an ignoreConsent
 * flag that defaults to false.
 */
using Cysharp.Threading.Tasks;
using TinCan;

namespace MelvoRio.CantWaitToLearn.ExperienceApi.Controller
{
    public interface IExperienceApiService
    {
        string AppApiEndpoint { get; set; }
        UniTask Initialize();
        UniTask SaveState(Agent agent, Activity activity, object data);
        UniTask SaveAgentProfile(Agent agent, object data);
        UniTask SyncCurrentUserProfile();
        UniTask SaveStatementForProgramme(string progammeId, Statement statement, bool ignoreConsent = false);
        UniTask SaveStatementForCurrentProgramme(Statement statement, bool ignoreConsent = false);
        UniTask SaveNonProgrammeStatement(Statement statement, bool ignoreConsent = false);
    }
}
