using _UkraineMath.Scripts.Login.Context;
using _UkraineMath.Scripts.Login.Controller;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        private static void AccountsScene_Login()
        {
            // Same order as the other account scenes: the installer's context, then the
            // controller.
            Context(typeof(LoginInstaller));
            Inputs(Root<LoginController>());
        }
    }
}
