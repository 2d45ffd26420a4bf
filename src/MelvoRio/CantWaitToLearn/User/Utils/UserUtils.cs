using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;

namespace MelvoRio.CantWaitToLearn.User.Utils
{
    public static class UserUtils
    {
        /// <summary>
        /// The scene a flow falls back to: account creation when the device has no profile, else
        /// the account list.
        /// </summary>
        public static async UniTask LoadEntrySceneAsync(IUserDataProvider userDataProvider, ZenjectSceneLoader sceneLoader)
        {
            var profiles = await userDataProvider.GetAllProfiles();
            await sceneLoader.LoadSceneAsync(profiles.Count == 0 ? "ChooseContext" : "Accounts");
        }
    }
}
