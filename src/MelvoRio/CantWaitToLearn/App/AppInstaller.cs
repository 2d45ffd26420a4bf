using Zenject;

namespace MelvoRio.CantWaitToLearn.App
{
    /// <summary>
    /// The project context's bindings that none of the game's other installers makes; each area
    /// adds its own in its part.
    /// </summary>
    public partial class AppInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            InstallFoundation();
            InstallContent();
            InstallUsers();
            InstallAccounts();
            InstallTeachersTool();
            InstallGameplay();
            InstallClassroom();
        }

        partial void InstallFoundation();
        partial void InstallContent();
        partial void InstallUsers();
        partial void InstallAccounts();
        partial void InstallTeachersTool();
        partial void InstallGameplay();
        partial void InstallClassroom();
    }
}
