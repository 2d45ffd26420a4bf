using System;
using System.Linq;
using Syvovo.Stage;
using UnityEngine;
using Zenject;
using static MelvoRio.CantWaitToLearn.BuildPipeline.FeatureFlagsProvider;

namespace MelvoRio.CantWaitToLearn.BuildPipeline
{
    /// <summary>
    /// Binds one FeatureFlags instance, resolved once when the container installs, so later asset
    /// changes are not picked up.
    /// </summary>
    public class FeatureFlagsInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<FeatureFlags>().FromInstance(new FeatureFlagsProvider().Resolve());
        }
    }

    /// <summary>
    /// Attribute used to configure which environment variable a field with a prefilled value should resolve its fallback default from if the value is null or empty. 
    /// Example: [DefaultsToEnvironmentVariable("GOOGLE_OAUTH_CLIENT_ID")]
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class DefaultsToEnvironmentVariableAttribute : Attribute
	{
		/// <summary>
		/// Name of the environment variable that supplies the field's fallback value.
		/// </summary>
		public string EnvironmentVariableName { get; }
		
		public DefaultsToEnvironmentVariableAttribute(string name)
		{
			this.EnvironmentVariableName = name;
		}
	}
}
