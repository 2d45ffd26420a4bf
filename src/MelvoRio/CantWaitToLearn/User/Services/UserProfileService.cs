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
        /// Loads the profile with the given guid, then saves it under the same
        /// guid.
        /// </summary>
        public async void UpdateUserProfileName(Guid userGuid, string name)
        {
            var userdata = userDataProvider.GetUserProfileByPlayerGuid(userGuid);
            userdata.PlayerName.Value = name;

            userDataProvider.SaveUserProfile(userGuid, userdata);
        }
    }
}
