using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.Startup;
using UnityEngine.SceneManagement;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        static partial void RegisterFoundation()
        {
            SceneManager.RegisterScene("Startup", () =>
            {
                Context(typeof(StartupInstaller));
                Root<StartupView>();
                CaregiverLock();
                Root<StartupController>();
            });
        }

        /// <summary>
        /// Adds the parental gate's view, inactive until the gate is needed, as scenes hold it.
        /// </summary>
        public static CaregiverLockView CaregiverLock()
        {
            var view = Root<CaregiverLockView>();
            view.gameObject.SetActive(false);
            return view;
        }
    }
}
