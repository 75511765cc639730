/*
 * Boots the game through the shared GameTest harness and checks the loaded game data: the init
 * record's counts, names, rank tables and achievement IDs, then, after story_now is set to 2 and
 * loadStoryData runs again, that story's rounds, targets and items.
 */
using System.Linq;
using Xunit;

public class DataTests : GameTest
{
	[Fact]
	public void BootFillsTheGameDataFromInit()
	{
		Boot();
		GlobalDataControl.GAME_INIT init = Data.gameInit;
		Assert.Equal(2, init.story_all);
		Assert.Equal(1, init.opening);
		Assert.All(init.names.Concat(init.firstNames), name => Assert.False(string.IsNullOrEmpty(name)));
		// The table is compared with its own descending order, so it must run from high to low,
		// with equal neighbours allowed; the fifth threshold is 0.
		Assert.Equal(init.rankRange.OrderByDescending(p => p), init.rankRange);
		Assert.Equal(0, init.rankRange[4]);
		Assert.All(init.rankList.Concat(init.rankMess1).Concat(init.rankMess2).Concat(init.rankText1).Concat(init.rankText2),
		           text => Assert.False(string.IsNullOrEmpty(text)));
		Assert.NotNull(init.pieceName[1]);
		Assert.Equal(new[] { "achievement_scene1", "achievement_scene2", "achievement_end1", "achievement_all" }, Data.getAchievementIds());
	}

	[Fact]
	public void StoryTwoPlaysTwoRoundsOfTwoTargetsAmongItsItems()
	{
		Boot();
		// The story number changes first and the loader is called again, so the checks below see
		// story two's data rather than what Boot loaded.
		Data.story.story_now = 2;
		Data.GetComponent<DataLoadManager>().loadStoryData();
		GlobalDataControl.STORY_DATA story = Data.story;
		Assert.Equal(2, story.round_all);
		Assert.All(story.search_list, round => Assert.Equal(2, round.Length));
		int[] targets = story.search_list.SelectMany(round => round).ToArray();
		// Two rounds of two targets with four distinct ids means no target repeats; the next line
		// requires every target to be an item id.
		Assert.Equal(4, targets.Distinct().Count());
		Assert.Subset(story.item.Select(item => item.id).ToHashSet(), targets.ToHashSet());
	}
}
