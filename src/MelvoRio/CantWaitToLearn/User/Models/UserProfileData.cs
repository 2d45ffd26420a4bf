/*
 * Holds one user's profile as UniRx reactive properties, so code can subscribe to each field. It
 * also inherits a version counter and a remote-save flag from UserData. ObserveAnyChange merges
 * the change streams of a subset of these properties into one stream that hands back the whole
 * object. UserInfo is a separate serializable record of an account's UUID, role and timestamps.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using _UkraineMath.Scripts.Registration.Model;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Authentication.Data;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Misc;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.Utils;
using Observable = UniRx.Observable;

namespace MelvoRio.CantWaitToLearn.User.Models
{
    public class UserProfileData : UserData
    {
        public ReactiveProperty<string> PlayerName { get; set; } = new ReactiveProperty<string>();
        public ReactiveProperty<string> PlayerPassword { get; set; } = new ReactiveProperty<string>();
        public ReactiveProperty<UserType> PlayerType { get; set; } = new ReactiveProperty<UserType>();
        public ReactiveProperty<int> PlayerGroup { get; set; } = new ReactiveProperty<int>();
        public ReactiveProperty<bool> PlayerConsentPrefs { get; set; } = new ReactiveProperty<bool>();
        public ReactiveProperty<int> PlayerAge { get; set; } = new ReactiveProperty<int>();
        public ReactiveProperty<int> PlayerYearOfBirth { get; set; } = new ReactiveProperty<int>();
        public ReactiveProperty<string> PlayerGender { get; set; } = new ReactiveProperty<string>();
        public ReactiveProperty<string> PlayerMail { get; set; } = new ReactiveProperty<string>();
        public ReactiveProperty<string> PlayerAvatarId { get; set; } = new ReactiveProperty<string>();
        public ReactiveDictionary<string, bool> PlayerMailPrefs { get; set; } = new ReactiveDictionary<string, bool>();
        /// <summary>
        /// Each new instance is seeded with a fresh random Guid, so two instances never share an id
        /// unless one is later assigned.
        /// </summary>
        public ReactiveProperty<Guid> PlayerGuid { get; set; } = new ReactiveProperty<Guid>(Guid.NewGuid());
        public ReactiveProperty<string> ExternalServiceId { get; set; } = new ReactiveProperty<string>();
        public ReactiveProperty<PlayingPlace> PlayerPlayingPlace { get; set; } = new ReactiveProperty<PlayingPlace>();
        public ReactiveProperty<string> PlayerCode { get; set; } = new ReactiveProperty<string>();
        /// <summary>
        /// Starts as an empty list rather than null. Adding to or removing from the list in place
        /// does not set the property's value, so a ReactiveProperty raises no change for it; only
        /// assigning a new list does.
        /// </summary>
        public ReactiveProperty<List<ProgrammeEnrollment>> Enrollments {
            get; set;
        } = new ReactiveProperty<List<ProgrammeEnrollment>>(new List<ProgrammeEnrollment>());

        /// <summary>
        /// Derived from PlayerType, so it is left out of JSON; it is false when PlayerType is null.
        /// </summary>
        [JsonIgnore]
        public bool IsTeacher => PlayerType?.Value == UserType.Teacher;

        /// <summary>
        /// Every emission is this same object, so subscribers learn that something changed but not
        /// which field. PlayerPassword, PlayerType, ExternalServiceId, PlayerPlayingPlace and
        /// PlayerCode are not merged in, so their changes never reach this stream.
        /// </summary>
        public IObservable<UserProfileData> ObserveAnyChange() =>
            Observable.Merge(
                    PlayerName.ObserveAnyChange(),
                    PlayerMail.ObserveAnyChange(),
                    PlayerMailPrefs.ObserveAnyChange(),
                    PlayerGroup.ObserveAnyChange(),
                    PlayerYearOfBirth.ObserveAnyChange(),
                    PlayerGuid.ObserveAnyChange(),
                    PlayerAge.ObserveAnyChange(),
                    PlayerConsentPrefs.ObserveAnyChange(),
                    PlayerGender.ObserveAnyChange(),
                    PlayerAvatarId.ObserveAnyChange(),
                    Enrollments.ObserveAnyChange()
            )
            .Select(_ => this);
    }

    [Serializable]
    public class UserInfo 
    {
        public Guid UUID;
        public string Role;
        public long LastEnterTime;
        public long CreatedAt;
        public long UpdatedAt;
    }
}
