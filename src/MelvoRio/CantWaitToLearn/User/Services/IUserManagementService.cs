using System;
using _UkraineMath.Scripts.Login.Model;
using _UkraineMath.Scripts.Remote.User;
using Cysharp.Threading.Tasks;

namespace MelvoRio.CantWaitToLearn.User.Services
{
    /// <summary>
    /// Checks account data against this device and the server, and creates local accounts.
    /// </summary>
    public interface IUserManagementService
    {
        UniTask<bool> IsEmailValid(string email);
        UniTask<bool> IsPasswordValid(LoginFormModel loginModel);
        UniTask<Guid> CreateLocalUserFromRemoteData(RemoteUserDTO userDTO, RemoteProfileDTO profileDto);
    }
}
