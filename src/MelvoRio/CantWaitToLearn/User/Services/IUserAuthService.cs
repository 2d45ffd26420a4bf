using System;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.User.Models;

namespace MelvoRio.CantWaitToLearn.User.Services
{
    public interface IUserAuthService
    {
        /// <summary>
        /// Makes the stored profile with this guid the signed-in user of IUserService.
        /// </summary>
        UniTask<UserProfileData> Login(Guid playerGuid);
    }
}
