/*
 * Picks the Play Games client for the current runtime: a DummyClient inside the Unity editor,
 * otherwise the Android client.
 */
using GooglePlayGames.BasicApi;
using GooglePlayGames.Android;

namespace GooglePlayGames
{
	internal class PlayGamesClientFactory
	{
		// Create a platform default client.
        internal static IPlayGamesClient GetPlatformPlayGamesClient()
        {
			if (UnityEngine.Application.isEditor) {
				return new GooglePlayGames.BasicApi.DummyClient();
			} else {
				return new AndroidClient();
			}	
        }
	}
}
