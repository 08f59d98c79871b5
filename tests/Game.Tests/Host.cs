using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the host (the start) on a command script in its own process, with GAME_DATA in a temporary folder.
public static class Host
{
	public static string NewDataFolder()
	{
		// A fresh GUID-named folder for every call keeps the saves of one run away from every
		// other run.
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(string script, string data = null)
	{
		string baseDir = AppContext.BaseDirectory;
		string file = Path.Combine(baseDir, "scenes", "run-" + Guid.NewGuid().ToString("N") + ".txt");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, script);
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(baseDir, "Host.dll") + "\" \"" + file + "\"")
		{
			RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false, WorkingDirectory = baseDir
		};
		// Passing a data folder lets two runs share saves; otherwise each run starts empty.
		start.Environment["GAME_DATA"] = data ?? NewDataFolder();
		using (Process p = Process.Start(start))
		{
			p.StandardInput.Close();
			// The output is read to the end before waiting, so a full output pipe cannot stall the
			// host.
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			File.Delete(file);
			return output;
		}
	}

	// The host's commands in this process, with calls (System.Action steps) between them for what nothing in the game
	// calls (screens nothing opens, methods nothing joins).
	public static string RunHere(params object[] steps)
	{
		// The environment, the engine state and Console.Out belong to the whole process, so tests
		// here must never run in parallel.
		Environment.SetEnvironmentVariable("GAME_DATA", Host.NewDataFolder());
		UnityEngine.Engine.Reset();
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			Commands commands = new Commands();
			string dir = Path.Combine(AppContext.BaseDirectory, "scenes");
			foreach (object step in steps)
				if (step is System.Action) ((System.Action)step)();
				else foreach (string line in ((string)step).Split('\n')) commands.Execute(line, dir);
		}
		finally { Console.SetOut(console); }
		return output.ToString();
	}
}
