/*
 * Measures race time from the "StartTimer" message by subtracting the offset captured at that
 * message from time since Awake, recomputed each FixedUpdate while running. A static instance
 * exposes it, and the player time is a snapshot of the race time.
 */
using UnityEngine;
using System;

public class GameTimer : MonoBehaviour {
	
	float m_fStartTime;
	float m_fRestSeconds;
	bool  m_bStartCountDown = false;
	string m_sCurrentTimeString = "00:00";
	float countDownSeconds;
	int n=2,m=3;
	
	static public GameTimer instance;
	
	public float m_fDecimalValue;

	// Use this for initialization
	void Awake () {
		
		m_fStartTime = Time.time;
		instance = this;
		
		m_fPlayerTime = 0;
		
		Messenger.AddListener<GameObject>("StartTimer", StartTimer);
	}
	
	void FixedUpdate () {
		if(m_bStartCountDown)
		{
				float seconds = Time.time - m_fStartTime;
			  // Example: Awake at 2s and StartTimer at 5s give an offset of 3, so at 10s this is 8
			  // - 3 = 7.
			  m_fRestSeconds = seconds - countDownSeconds;
		}
	}
	
	public string GetCurrentTimeString()
	{
		return string.Format("{0:0.00}",Math.Round(m_fRestSeconds,2));
	}

	public float m_fPlayerTime;
	
	public float GetPlayerTime()
	{
		// Zero means no snapshot was taken yet, so the current race time is stored once.
		if(m_fPlayerTime == 0)
		{
			m_fPlayerTime = m_fRestSeconds;
		}
		return m_fPlayerTime;
	}
	
	public float GetCurrentRaceTime()
	{
		return m_fRestSeconds;
	}
	
	public void StartTimer(GameObject go)
	{
		m_bStartCountDown = true;
		countDownSeconds = Time.time - m_fStartTime;
	}
	
	public void TakePlayeTimeSnapShot()
	{
		m_fPlayerTime = m_fRestSeconds;

	}
	
	public string GetPlayerTimeString()
	{
		return string.Format("{0}",Math.Round(m_fPlayerTime,2));
	}
	
	public void AddToRaceTime(double seconds)
	{
		// Moving the start back adds these seconds to every later race time.
		m_fStartTime -= (float)seconds;
	}
}
