using MelvoRio.CantWaitToLearn.ChooseContext;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        private static void AccountsScene_ChooseContext()
        {
            // This scene's context is made with no installer at all.
            Context();
            Root<ChooseContextController>();
        }
    }
}
