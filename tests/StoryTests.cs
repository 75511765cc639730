/*
 * Walks the first story page as it types, shows its speaker and picture, pages back and forth,
 * then finishes into START; messageCat is also checked on its own.
 */
using UnityEngine;
using Xunit;

public class StoryTests : GameTest
{
	[Fact]
	public void StoryScreenTypesAPageAndPagesBackAndForthThenMovesOn()
	{
		Boot();
		player.Tap("startButton");
		// After 0.4 seconds the first page is still typing, so the partial text is kept to check
		// later that it is a prefix of the full page.
		player.Wait(0.4f);
		MessageControl box = GameObject.Find("MessageBox").GetComponent<MessageControl>();
		TextMesh text = GameObject.Find("text").GetComponent<TextMesh>();
		GlobalDataControl.STORY_MESS first = Data.story.mess[0];
		Assert.Equal(1, box.page_now);
		Assert.False(box.is_finish);
		string typed = text.text;

		player.Wait(2);
		Assert.True(box.is_finish);
		Assert.StartsWith(typed, text.text);
		Assert.Equal(string.Join("\n", first.text), text.text);
		Assert.Contains("MessageBox/name: " + Data.gameInit.firstNames[(int)first.ms_id], Screen);
		Assert.Contains("MessageBox/stand [stand_" + first.ch_id + "]", Screen);

		player.Tap("playButton");
		Assert.Equal(2, box.page_now);
		player.Tap("prevButton");
		Assert.Equal(1, box.page_now);
		Assert.True(box.is_finish && box.is_log);
		player.Tap("lastButton");
		Assert.Equal(2, box.page_now);

		while (box.is_next || !box.is_finish) player.Tap("playButton");
		player.Tap("playButton");
		player.Wait(1);
		Assert.Equal(STORY_STATUS.START, Data.story.status);
		Assert.Equal(1, Data.story.story_now);
	}

	[Fact]
	public void MessageCatBreaksEachPieceEveryLineMaxCharacters()
	{
		string[] br = { @"\n" };
		// Both the escaped break and every fourth character start a new line, and a piece exactly
		// four characters long gets no break.
		Assert.Equal("abcd\nefgh\nij\n\nxy", MessageControl.messageCat(@"abcdefghij\n\nxy", br, "\n", 4));
		Assert.Equal("abcd", MessageControl.messageCat("abcd", br, "\n", 4));
	}
}
