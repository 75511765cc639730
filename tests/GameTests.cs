// One test a job, played through the player's scenes as a player does.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GameTests : GameTest
{
	/// <summary>
	/// Looked up by tag on each use, so it reads the GameControl of the stage now loaded; with no
	/// object tagged GameController it throws a NullReferenceException.
	/// </summary>
	static GameControl Game { get { return GameObject.FindGameObjectWithTag("GameController").GetComponent<GameControl>(); } }

	string[] Printed(string prefix) { return output.ToString().Split('\n').Where(line => line.StartsWith(prefix)).ToArray(); }

	[Fact]
	public void StartGoesToTheNextStoryWithProgressAndToTheEndingWhenFinished()
	{
		Boot();
		// The first Boot makes the global data exist; the save then written has nextno 2, and the
		// second Boot reads it back.
		Save(save => save.nextno = 2);
		Boot();
		player.Tap("startButton");
		Assert.Equal(STORY_STATUS.START, Data.story.status);
		Assert.Equal(2, Data.story.story_now);

		// Save edits the data already loaded, so nextno stays 2 while storyfinal and endno are
		// added; start must then pick the ending over story 2.
		Save(save => { save.storyfinal = true; save.endno = 1; });
		Boot();
		player.Tap("startButton");
		// The half second of frames lets work queued by the tap finish, since a level load takes
		// effect only at the end of a frame.
		player.Wait(0.5f);
		Assert.Equal(STORY_STATUS.ENDING, Data.story.status);
		Assert.NotEqual(string.Empty, Data.story.clearAddMess[0]);
	}

	[Fact]
	public void TargetsScoreWithAComboBonusWhileMissesAndHintsCost()
	{
		ToStage(1);
		int[] targets = Data.story.search_list[0];
		player.Drag("rnd" + targets[0]);
		Assert.Equal(100, Game.totalScore);
		player.Drag("rnd" + targets[1]);
		// The second hit in a row adds 105, not 100 (205 - 100), the extra 5 coming with
		// totalCombo at 1.
		Assert.Equal(205, Game.totalScore);
		Assert.Equal(1, Game.totalCombo);

		for (int i = 0; i < 4; i++) player.Tap("background");
		Assert.Equal(205, Game.totalScore);
		player.Tap("background");
		// Four background taps cost nothing; the fifth takes 50, so 205 becomes 155.
		Assert.Equal(155, Game.totalScore);

		player.Tap("hintButton");
		// The hint costs 30 (155 - 30 = 125) and places its shine on the third target, the next
		// one left, compared on x and y only.
		Assert.Equal(125, Game.totalScore);
		Vector3 shine = ((Effect_03)UnityEngine.Object.FindObjectOfType(typeof(Effect_03))).transform.position;
		Vector3 target = GameObject.Find("rnd" + targets[2]).transform.position;
		Assert.Equal(new[] { target.x, target.y }, new[] { shine.x, shine.y });

		// A wrong piece keeps its size, even on its way to a finish point away from its start.
		GameObject wrong = GameObject.Find("rnd" + Data.story.item.First(item => !targets.Contains(item.id)).id);
		Vector3 scale = wrong.transform.localScale;
		wrong.GetComponent<PieceControl>().finished_position = GameObject.Find("srh" + targets[2]).transform.position;
		player.Drag(wrong.name);
		Assert.Equal(scale, wrong.transform.localScale);

		// That was the first miss; the fifth shows a penalty label, which fades over the end of
		// its flight instead of jumping to its last colour.
		for (int i = 0; i < 3; i++) player.Tap("background");
		// The fifth miss is made with Press and Release by hand rather than Tap, so the frames
		// after it can be stepped one at a time and the label sampled on each.
		Engine.Press(Player.Find("background"), Vector3.zero);
		Engine.Release();
		float[] alphas = new float[40];
		for (int i = 0; i < alphas.Length; i++)
		{
			Engine.Frame();
			Effect_02 label = (Effect_02)UnityEngine.Object.FindObjectOfType(typeof(Effect_02));
			// Frames with no label leave 0 in the array; one sample strictly between 0.4 and 0.9,
			// a colour part-way through the fade, is enough.
			if (label != null) alphas[i] = label.GetComponent<ShaderWithZ>().color.a;
		}
		Assert.Contains(alphas, alpha => alpha > 0.4f && alpha < 0.9f);
	}

	[Fact]
	public void ClearingTheTargetsEndsTheRoundAndTheLastShowsTheResult()
	{
		ToStage(2);
		// Both of round one's targets are dragged, then a second of frames lets round two begin
		// and show its first slot.
		foreach (int id in Data.story.search_list[0]) player.Drag("rnd" + id);
		player.Wait(1);
		Assert.Equal(2, Data.story.round_now);
		Assert.Contains("PlayController/srh" + Data.story.search_list[1][0], Screen);
		Assert.DoesNotContain("Total(Clone)", Screen);

		// A silhouette told to fade out before its first frame still fades out.
		SpriteRenderer silhouette = new GameObject("silhouette").AddComponent<SpriteRenderer>();
		// startFadeOut is called the moment the component is added, before it has run a frame;
		// after 1.5 seconds its alpha must be exactly 0.
		silhouette.gameObject.AddComponent<Effect_04>().startFadeOut();
		player.Wait(1.5f);
		Assert.Equal(0f, silhouette.color.a);

		ClearStage();
		string screen = Screen;
		Assert.Contains("Text/title: Stage2 Clear!", screen);
		// rank counts from 1, so rank 1 shows rankList[0]; scene[1] is the entry for this stage,
		// story 2.
		Assert.Contains("Text/rank: " + Data.gameInit.rankList[Data.saveData.scene[1].rank - 1], screen);
		Assert.Contains("Text/time: " + TimeControl.timeToString(Game.totalTime), screen);
		Assert.Contains("Text/score: " + Game.totalScore, screen);
		Assert.Contains("Text/combo:  × " + Game.totalCombo, screen);
		int[] items = Data.getRankItem();
		// Item i shows as obj(i+1) with its number padded to three digits, so item 7 at index 0
		// reads "Objects/obj1 [p007]".
		for (int i = 0; i < items.Length; i++) Assert.Contains(string.Format("Objects/obj{0} [p{1:000}]", i + 1, items[i]), screen);
	}

	[Fact]
	public void TheTimeLimitEndsWithTimeOverAndALowScoreWithGameOver()
	{
		ToStage(1);
		// Waiting 61 seconds with no move runs out the stage clock.
		player.Wait(61);
		Assert.Contains("Text/title: Stage1 Time Over!", Screen);

		ToStage(1);
		// Four hints with no hits lower the score until the stage ends as Game Over rather than a
		// clear.
		for (int i = 0; i < 4; i++) player.Tap("hintButton");
		Assert.Contains("Text/title: Stage1 Game Over!", Screen);
	}

	[Fact]
	public void AClearPicksTheNextStoryByRankAndANewStartReadsItBack()
	{
		ToStage(1);
		ClearStage();
		int rank = Data.saveData.scene[0].rank;
		// Every rank points to story 1 except the one just earned, which points to 2, so story_now
		// 2 proves the rank chose the next story; rank 3 gives {1, 1, 2, 1, 1}.
		Data.story.nextno = new[] { 1, 1, 1, 1, 1 };
		Data.story.nextno[rank - 1] = 2;
		player.Tap("filter");
		Assert.Equal(2, Data.story.story_now);
		Assert.True(File.Exists(SavePath));

		Boot();
		Assert.Equal(2, Data.saveData.nextno);
		Assert.True(Data.saveData.scene[0].clear);
		Assert.Equal(rank, Data.saveData.scene[0].rank);

		// An unreadable save makes the next start begin at OPENING.
		File.WriteAllText(SavePath, "not a save");
		Boot();
		player.Tap("startButton");
		Assert.Equal(STORY_STATUS.OPENING, Data.story.status);
	}

	[Fact]
	public void TheFinalResultShowsTheTotalRankAsksForAReviewAndEndsAtTheTitle()
	{
		ToStage(2);
		// The network is turned on before the clear, because the review prompt is answered online
		// later in the run.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		ClearStage();
		player.Tap("filter");
		ReadStory();
		Assert.Equal("Game2", Level);
		string added = Data.getEndingAddMessage();
		Assert.NotEqual(string.Empty, added);
		Assert.Contains("Text/rank: " + Data.GetComponent<RankManager>().getTotalRank(), Screen);
		// The player shows a message of several lines as one line joined with " / ".
		Assert.Contains(added.Replace("\n", " / "), Screen);

		player.Tap("yes");
		Assert.Contains("[browser] " + ShareControl.IsApplicationDetailURL, Printed("[browser]"));
		// The best score is read before leaving; returning to the title keeps it, while nextno and
		// storyfinal reset and clearcount becomes 1.
		int highpoint = Data.saveData.highpoint;
		player.Tap("filter");
		player.Wait(1);
		Assert.Equal("Title", Level);
		Assert.Equal(0, Data.saveData.nextno);
		Assert.False(Data.saveData.storyfinal);
		Assert.Equal(1, Data.saveData.clearcount);
		Assert.True(highpoint > 0);
		Assert.Equal(highpoint, Data.saveData.highpoint);
	}

	[Fact]
	public void SoundOffMutesAndStaysOffAfterARestart()
	{
		Boot();
		player.Tap("optionButton");
		player.Tap("soundButton");
		Assert.Contains("OptionController/soundStatus: OFF", Screen);
		Assert.Contains("BGM: -", Screen);

		// A new Boot on the same save folder shows the sound setting outlives the restart.
		Boot();
		Assert.Contains("BGM: -", Screen);
		player.Tap("optionButton");
		Assert.Contains("OptionController/soundStatus: OFF", Screen);
	}

	[Fact]
	public void HomeGoesToTheTitleAndExitQuits()
	{
		Boot();
		player.Tap("startButton");
		player.Tap("optionButton");
		player.Tap("homeButton");
		player.Tap("yes");
		player.Wait(1);
		Assert.Equal("Title", Level);
		Assert.Equal(STORY_STATUS.TITLE, Data.story.status);

		player.Tap("optionButton");
		player.Tap("exitButton");
		// Exit asks first: the quit flag stays false until yes is tapped.
		Assert.False(player.Quit);
		player.Tap("yes");
		Assert.True(player.Quit);
	}

	[Fact]
	public void TheRecordsShowClearCountRateBestComboAndBestScore()
	{
		Boot();
		Save(save => { save.clearcount = 3; save.achievement = 50; save.highcombomax = 4; save.highpoint = 1234; });
		Boot();
		player.Tap("optionButton");
		// The records carry the game's Japanese units, and the rate 50 prints with one decimal, as
		// 50.0％.
		foreach (string record in new[] { "clearCount: 3回", "achievement: 50.0％", "highCombo: 4回", "highScore: 1234点" })
		{
			Assert.Contains("OptionController/" + record, Screen);
		}
	}

	[Fact]
	public void TwitterOnAResultOpensTheTweetUrlAndOfflineShowsAnAlert()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		// English UI culture makes the game choose its English texts, such as the offline message;
		// the finally block restores the culture for later tests.
		CultureInfo.CurrentUICulture = new CultureInfo("en-US");
		try
		{
			ToStage(1);
			ClearStage();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			player.Tap("Total(Clone)/Share/twitter");
			string url = Printed("[browser]").Single();
			Assert.StartsWith("[browser] http://twitter.com/intent/tweet?text=", url);
			// The score sits in the URL escaped as EscapeURL escapes it, so the test escapes the
			// same fragment before looking for it.
			Assert.Contains(WWW.EscapeURL("、Score:" + Game.totalScore + "、"), url);

			Application.internetReachability = NetworkReachability.NotReachable;
			player.Tap("Total(Clone)/Share/twitter");
			Assert.Contains("PopUpWindow(Clone)/mess: Network is / unreachable.", Screen);
			Assert.Contains("PopUpWindow(Clone)/yes/label: OK", Screen);
			// Still one browser line: offline, the second tap only shows the pop-up.
			Assert.Single(Printed("[browser]"));
		}
		finally { CultureInfo.CurrentUICulture = culture; }
	}

	[Fact]
	public void TheBannerShowsOverTheTitleAndTheOptionsAndHidesWhenAStoryStarts()
	{
		Boot();
		Assert.EndsWith(".showAd()", Printed("[java]").Last());
		player.Tap("startButton");
		Assert.EndsWith(".hideAd()", Printed("[java]").Last());
		player.Tap("optionButton");
		Assert.EndsWith(".showAd()", Printed("[java]").Last());
		player.Tap("backButton");
		Assert.EndsWith(".hideAd()", Printed("[java]").Last());
	}

	[Fact]
	public void SignInFromTheOptionsGivesTheAchievementsAndAStoryClearReportsItsScene()
	{
		Boot();
		player.Tap("optionButton");
		player.Tap("gameCButton");
		// GameTest starts offline, so sign-in first gives a pop-up and no achievement button.
		Assert.Contains("PopUpWindow(Clone)/mess: ネットワークに接続されていません", Screen);
		player.Tap("yes");
		Assert.DoesNotContain("OptionController/achvButton", Screen);

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		player.Tap("gameCButton");
		Assert.Contains("OptionController/achvButton", Screen);
		Assert.DoesNotContain("OptionController/gameCButton", Screen);
		player.Tap("backButton");

		player.Tap("startButton");
		ReadStory();
		ClearStage();
		player.Tap("filter");
		player.Tap("optionButton");
		player.Tap("achvButton");
		// After story one is cleared and the achievement screen opened, the console lists its
		// scene achievement at 100%.
		Assert.Contains("  achievement_scene1: 100%", output.ToString());
	}

	[Fact]
	public void TheBgmChangesWithAFadeAndNoTapIsTakenWhileItRuns()
	{
		Boot();
		SoundManager sound = Data.GetComponent<SoundManager>();
		// Press and Release stand in for Tap so frames can be stepped by hand while the level
		// changes.
		Engine.Press(Player.Find("startButton"), Vector3.zero);
		Engine.Release();
		float lowest = sound.volume.BGM;
		// Keeps the lowest BGM volume seen while the title fades out; it must dip below 0.1.
		while (Level == "Title")
		{
			Engine.Frame();
			if (sound.volume.BGM < lowest) lowest = sound.volume.BGM;
		}
		Assert.True(lowest < 0.1f);
		Engine.Frame();
		Assert.True(FadeManager.Instance.is_Fading);
		// This tap comes during the fade; the checks after it show it was not taken.
		Engine.Press(Player.Find("optionButton"), Vector3.zero);
		Engine.Release();

		player.Wait(2);
		Assert.Equal("Game0", Level);
		Assert.DoesNotContain("OptionController", Screen);
		Assert.Contains("BGM: bgm_story1", Screen);
		// After the fade in, the story BGM must be back at exactly 0.4.
		Assert.Equal(0.4f, sound.volume.BGM);

		// A fade asked for while the last one still fades in takes over from it.
		Engine.Press(Player.Find("optionButton"), Vector3.zero);
		Engine.Release();
		// Waits up to 30 frames for the fade to start, then up to 30 for it to end, before
		// checking that the option view was asked for.
		for (int i = 0; i < 30 && !FadeManager.Instance.is_Fading; i++) Engine.Frame();
		for (int i = 0; i < 30 && FadeManager.Instance.is_Fading; i++) Engine.Frame();
		Assert.True(Data.viewOption());
		player.Wait(1);
		Assert.DoesNotContain("OptionController", Screen);
		Assert.False(FadeManager.Instance.is_Fading);
	}

	[Fact]
	public void ThePlaceSceneLogsAnItemLineForEachActivePiece()
	{
		StringWriter log = new StringWriter();
		TextWriter error = System.Console.Error;
		System.Console.SetError(log);
		try { Boot("Place"); }
		finally { System.Console.SetError(error); }
		// Exactly these three ids, in this order, must be logged.
		Assert.Equal(new[] { "3", "7", "12" }, Regex.Matches(log.ToString(), "<item id=\"(\\d+)\">").Select(m => m.Groups[1].Value));
		Assert.Contains("<item id=\"7\">8,2,90,10,1.350,-0.800,0,0,15</item>", log.ToString());
	}
}
