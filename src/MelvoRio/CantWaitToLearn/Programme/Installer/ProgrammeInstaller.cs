/*
 * Zenject installer that binds one shared ProgrammeLibrary and factories for the three programme
 * commands, so each Create yields a newly injected command.
 */
using MelvoRio.CantWaitToLearn.Programme.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Programme.Installer
{
    public class ProgrammeInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            BindProgrammes();
            BindCommands();
        }

        private void BindProgrammes()
        {
            Container.Bind<ProgrammeLibrary>().AsSingle();
        }

        private void BindCommands()
        {
            Container.BindFactory<Model.Programme, RequestProgrammeChangeCommand, RequestProgrammeChangeCommand.Factory>().AsSingle();
            // The string parameter is the programme Id passed to the command's constructor.
            Container.BindFactory<string, ChangeProgrammeCommand, ChangeProgrammeCommand.Factory>().AsSingle();
            Container.BindFactory<ResetCurrentProgrammeContentCommand, ResetCurrentProgrammeContentCommand.Factory>().AsSingle();
        }
    }
}
