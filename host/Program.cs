// The start: plays Unity's part for the game's scripts. Runs the commands of each file given, then those typed on
// standard input, one per line (see Commands.cs and the README).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Commands commands = new Commands();
		foreach (string file in args)
			if (!commands.RunFile(file)) return commands.Quit ? 0 : 1;
		if (commands.Quit) return 0;
		string line;
		while (!commands.Quit && (line = Console.In.ReadLine()) != null)
			commands.Execute(line, Directory.GetCurrentDirectory());
		return 0;
	}
}
