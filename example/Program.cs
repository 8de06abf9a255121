using System;

// Starts the game through the host and reads a player's commands from standard input, one a line.
public static class Program
{
	public static void Main(string[] args)
	{
		Host host = Host.Start();
		string line;
		while (!host.quit && (line = Console.ReadLine()) != null)
		{
			Console.Write(host.Do(line));
		}
		if (!host.quit) UnityEngine.Application.Quit();
	}
}
