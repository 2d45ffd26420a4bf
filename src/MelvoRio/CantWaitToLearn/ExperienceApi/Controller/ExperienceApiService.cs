/*
 * Builds xAPI statements and sends them over HTTP to learning record stores, together with
 * activity state and agent profile documents. Each send picks a store: a programme's own endpoint
 * and basic credentials, the app-wide AppApiEndpoint when no programme applies, or the debug
 * endpoint whenever the config overrides it. Statements are dropped unless the actor's profile has
 * consent, and a failed request is retried up to the configured count, then logged and dropped.
 * While Initialize's listeners are registered, lesson and grade start events become 'attempted'
 * statements.
 */
using System;
using System.Linq;
using System.Text;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Syvovo.Events;
using TinCan;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using MelvoRio.CantWaitToLearn.BuildPipeline;
using MelvoRio.CantWaitToLearn.ExperienceApi.Events;
using MelvoRio.CantWaitToLearn.ExperienceApi.Model;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Context = TinCan.Context;

namespace MelvoRio.CantWaitToLearn.ExperienceApi.Controller
{
    /// <summary>
    /// Sends xAPI statements, states and agent profiles to the learning record store of the
    /// programme they belong to (or the debug store when the config overrides it). Statements about
    /// a player are sent only with that player's data-collection consent unless told otherwise.
    /// </summary>
    public class ExperienceApiService : IExperienceApiService, IDisposable
    {
        /// <summary>
        /// Sent as the X-Experience-API-Version header on each request.
        /// </summary>
        private const string XApiVersion = "1.0.3";
        private const string VerbAttempted = "http://adlnet.gov/expapi/verbs/attempted";

        [Inject] private readonly IExperienceApiConfig config;
        [Inject] private readonly IEventDispatcher eventDispatcher;
        [Inject] private readonly ProgrammeLibrary programmeLibrary;
        [Inject] private readonly IUserService userService;
        [Inject] private readonly IUserDataProvider userDataProvider;
        [Inject] private readonly FeatureFlags featureFlags;

        /// <summary>The store for statements that belong to no programme, states and agent profiles.</summary>
        public string AppApiEndpoint { get; set; }

        /// <summary>The app's home, base of its account names and activity ids.</summary>
        private string AppHome => featureFlags.EndpointUrl.TrimEnd('/') + "/";

        public UniTask Initialize()
        {
            // The ??= keeps a value already set, for example by a caller. Otherwise it takes the
            // debug endpoint, or the first programme endpoint that is not empty, and stays null
            // when no programme has one.
            AppApiEndpoint ??= config.OverrideApiEndpoint
                ? config.DebugApiEndpoint
                : programmeLibrary.Programmes.Select(p => p.ExperienceApiConfig?.Endpoint).FirstOrDefault(e => !string.IsNullOrEmpty(e));

            // Dispose removes exactly these two listeners.
            eventDispatcher.AddEventListener<LearnerStartedLessonEvent>(OnLearnerStartedLesson);
            eventDispatcher.AddEventListener<LearnerStartedGradeEvent>(OnLearnerStartedGrade);
            return UniTask.CompletedTask;
        }

        public void Dispose()
        {
            eventDispatcher.RemoveEventListener<LearnerStartedLessonEvent>(OnLearnerStartedLesson);
            eventDispatcher.RemoveEventListener<LearnerStartedGradeEvent>(OnLearnerStartedGrade);
        }

        public async UniTask SaveState(Agent agent, Activity activity, object data)
        {
            // State and profile documents go to AppApiEndpoint with no Authorization header, since
            // StoreFor(null) has no programme config to read a username from; no consent check
            // applies to them.
            await Send("PUT", Url(AppApiEndpoint, "activities/state",
                ("activityId", activity.id), ("agent", agent.ToJSON()), ("stateId", "state")), JsonConvert.SerializeObject(data), StoreFor(null));
        }

