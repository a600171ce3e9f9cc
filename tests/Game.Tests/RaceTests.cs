using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class RaceTests : GameTest
{
	[Fact]
	public void PracticeRaceRunsJumpsAndFinishes()
	{
		BootAndRegister("racer");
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
		Assert.Equal("racer", GameManager.Instance.m_TimeChart[0].m_PlayerInfo.m_sUserName);
		Assert.Equal(1, GameManager.Instance.m_TimeChart[0].m_iFinishedPosition);
		Assert.Equal(GameStats.XP_BY_POSITION[0], GameManager.m_PlayerStats.m_iXPEarned);
	}
}
