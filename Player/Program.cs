using System;

/// <summary>
/// The console host: starts the game as a phone would and feeds it the commands read from standard
/// input, printing a status line after each (see PlayerConsole).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		PlayerConsole console = PlayerConsole.Boot();
		Console.WriteLine(console.Status());
		string line;
		while (!console.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine(console.Execute(line));
			if (UnityEngine.Host.QuitRequested)
				break;
		}
		if (!console.QuitRequested)
			console.Quit();
		return 0;
	}
}
