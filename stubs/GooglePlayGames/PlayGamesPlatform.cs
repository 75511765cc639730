// Stand-in of the Google Play Games plug-in's social platform: Activate() makes it Social.Active
// with the client that PlayGamesClientFactory picks, and hands every call on to that client.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		readonly IPlayGamesClient client;

		PlayGamesPlatform(IPlayGamesClient client)
		{
			this.client = client;
		}

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Activate()
		{
			PlayGamesPlatform platform = new PlayGamesPlatform(PlayGamesClientFactory.GetPlatformPlayGamesClient());
			Social.Active = platform;
			return platform;
		}

		public ILocalUser localUser
		{
			get { return this; }
		}

		public void Authenticate(Action<bool> callback)
		{
			client.Authenticate(callback);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			client.ReportProgress(achievementID, progress, callback);
		}

		public void ShowAchievementsUI()
		{
			client.ShowAchievementsUI();
		}
	}
}
