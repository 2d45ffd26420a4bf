/*
 * Base of an interaction's data: the id, type and lives fields come from JSON, while the reactive
 * state, the success flag and the mistake count exist only at run time. The virtual members give
 * defaults a subclass can override: one correct answer, the type as analytics id, and no extra
 * analytics data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UniRx;

namespace MelvoRio.CantWaitToLearn.Interactions.BaseInteraction
{
    /// <summary>
    /// An interaction's content config; its state is set by the interaction's controller while it runs.
    /// </summary>
    [Serializable]
    public class BaseInteractionData
    {
        public string InteractionId;
        public string InteractionType;
        public int TotalLives;

        [JsonIgnore] public ReactiveProperty<InteractionState> StateRX = new ReactiveProperty<InteractionState>();
        [JsonIgnore] public ReactiveProperty<bool> InstructionsCompleted = new ReactiveProperty<bool>();
        [JsonIgnore] public bool IsSuccess;
        [JsonIgnore] public int MistakesMade;

        public virtual int CountCorrectAnswers() => 1;
        public virtual string GetAnalyticsId() => InteractionType;
        public virtual Dictionary<string, object> GetAdditionalAnalyticsData() => new Dictionary<string, object>();
    }
}
