/*
 * Checks the initialise-save popup from the options screen: "no" closes it and keeps the save and
 * level, while "yes" deletes the save file and returns to Title.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PopUpTests : GameTest
{
	[Fact]
	public void InitialiseAnsweredNoChangesNothingAndYesDeletesTheSaveAndGoesToTitle()
	{
		Boot();
		// A non-zero clear count is saved first, so its reset to zero after "yes" can be seen.
		Save(save => save.clearcount = 1);
		player.Tap("startButton");
		player.Tap("optionButton");

		player.Tap("initButton");
		Assert.Contains("PopUpWindow(Clone)/mess: セーブデータを初期化しますか？", Screen);
		player.Tap("no");
		Assert.DoesNotContain("PopUpWindow", Screen);
		Assert.Contains("OptionController/initButton", Screen);
		Assert.True(File.Exists(SavePath));
		Assert.Equal("Game0", Level);

		player.Tap("initButton");
		player.Tap("yes");
		player.Wait(1);
		Assert.False(File.Exists(SavePath));
		Assert.Equal("Title", Level);
		Assert.Equal(0, Data.saveData.clearcount);
		Assert.DoesNotContain("OptionController", Screen);
	}
}
