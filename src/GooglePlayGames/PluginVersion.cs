using System;

namespace GooglePlayGames {
	public class PluginVersion {
		/// <summary>
		/// VersionInt and VersionString are separate constants; change both together.
		/// </summary>
		public const int VersionInt = 2305;

		public const String VersionString = "0.9.01";

		// Minimum GmsCore Version for this client
		public const long MinGmsCoreVersionCode = 4323030;
	}
}
