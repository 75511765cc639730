// Stand-in of the Google Play Games service on Android: sign-in succeeds as a local player,
// each achievement keeps its last reported percent, and the achievements UI prints them.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.Android
{
	public class AndroidClient : IPlayGamesClient
	{
		readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		bool signedIn;

		public void Authenticate(Action<bool> callback)
		{
			signedIn = true;
			callback(true);
		}

		public void ReportProgress(string achievementId, double percent, Action<bool> callback)
		{
			if (signedIn) achievements[achievementId] = percent;
			callback(signedIn);
		}

		public void ShowAchievementsUI()
		{
			Console.WriteLine("[achievements]");
			foreach (KeyValuePair<string, double> achievement in achievements)
			{
				Console.WriteLine("  " + achievement.Key + ": " + achievement.Value + "%");
			}
		}
	}
}
