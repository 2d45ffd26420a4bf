using Cysharp.Threading.Tasks;
using System;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Services
{
    public class UserProfileService
    {
        [Inject]
        private IUserDataProvider userDataProvider;

        /// <summary>
        /// Loads the profile via GetUserProfile, which takes no guid, then saves it under the given
        /// guid.
        /// </summary>
        public async void UpdateUserProfileName(Guid userGuid, string name)
        {
            var userdata = await userDataProvider.GetUserProfile();
            userdata.PlayerName.Value = name;

            userDataProvider.SaveUserProfile(userGuid, userdata);
        }
    }
}
