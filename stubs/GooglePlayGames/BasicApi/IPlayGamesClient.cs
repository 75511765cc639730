// Stand-in of the Google Play Games plug-in's client interface: what PlayGamesPlatform hands on.
using System;

namespace GooglePlayGames.BasicApi
{
	public interface IPlayGamesClient
	{
		void Authenticate(Action<bool> callback);
		void ReportProgress(string achievementId, double percent, Action<bool> callback);
		void ShowAchievementsUI();
	}
}
