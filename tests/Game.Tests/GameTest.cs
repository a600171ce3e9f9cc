using System;
using System.IO;
using UnityEngine.Headless;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: each test starts the engine afresh on a new, empty data folder, with the start
// program's scene table.
public abstract class GameTest
{
	protected readonly string DataDir;

	protected GameTest()
	{
		DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Engine.Reset();
		Scenes.Register();
	}

	// Runs start-program commands and returns what they printed.
	protected static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string command in commands)
			Commands.Execute(command, output);
		return output.ToString();
	}
}
