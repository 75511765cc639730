// Stand-in of the Google Play Games plug-in's editor client: there is no service, so sign-in
// and every report are refused.
using System;

namespace GooglePlayGames.BasicApi
{
	public class DummyClient : IPlayGamesClient
	{
		public void Authenticate(Action<bool> callback)
		{
			callback(false);
		}

		public void ReportProgress(string achievementId, double percent, Action<bool> callback)
		{
			callback(false);
		}

		public void ShowAchievementsUI()
		{
		}
	}
}
