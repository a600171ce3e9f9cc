using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

/// <summary>
/// Builds a map scene the way the start program's scene table does.
/// </summary>
public static class RaceScenes
{
	/// <summary>
	/// Roots of a map scene, in this order: HUD, camera (Camera + AudioSource, tagged MainCamera),
	/// timer, finish line (with its four podium places), minimap, the racer manager, and the four
	/// spawn points. The finish line stands at finishX; the racers start at x 0.
	/// </summary>
	public static void BuildMapScene(float finishX)
	{
		new GameObject("HUDManager").AddComponent<HUDManager>();
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AudioSource>();
		cameraObject.AddComponent<CameraControl>();
		new GameObject("GameTimer").AddComponent<GameTimer>();

		GameObject finish = new GameObject("WinningPoint");
		finish.transform.position = new Vector3(finishX, 0, 0);
		WinningPoint winningPoint = finish.AddComponent<WinningPoint>();
		winningPoint.m_PodiumPositions = new List<FinishPodiumTransform>();
		for (int i = 0; i < 4; i++)
		{
			GameObject podium = new GameObject("Podium" + (i + 1));
			podium.transform.position = new Vector3(finishX + 300 + 150 * i, 0, 0);
			winningPoint.m_PodiumPositions.Add(new FinishPodiumTransform { name = podium.name, m_PodiumTransform = podium.transform });
		}

		new GameObject("Minimap").AddComponent<Minimap>();
		new GameObject("AIManager").AddComponent<AIManager>();
		for (int i = 0; i < 4; i++)
		{
			GameObject spawn = new GameObject("SpawnPoint" + (i + 1));
			spawn.transform.position = new Vector3(0, 0, i * 10);
			spawn.AddComponent<LevelSpawnPoint>().m_iStartingPosition = i;
		}
	}

}

public class RaceTests
{
	static void StartEngine()
	{
		string dataDir = Path.Combine(Path.GetTempPath(), "race-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Engine.Reset();
		Engine.RegisterScene("Loading", () => new GameObject("Loading").AddComponent<Loading>());
		Engine.RegisterScene("WinningScreen", () => { });
		foreach (string map in Enum.GetNames(typeof(MapNames)))
		{
			Engine.RegisterScene(map, () => RaceScenes.BuildMapScene(16000f));
		}
	}

	[Fact]
	public void PracticeRaceRunsJumpsAndFinishes()
	{
		StartEngine();
		new GameObject("AssetManager").AddComponent<AssetManager>();
		new GameObject("GameManager").AddComponent<GameManager>();
		Engine.Frame();

		GameManager.Instance.m_RaceType = "p";
		GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
		GameManager.Instance.ChangeGameState(GameState.GamePlay);
		GameManager.Instance.ChangeLevel(1);
		Engine.RunSeconds(1f);

		Assert.Equal(LevelManager.GetLevelInfoByLevelNumber(1).MapName, Engine.LoadedScene);
		PlayerController runner = GameManager.Instance.m_IngameHumanPlayer;
		Assert.NotNull(runner);
		Assert.Equal(4, GameManager.Instance.m_InGamePlayers.Count);
		Assert.False(CameraControl.instance.m_RaceStarted);
		float startX = runner.transform.position.x;

		// 2 s wait, then the 2-1-Go countdown.
		Engine.RunSeconds(6f);
		Assert.True(CameraControl.instance.m_RaceStarted);
		Assert.True(runner.canControl);
		Assert.True(runner.transform.position.x > startX + 100f);

		float beforeJump = runner.transform.position.y;
		Engine.PressKey(KeyCode.Space);
		Engine.RunSeconds(0.2f);
		Assert.True(runner.transform.position.y > beforeJump);
		Assert.Equal(PlayerStates.Jump, runner.mPlayerMotor.playerState);

		// A finish under 20 s of race time is not recorded, so the runner races on first.
		Engine.RunSeconds(20f);
		Engine.Trigger(WinningPoint.instance.gameObject, runner.gameObject);
		Assert.True(runner.FinishedRace);

		Engine.RunSeconds(10f);
		Assert.Equal("WinningScreen", Engine.LoadedScene);
		Assert.Equal(4, GameManager.Instance.m_TimeChart.Count);
		Assert.Equal("Player", GameManager.Instance.m_TimeChart[0].m_sPlayerTag);
		Assert.Equal(1, GameManager.Instance.m_TimeChart[0].m_iFinishedPosition);
	}
}