        public async UniTask SaveAgentProfile(Agent agent, object data)
        {
            await Send("PUT", Url(AppApiEndpoint, "agents/profile",
                ("agent", agent.ToJSON()), ("profileId", "profile")), JsonConvert.SerializeObject(data), StoreFor(null));
        }

        public async UniTask SyncCurrentUserProfile()
        {
            var profile = userService.Profile;
            // Nothing is sent when there is no current profile or that profile has not given
            // consent.
            if (profile == null || !profile.PlayerConsentPrefs.Value) return;

            // The agent is an account named by the player's GUID under AppHome, the same form
            // NewStatement uses for statement actors.
            await SaveAgentProfile(AgentFor(profile.PlayerGuid.Value), new
            {
                PlayerType = profile.PlayerType.Value.ToString(),
                PlayerAge = profile.PlayerAge.Value,
                PlayerGender = profile.PlayerGender.Value
            });
        }

        public async UniTask SaveStatementForProgramme(string progammeId, Statement statement, bool ignoreConsent = false)
        {
            var programme = programmeLibrary.GetProgrammeById(progammeId);
            // With TrackProgrammeIdInExtensions set, the programme id is added as a context
            // extension; the context and extensions objects are created only when missing, so
            // existing ones are kept.
            if (programme != null && config.TrackProgrammeIdInExtensions)
            {
                statement.context ??= new Context();
                statement.context.extensions ??= new Extensions();
                statement.context.extensions.Add(AppHome + "extensions/programme-id", programme.Id);
            }
            // An unknown or null id gives a null programme, so StoreFor falls back to the app-wide
            // endpoint.
            await SaveStatement(statement, ignoreConsent, StoreFor(programme));
        }

        public async UniTask SaveStatementForCurrentProgramme(Statement statement, bool ignoreConsent = false)
        {
            await SaveStatementForProgramme(programmeLibrary.CurrentProgramme?.Id, statement, ignoreConsent);
        }

        public async UniTask SaveNonProgrammeStatement(Statement statement, bool ignoreConsent = false)
        {
            await SaveStatement(statement, ignoreConsent, StoreFor(null));
        }

        private void OnLearnerStartedLesson(LearnerStartedLessonEvent evt)
        {
            var profile = userService.Profile;
            if (profile == null) return;

            var programmeId = programmeLibrary.CurrentProgramme?.Id;
            // The activity id nests the path: ids p1, g2, b3 and l4 give AppHome +
            // activities/programmes/p1/grades/g2/buildings/b3/lessons/l4. A missing current
            // programme leaves that segment empty.
            var statement = NewStatement(profile.PlayerGuid.Value, VerbAttempted, "attempted",
                $"programmes/{programmeId}/grades/{evt.GradeId}/buildings/{evt.BuildingId}/lessons/{evt.LessonId}",
                "http://adlnet.gov/expapi/activities/lesson", evt.LessonId);
            statement.context = new Context { extensions = new Extensions() };
            statement.context.extensions.Add(AppHome + "extensions/lesson-type", evt.LessonType.ToString());
            // Not awaited; Send catches request failures itself and only logs them.
            SaveStatementForCurrentProgramme(statement).Forget();
        }

        private void OnLearnerStartedGrade(LearnerStartedGradeEvent evt)
        {
            var statement = NewStatement(evt.PlayerGuid, VerbAttempted, "attempted",
                $"programmes/{evt.Programme.Id}/grades/{evt.GradeId}", "http://adlnet.gov/expapi/activities/module", evt.GradeId);
            SaveStatementForProgramme(evt.Programme.Id, statement).Forget();
        }

