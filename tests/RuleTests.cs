// The rules that the jobs rest on: ranks, the save layout, the rounds split, the counters' text,
// the screen scales and the Unix time.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
	/// <summary>
	/// Boots, then gives the save scenes and the story rank bases the given number of empty slots,
	/// so the rank tests can address stories 1 and 2.
	/// </summary>
	RankManager Ranks(int stories)
	{
		Boot();
		Data.saveData.scene = Enumerable.Range(0, stories).Select(i => new GlobalDataControl.SCENE()).ToArray();
		Data.story.rankBase = new GlobalDataControl.STORY_BASE[stories];
		return Data.GetComponent<RankManager>();
	}

	[Fact]
	public void StageRankCapsEachShareAndReadsTheThresholdsFromTheBest()
	{
		RankManager ranks = Ranks(2);
		ranks.setRankBase(1, 60f, 300, 2);
		ranks.setClearParam(1, 45f, 240, 5, 2);       // 25, 80 and 100 give 69
		// The mixed result in the comment above must land on rank 3, between the best (1) and the
		// worst (5).
		Assert.Equal(3, ranks.getRankToInt(1));
		ranks.setClearParam(1, 0f, 900, 5, 9);        // each share capped at 100
		Assert.Equal(1, ranks.getRankToInt(1));
		ranks.setClearParam(1, 120f, 0, 0, 0);        // slower than the base counts against it
		Assert.Equal(5, ranks.getRankToInt(1));
		// The worst integer rank, 5, reads back as the letter D.
		Assert.Equal("D", ranks.getRank(1));

		ranks.setRankBase(2, 0f, 0, 0);               // an unset base gives every share 100
		ranks.setClearParam(2, 500f, 0, 0, 0);
		// Even a 500-second clear ranks best against the unset base.
		Assert.Equal(1, ranks.getRankToInt(2));
	}

	[Fact]
	public void TotalRankIsBestOnlyWhenEveryStoryIsClearedAtTheBest()
	{
		RankManager ranks = Ranks(2);
		foreach (GlobalDataControl.SCENE scene in Data.saveData.scene) { scene.clear = true; scene.rank = 1; }
		// Every story cleared at rank 1 gives a total of 1.
		Assert.Equal(1, ranks.getTotalRankToInt());
		Data.saveData.scene[1].rank = 2;
		// A single story at rank 2 is enough to drop the total to 2.
		Assert.Equal(2, ranks.getTotalRankToInt());
		Data.saveData.scene[1].clear = false;
		// One uncleared story forces the worst total, 5, whatever the other ranks are.
		Assert.Equal(5, ranks.getTotalRankToInt());
	}

	[Fact]
	public void TheSaveFileReadsBackEverySlot()
	{
		Boot();
		GlobalDataControl.STORY_SAVE save = Data.saveData;
		// Reflection takes the public fields of the save type so that each primitive one can get
		// its own distinct value, and a swapped or dropped slot would fail the comparison.
		FieldInfo[] fields = typeof(GlobalDataControl.STORY_SAVE).GetFields();
		int n = 0;
		// Bools become true, and every other primitive takes the next counter value (1, 2, 3 …)
		// converted to the field's type.
		foreach (FieldInfo field in fields.Where(f => f.FieldType.IsPrimitive)) field.SetValue(save, Convert.ChangeType(field.FieldType == typeof(bool) ? (object)true : ++n, field.FieldType));
		// The first scene sets every field to a non-default value, and the second stays default to
		// cover an empty slot.
		save.scene = new[] { new GlobalDataControl.SCENE { clear = true, rank = 2, point = 300, combo = 3, combomax = 2, time = 41.5f, date = 1407931200 }, new GlobalDataControl.SCENE() };
		save.viewscene = new[] { true, false };
		// Writes the built save to the binary file for the CLEAR slot, and the second Boot must
		// read it back into Data.saveData.
		Data.saveToBinaryFile(Data.createSaveData(), SAVE_DATA.CLEAR);

		Boot();
		GlobalDataControl.STORY_SAVE read = Data.saveData;
		foreach (FieldInfo field in fields.Where(f => f.FieldType.IsPrimitive)) Assert.Equal(field.GetValue(save), field.GetValue(read));
		Assert.Equal(save.viewscene, read.viewscene);
		foreach (FieldInfo field in typeof(GlobalDataControl.SCENE).GetFields()) Assert.Equal(field.GetValue(save.scene[0]), field.GetValue(read.scene[0]));
		// The default scene must still come back uncleared.
		Assert.False(read.scene[1].clear);
	}

	[Fact]
	public void SevenTargetsByThreeSplitIntoRoundsOfThreeThreeAndOne()
	{
		Boot();
		// Copies st001.xml into a temporary st099.xml with searchMax for story q raised to 7, then
		// loads story 99 from that file.
		string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		XmlDocument xml = new XmlDocument();
		xml.Load(Path.Combine(folder, "st001.xml"));
		xml.SelectSingleNode("gameData/storys/storyData[@id='q']/pattern/searchMax").InnerText = "7";
		string file = Path.Combine(folder, "st099.xml");
		xml.Save(file);
		try
		{
			Data.gameInit.story_all = 99;
			Data.story.story_now = 99;
			Data.GetComponent<DataLoadManager>().loadStoryData();
		}
		finally { File.Delete(file); }
		// Sorting by length makes the order of the rounds irrelevant: seven targets split by three
		// give rounds of 3, 3 and 1.
		Assert.Equal(new[] { 1, 3, 3 }, Data.story.search_list.Select(round => round.Length).OrderBy(length => length));
		// All seven targets appear exactly once across the rounds.
		Assert.Equal(7, Data.story.search_list.SelectMany(round => round).Distinct().Count());
	}

	[Fact]
	public void TimeShowsMinutesAndSecondsRoundingUpOnlyWhileCountingDown()
	{
		// The static formatter drops the fraction, so 125.9 seconds shows as 2 minutes 5 seconds.
		Assert.Equal("02:05", TimeControl.timeToString(125.9f));
		TimeControl time = new GameObject("Counter").AddComponent<TimeControl>();
		time.startTimer(0.4f);
		// While counting down, 0.4 seconds left rounds up and shows 00:01.
		Assert.Equal("00:01", time.getNowTimerToString());
		// With the flag and an explicit 75.5, the fraction is dropped instead, giving 01:15.
		Assert.Equal("01:15", time.getNowTimerToString(true, 75.5f));
		time.startTimer(5000f);
		// 5000 seconds would be 83:20, but the display stops at 60:00.
		Assert.Equal("60:00", time.getNowTimerToString());
	}

	[Fact]
	public void ScoreCountsTowardItsTargetInShrinkingSteps()
	{
		Engine.Reset();
		GameObject counter = new GameObject("Counter");
		GameObject text = new GameObject("pintTxt");
		text.transform.parent = counter.transform;
		text.AddComponent<TextMesh>();
		ScoreControl score = counter.AddComponent<ScoreControl>();
		// One frame runs before setNum so the component's start-up has already happened.
		Engine.Frame();
		score.setNum(1500);
		for (int i = 0; i < 4; i++) Engine.Frame();
		score.draw();
		// Four frames later the shown value is 600, zero-padded to five digits.
		Assert.Equal("00600", text.GetComponent<TextMesh>().text);
		for (int i = 0; i < 90; i++) Engine.Frame();
		score.draw();
		Assert.Equal("01500", text.GetComponent<TextMesh>().text);
		// After 90 more frames it has reached 1500 and stopped counting.
		Assert.False(score.isActive());
	}

	[Fact]
	public void ScalesFollowTheScreenAgainstTheDesignSize()
	{
		GUIScale half = new GUIScale(320, 568);
		// The expected scales are a 640 by 1136 design size divided by the screen, so this
		// half-size screen gives 2 on both axes.
		Assert.Equal(new[] { 2f, 2f }, new[] { half.scaleWidth, half.scaleHeight });
		RectScale rect = new RectScale(10, 20, 30, 40, 320, 1136);
		Assert.Equal(new[] { 20f, 20f, 60f, 40f }, new[] { rect.x, rect.y, rect.w, rect.h });
		// Font size follows the width when the flag is true (640 / 320 × 20 = 40) and the height
		// when it is false (1136 / 2272 × 20 = 10); the default constructor keeps 20.
		Assert.Equal(40f, new FontSizeScale(20, true, 320).size);
		Assert.Equal(10f, new FontSizeScale(20, false, 2272).size);
		Assert.Equal(20f, new FontSizeScale().size);
	}

	[Fact]
	public void UnixTimeConvertsBothWays()
	{
		DateTime moment = new DateTime(2014, 8, 13, 12, 0, 0, DateTimeKind.Utc);
		// This is the same value stored as a scene date in the save test.
		Assert.Equal(1407931200L, UnixTime.ToUnixTime(moment));
		// The result goes through ToUniversalTime before it is compared with the UTC moment.
		Assert.Equal(moment, UnixTime.ToDateTime(1407931200L).ToUniversalTime());
	}
}
