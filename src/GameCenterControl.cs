/*
 * A singleton that survives scene changes wraps Unity's Social API, which Awake points at Google
 * Play Games, to sign in, report achievement progress and open the achievements screen. Login sets
 * the connecting flag and hands sign-in to Social.localUser. Its callback stores the result in
 * player prefs and in the login flag. Every method after Login returns early unless that flag is
 * set, so sign-in must succeed first. Achievement IDs given to Login are kept for ResetAchieve.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public class GameCenterControl : SingletonMonoBehaviour<GameCenterControl> {

	public GameObject PopUpWindow_prefab;
	public GameObject AmazonGameCircle_prefab;

	private bool connect = false;
	private bool loginflag = false;

	public enum MODE : int
	{
		APPLE,
		GOOGLE,
		AMAZON,
		DEFAULT = APPLE,
	}

	public enum STATUS : int
	{
		NONE = -1,
		CONNECT,
		LOGIN,
	}

	public MODE mode;

	public bool IsConnect
	{
		get { return connect; }
	}

	public bool IsLogin
	{
		get { return loginflag; }
	}

	public STATUS IsStatus
	{
		// The login flag wins over connect; when both are false the status is NONE.
		get{ return loginflag ? STATUS.LOGIN : (connect ? STATUS.CONNECT : STATUS.NONE); }
	}

	public MODE IsMode
	{
		get{ return mode; }
	}

	public string IsDetail
	{
		get
		{ 
			if (IsMode == MODE.APPLE)
				return "GameCenter";
			else if (IsMode == MODE.GOOGLE)
				return "GooglePlus";
			else if (IsMode == MODE.AMAZON)
				return "GameCircle";
			else
				return "GameCenter";
		}
	}

    void Awake()
    {
		base.Awake();
		// 簡単に言うとシーンが切り替わっても消えないオブジェクトを作るメソッド
		DontDestroyOnLoad(this.gameObject);
		// This overrides any inspector value for mode, so IsDetail returns "GooglePlus".
		mode = MODE.GOOGLE;

		PlayGamesPlatform.DebugLogEnabled = false;
		PlayGamesPlatform.Activate();
	}

	private string[] achievementIdsBkUp;
	public void Login(bool first=false, string[] achievementIds=null)
	{
		if(first)
		{
			// An automatic first call stops if GC_REFUSAL is set or if GAMECENTER is not true. The
			// callback below writes GAMECENTER.
			if(PlayerPrefControl.getBool(PLAYERDATA.GC_REFUSAL) || !PlayerPrefControl.getBool(PLAYERDATA.GAMECENTER))
				return;
		}

		if(Application.internetReachability == NetworkReachability.NotReachable )
			return;

		// Connect stays true until the callback clears it, whatever the outcome.
		connect = true;

		// A null or empty array keeps the earlier backup.
		if(achievementIds != null && achievementIds.Length > 0)
			achievementIdsBkUp = achievementIds;
		
		Social.localUser.Authenticate ((bool success) => 
		{
			if(success) 
			{
				PlayerPrefControl.setBool(PLAYERDATA.GAMECENTER, true);
				loginflag = true;
				connect = false;
			}
			else
			{
				PlayerPrefControl.setBool(PLAYERDATA.GAMECENTER, false);
				connect = false;
			}
		});
	}

	public void Logout()
	{
		if(!loginflag) return;
	}

	public void ResetAchieve()
	{
		if(!loginflag) return;

		if(achievementIdsBkUp != null && achievementIdsBkUp.Length > 0) 
		{
			foreach (string id in achievementIdsBkUp) 
			{
				// Reports zero progress for each stored ID and ignores the result.
				Social.ReportProgress(id, 0, (bool success) => {});
			}
		}
	}

	/// <summary>実績送信</summary>
	public void SendAchieve(string achievementId, float step=100, float stepmax=100)
	{
		if (!loginflag || achievementId == string.Empty) return;

		step = Mathf.Abs(step);
		stepmax = Mathf.Abs(stepmax);
		// Example: step 50 and stepmax 200 give 25 percent. Step -300 becomes 300, is clamped to
		// 200, and gives 100. A stepmax of 0 is treated as 100.
		if(stepmax == 0){ stepmax = 100; }
		if(step > stepmax){ step = stepmax; }

		float percentStep = ( (step / stepmax) * 100 );
		Social.ReportProgress(achievementId, percentStep, (bool success) => 
		{
		});
	}

	/// <summary>スコア送信</summary>
	public void SendScore(int score, string leaderboardId)
	{
		if (!loginflag || leaderboardId == string.Empty) return;
	}

	/// <summary>実績表示</summary>
	public void ShowAchievement()
	{
		if(!loginflag) return;

		Social.ShowAchievementsUI();
	}

	/// <summary>ランキング表示（引数無）</summary>
	public void ShowScoreRanking()
	{
		if(!loginflag) return;
	}

	public void ShowScoreRanking(string leaderboardId)
	{
		if (!loginflag || leaderboardId == string.Empty) return;
	}
}
