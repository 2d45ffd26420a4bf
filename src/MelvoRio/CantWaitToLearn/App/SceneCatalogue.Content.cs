using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.Programme.Installer;
using MelvoRio.CantWaitToLearn.Samples.ContentChunkSample;
using UnityEngine.SceneManagement;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        static partial void RegisterContent()
        {
            // The programme scene is registered under SceneHelper.Programme, the sample under a
            // literal name.
            SceneManager.RegisterScene(SceneHelper.Programme, () =>
            {
                Context(typeof(ProgrammeSelectionInstaller));
                // The button prefab is an asset in the game, not a shown object.
                Root<ProgrammeView>().ProgrammeButtonPrefab.gameObject.SetActive(false);
                // The caregiver lock starts hidden, as in the registration and teacher search
                // scenes.
                Root<CaregiverLockView>().gameObject.SetActive(false);
            });
            SceneManager.RegisterScene("ContentChunkSample", () =>
            {
                Context(typeof(ContentChunksSampleInstaller));
                Root<ContentChunkSampleController>();
            });
        }
    }
}
