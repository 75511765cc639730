// Starts the game at Load (or the scene named as the argument) and takes typed commands:
// tap NAME, drag NAME, wait SECONDS, quit. The screen is printed after each.
using System;
using System.Globalization;

public static class Program
{
	public static void Main(string[] args)
	{
		Player player = new Player();
		player.Start(args.Length > 0 ? args[0] : "Load");
		Console.Write(player.Screen());
		string line;
		while (!player.Quit && (line = Console.ReadLine()) != null)
		{
			string[] command = (line.Trim() + " ").Split(new[] { ' ' }, 2);
			string argument = command[1].Trim();
			try
			{
				switch (command[0])
				{
					case "tap": player.Tap(argument); break;
					case "drag": player.Drag(argument); break;
					case "wait": player.Wait(float.Parse(argument, CultureInfo.InvariantCulture)); break;
					case "quit": return;
					default: Console.WriteLine("commands: tap NAME, drag NAME, wait SECONDS, quit"); continue;
				}
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException)
			{
				Console.WriteLine(e.Message);
				continue;
			}
			Console.Write(player.Screen());
		}
	}
}
