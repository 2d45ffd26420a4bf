/*
 * Registers the remote-access services in the Zenject container: an HTTP client built with the
 * endpoint from FeatureFlags, and two repositories bound as single instances.
 */
using Zenject;

using MelvoRio.CantWaitToLearn.BuildPipeline;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.User.Providers;
using _UkraineMath.Scripts.ThirdPartyServices.RestSharpHttpClient;

public class RemoteInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        // FeatureFlags must already be bound, because it is resolved while these bindings are
        // installed.
        var flags = Container.Resolve<FeatureFlags>();
        // NonLazy creates the client when the container is built rather than on first use.
        Container.Bind<IHttpClient>().To<HttpSharpHttpClient>().AsSingle().WithArguments(flags.EndpointUrl).NonLazy();
        Container.BindInterfacesAndSelfTo<RemoteRepository>().AsSingle();
        Container.BindInterfacesAndSelfTo<TeacherToolStudentDataRepository>().AsSingle();
    }
}
