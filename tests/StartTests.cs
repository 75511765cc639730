/*
 * Boots to Title with the opening music and a tappable start button, then checks that one tap
 * loads Game0 in the opening status, showing the story's place and music.
 */
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void BootsToTheTitleAndStartsTheOpening()
	{
		Boot();
		Assert.Equal("Title", Level);
		Assert.Contains("Title/startButton [button_start] (tap)", Screen);
		Assert.Contains("BGM: bgm_opening", Screen);

		player.Tap("startButton");
		player.Wait(1);
		Assert.Equal("Game0", Level);
		Assert.Equal(STORY_STATUS.OPENING, Data.story.status);
		Assert.Contains("Story/MessageBox/place: " + Data.story.place, Screen);
		Assert.Contains("BGM: bgm_story1", Screen);
	}
}
