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

	// Starts the program as the start program does: SplashScene, then the main menu.
	protected static string Boot()
	{
		Engine.LoadScene("SplashScene");
		return Run("wait 12");
	}

	// Boots and registers a new player through the main menu's registration popup.
	protected static string BootAndRegister(string username)
	{
		return Boot() + Run("tap m_ReturningPlayerButton", "type m_UsernameInput " + username, "tap m_UsernameOkButton", "wait 2");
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
