/*
 * Binds the gameplay services, the exercise launch factory and one IInteractionLauncher for each
 * interaction type.
 */
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Interactions;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Interactions.ReadingContent;
using MelvoRio.CantWaitToLearn.Interactions.RMG460;
using MelvoRio.CantWaitToLearn.Interactions.RMG611;
using MelvoRio.CantWaitToLearn.Interactions.RMG615;
using MelvoRio.CantWaitToLearn.Interactions.RMG640;
using MelvoRio.CantWaitToLearn.Interactions.RMGBook;
using MelvoRio.CantWaitToLearn.Interactions.SampleInteraction;
using MelvoRio.CantWaitToLearn.Score;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.Upgrades;

namespace MelvoRio.CantWaitToLearn.App
{
    public partial class AppInstaller
    {
        partial void InstallGameplay()
        {
            // The factory's Create takes three strings and a Lesson, in that order, and passes
            // them to a new ExerciseLaunchCommand.
            Container.BindFactory<string, string, string, Lesson, ExerciseLaunchCommand, ExerciseLaunchCommand.Factory>();
            Container.Bind<IScoreService>().To<ScoreService>().AsSingle();
            Container.Bind<HomeworkService>().AsSingle();
            Container.Bind<UpgradeInfoProvider>().AsSingle();
            Container.Bind<GameworldData>().AsSingle();
            // These two are components, so Zenject creates each on a new GameObject.
            Container.Bind<GlobalData>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<TextFieldSetter>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<TextNormalizer>().AsSingle();
            Container.Bind<EntryDataProvider>().AsSingle();
            Container.Bind<InteractionAudioHelper>().AsSingle();
            Container.Bind<AudioEntryPlayer>().AsSingle();
            // Six bindings share this interface, so consumers must inject them as a list.
            // Injecting a single IInteractionLauncher would fail as ambiguous, and adding a
            // launcher only takes one more line here.
            Container.Bind<IInteractionLauncher>().To<SampleInteractionLauncher>().AsSingle();
            Container.Bind<IInteractionLauncher>().To<RMG460InteractionLauncher>().AsSingle();
            Container.Bind<IInteractionLauncher>().To<RMGBookInteractionLauncher>().AsSingle();
            Container.Bind<IInteractionLauncher>().To<RMG611InteractionLauncher>().AsSingle();
            Container.Bind<IInteractionLauncher>().To<RMG615InteractionLauncher>().AsSingle();
            Container.Bind<IInteractionLauncher>().To<RMG640InteractionLauncher>().AsSingle();
            // Unlike the launchers, this is also bound to its own type and all its interfaces.
            Container.BindInterfacesAndSelfTo<BookContentProvider>().AsSingle();
        }
    }
}
