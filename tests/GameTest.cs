// What every game test shares: a save folder of its own, the console captured (the [browser]
// and [java] lines), the player, and short ways through the story screens and stages.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	protected Player player;

	protected GameTest()
	{
		Application.persistentDataPath = saveFolder;
		Application.internetReachability = NetworkReachability.NotReachable;
		Console.SetOut(output);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
	}

	protected static GlobalDataControl Data { get { return GameObject.FindGameObjectWithTag("GlobalDataControl").GetComponent<GlobalDataControl>(); } }
	protected static string Level { get { return Application.loadedLevelName; } }
	protected string Screen { get { return player.Screen(); } }
	protected string SavePath { get { return Path.Combine(saveFolder, "cleardata.bin"); } }

	// A new start of the game, on the same save folder.
	protected void Boot(string scene = "Load")
	{
		player = new Player();
		player.Start(scene);
	}

	// Writes the save as the game does, after changing it.
	protected void Save(Action<GlobalDataControl.STORY_SAVE> change)
	{
		change(Data.saveData);
		Data.saveToBinaryFile(Data.createSaveData(), SAVE_DATA.CLEAR);
	}

	// From a save that goes on with the story, to the stage after its text.
	protected void ToStage(int story)
	{
		Boot();
		Save(save => save.nextno = story);
		Boot();
		player.Tap("startButton");
		ReadStory();
	}

	protected void ReadStory()
	{
		for (int i = 0; i < 30 && Level == "Game0"; i++) player.Tap("playButton");
		player.Wait(1);
	}

	// Drags every target of each round until the result panel shows.
	protected void ClearStage()
	{
		for (int i = 0; i < 5 && !Screen.Contains("Total(Clone)/filter"); i++)
		{
			foreach (int id in Data.story.search_list[Data.story.round_now - 1]) player.Drag("rnd" + id);
			player.Wait(1);
		}
	}
}
