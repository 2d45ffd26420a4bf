using System;
using System.Collections.Generic;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;

namespace MelvoRio.CantWaitToLearn.UserSelection
{
    /// <summary>
    /// The account picker: one card per profile, a new-account button and a back button.
    /// </summary>
    public interface IUserSelectionView
    {
        Button BackButton { get; }
        Action<Guid> OnAccount { get; set; }
        Action OnNewAccount { get; set; }
        void Initialize(Dictionary<Guid, UserProfileData> profiles);
        void ShowAvatarSelection(Guid id, IUserDataProvider userDataProvider, IUserService userService);
    }
}