        private Statement NewStatement(Guid playerGuid, string verbId, string verbName, string activityPath, string activityType, string activityName)
        {
            var display = new LanguageMap();
            display.Add("en-US", verbName);
            var name = new LanguageMap();
            name.Add("en-US", activityName);
            return new Statement
            {
                actor = AgentFor(playerGuid),
                verb = new Verb(verbId) { display = display },
                target = new Activity
                {
                    id = AppHome + "activities/" + activityPath,
                    definition = new ActivityDefinition { type = new Uri(activityType), name = name }
                }
            };
        }

        private Agent AgentFor(Guid playerGuid)
        {
            return new Agent { account = new AgentAccount(new Uri(AppHome), playerGuid.ToString()) };
        }

        private async UniTask SaveStatement(Statement statement, bool ignoreConsent, (string endpoint, string authorization) store)
        {
            if (!ignoreConsent && !HasConsent(statement.actor)) return;

            // Id and timestamp are filled only when unset, so a caller's values are kept and every
            // retry posts the same id.
            statement.id ??= Guid.NewGuid();
            statement.timestamp ??= DateTime.UtcNow;
            await Send("POST", Url(store.endpoint, "statements"), statement.ToJSON(), store);
        }

        private bool HasConsent(Agent actor)
        {
            // The actor's account name must parse as a GUID; any other actor, including one with
            // no account, fails the check.
            if (actor?.account == null || !Guid.TryParse(actor.account.name, out var playerGuid)) return false;
            var profile = userDataProvider.GetUserProfileByPlayerGuid(playerGuid);
            return profile != null && profile.PlayerConsentPrefs.Value;
        }

        private (string endpoint, string authorization) StoreFor(Programme.Model.Programme programme)
        {
            var store = programme?.ExperienceApiConfig;
            // The override wins for every store. Otherwise a programme uses its own endpoint,
            // which is null if its config has none, and no programme means AppApiEndpoint.
            var endpoint = config.OverrideApiEndpoint ? config.DebugApiEndpoint : (programme != null ? store?.Endpoint : AppApiEndpoint);
            // Credentials come only from the programme's config: username u and password p give
            // 'Basic ' plus the base64 of 'u:p'.
            var authorization = string.IsNullOrEmpty(store?.Username)
                ? null
                : "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(store.Username + ":" + store.Password));
            return (endpoint, authorization);
        }

        private static string Url(string endpoint, string resource, params (string key, string value)[] query)
        {
            // A null or empty endpoint gives a null URL, which Send treats as no store configured.
            if (string.IsNullOrEmpty(endpoint)) return null;
            // Query values are escaped and null ones are sent empty. Endpoint 'h/' with resource
            // 'statements' and no query gives 'h/statements', and with stateId=state it gives
            // 'h/statements?stateId=state'.
            return endpoint.TrimEnd('/') + "/" + resource
                   + (query.Length == 0 ? "" : "?" + string.Join("&", query.Select(q => q.key + "=" + Uri.EscapeDataString(q.value ?? ""))));
        }

        private async UniTask Send(string method, string url, string body, (string endpoint, string authorization) store)
        {
            if (url == null)
            {
                Debug.LogWarning($"[{GetType().Name}] No learning record store is configured; the {method} was not sent.");
                return;
            }

            // The attempt count starts at 0, so RetryTimes 2 allows up to three requests, with
            // RetryInterval between them, before the warning is logged and the method returns.
            for (var attempt = 0; ; attempt++)
            {
                // A new request is built for each attempt, since a UnityWebRequest can be sent
                // only once.
                var request = new UnityWebRequest(url, method, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)));
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("X-Experience-API-Version", XApiVersion);
                if (store.authorization != null) request.SetRequestHeader("Authorization", store.authorization);
                try
                {
                    await request.SendWebRequest().ToUniTask();
                    return;
                }
                catch (UnityWebRequestException e)
                {
                    if (attempt >= config.RetryTimes)
                    {
                        Debug.LogWarning($"[{GetType().Name}] {method} {url} failed: {e.Message}");
                        return;
                    }
                }
                await UniTask.Delay(config.RetryInterval);
            }
        }
    }
}
