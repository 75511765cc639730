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
			string[] command = line.Trim().Split(new[] { ' ' }, 2);
			try
			{
				switch (command[0])
				{
					case "tap": player.Tap(command[1]); break;
					case "drag": player.Drag(command[1]); break;
					case "wait": player.Wait(float.Parse(command[1], CultureInfo.InvariantCulture)); break;
					case "quit": return;
					default: Console.WriteLine("commands: tap NAME, drag NAME, wait SECONDS, quit"); continue;
				}
			}
			catch (ArgumentException e)
			{
				Console.WriteLine(e.Message);
				continue;
			}
			Console.Write(player.Screen());
		}
	}
}
