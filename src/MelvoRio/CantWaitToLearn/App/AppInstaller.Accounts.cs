using UnityEngine;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.Onboarding;

namespace MelvoRio.CantWaitToLearn.App
{
    public partial class AppInstaller
    {
        partial void InstallAccounts()
        {
            // The avatars every scene shows (AccountEntry keeps its own copy in its scene).
            var avatars = new GameObject(nameof(AvatarImageProvider)).AddComponent<AvatarImageProvider>();
            avatars.transform.SetParent(transform, false);
            SceneCatalogue.Avatars(avatars);
            Container.Bind<AvatarImageProvider>().FromInstance(avatars).AsSingle();

            // The parental gate for scenes with no installer of their own (ChooseContext); scenes that
            // bind one in their SceneContext use theirs.
            var caregiverLockView = new GameObject(nameof(CaregiverLockView)).AddComponent<CaregiverLockView>();
            caregiverLockView.transform.SetParent(transform, false);
            caregiverLockView.gameObject.SetActive(false);
            Container.Bind<CaregiverLockView>().FromInstance(caregiverLockView).AsSingle();
            Container.Bind<CaregiverLockController>().FromNewComponentOnNewGameObject().AsSingle();
        }
    }
}
