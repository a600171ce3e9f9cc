using System;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using Xunit.Abstractions;

public class RaceJobsTests : GameTest
{
	readonly ITestOutputHelper m_Out;
	public RaceJobsTests(ITestOutputHelper o) { m_Out = o; }

	[Fact]
	public void Probe()
	{
		BootAndRegister("racer");
		Run("tap m_PlayButton", "wait 2", "tap m_PracticeButton", "tap m_Map1", "wait 3");
		for (int s = 0; s < 30; s++)
		{
			string line = s + ":";
			foreach (PlayerController p in GameManager.Instance.m_InGamePlayers)
				line += " " + p.tag + " x=" + p.transform.position.x.ToString("F0") + " y=" + p.transform.position.y.ToString("F0") + " st=" + p.mPlayerMotor.playerState + " r=" + p.m_iPlayerCurrentRank + " g=" + p.GetComponent<CharacterController>().isGrounded + " pw=" + (p.m_CurrentPower == null ? "-" : p.m_CurrentPower.m_PowerType.ToString());
			System.IO.File.AppendAllText("/tmp/rj/probe.txt", line + "\n");
			if (s == 8) Run("key Space");
			if (s == 10) Run("key Space");
			Run("wait 1");
		}
	}
}
