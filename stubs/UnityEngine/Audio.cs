// Stands in for the Unity engine: audio components keep their state only; no sound is played.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		AudioClip() { }
		public float length { get; internal set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing, m_Paused;
		double m_Start;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get { return m_Playing ? (float)(Time.s_Time - m_Start) : 0f; } set { m_Start = Time.s_Time - value; } }
		public bool isPlaying { get { return m_Playing && !m_Paused && clip != null && (loop || time < clip.length); } }
		public void Play() { m_Start = Time.s_Time; m_Playing = true; m_Paused = false; }
		public void Play(ulong delay) { Play(); }
		public void Stop() { m_Playing = false; m_Paused = false; }
		public void Pause() { m_Paused = true; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}
}
