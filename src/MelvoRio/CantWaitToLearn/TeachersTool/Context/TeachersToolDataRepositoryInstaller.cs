/*
 * Binds ITeachersToolDataRepository to a single TeachersToolDataRepository instance, which is
 * created as soon as the container is built rather than on first request.
 */
using Zenject;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Context
{
    public class TeachersToolDataRepositoryInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<ITeachersToolDataRepository>().To<TeachersToolDataRepository>().AsSingle().NonLazy();
        }
    }
}
