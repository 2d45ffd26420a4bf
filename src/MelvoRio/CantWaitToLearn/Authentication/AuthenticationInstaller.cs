using MelvoRio.CantWaitToLearn.Utils;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Authentication
{
	public class AuthenticationInstaller : MonoInstaller
	{
		/// <summary>
		/// Installs Zenject bindings for Google authentication controllers.
		/// </summary>
		public override void InstallBindings()
		{
			// The false argument is passed through to the shared binding setup.
			GoogleAuthenticationBindingsInstaller.InstallGoogleAuthenticationBindings(Container, false);
		}
	}
}
