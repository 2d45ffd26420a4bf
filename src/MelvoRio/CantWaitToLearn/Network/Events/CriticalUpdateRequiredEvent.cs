/*
 * Event carrying three strings: the app's current version, the version it requires and a store
 * URL. All three are set once in the constructor and are read-only from outside.
 */
using Syvovo.Events;

namespace MelvoRio.CantWaitToLearn.Network.Events
{
	public class CriticalUpdateRequiredEvent : AbstractEvent
	{
		public string CurrentVersion { get; private set; }

		public string RequiredVersion { get; private set; }

		public string StoreUrl { get; private set; }
		
		public CriticalUpdateRequiredEvent(string currentVersion, string requiredVersion, string storeUrl)
		{
			CurrentVersion = currentVersion;
			RequiredVersion = requiredVersion;
			StoreUrl = storeUrl;
		}
	}
}
