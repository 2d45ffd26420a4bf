using System.Collections.Generic;
using Cdm.Authentication.Clients;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.BuildPipeline;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Authentication
{
	/// <summary>
	/// Shared base for platform sign-in controllers: scopes, client ID and redirect URI come from
	/// the injected FeatureFlags.
	/// </summary>
	public abstract class AbstractGoogleAuthenticationController : IInitializable
	{
		/// <summary>
		/// Gets the required scopes for Google Classroom API access.
		/// </summary>
		protected readonly List<string> requiredScopes = new List<string>
		{
			"https://www.googleapis.com/auth/userinfo.email",
			"https://www.googleapis.com/auth/userinfo.profile",
		};

		/// <summary>
		/// Injected before Initialize runs, so the properties below are safe to read from
		/// Initialize.
		/// </summary>
		[Inject]
		protected FeatureFlags featureFlags;
		
		/// <summary>
		/// Gets the client ID from <see cref="FeatureFlags"/>.
		/// </summary>
		protected string ClientId => featureFlags.GoogleOauthClientId;

		/// <summary>
		/// Gets the redirect URI from <see cref="FeatureFlags"/>.
		/// </summary>
		protected string RedirectUri => featureFlags.GoogleOauthRedirectUri;
		
		/// <summary>
		/// Gets the concatenated scope string from required scopes.
		/// </summary>
		protected string Scope => string.Join(" ", requiredScopes);
		
		/// <summary>
		/// Authenticates the user and returns their Google user information.
		/// Subclasses must implement this method with their specific authentication logic.
		/// </summary>
		/// <returns>A <see cref="UniTask{GoogleUserInfo}"/> containing the authenticated user's information, or null if authentication fails.</returns>
		public abstract UniTask<GoogleUserInfo> Authenticate();

		/// <summary>
		/// Explicit implementation keeps the Zenject entry point off the public surface and routes
		/// it to the overridable Initialize.
		/// </summary>
		void IInitializable.Initialize()
		{
			Initialize();
		}
		
		/// <summary>
		/// Initializes the authentication controller. Override in subclasses to add custom initialization.
		/// This method is called by Zenject after all dependencies are resolved.
		/// </summary>
		protected virtual void Initialize() { }
	}
}
