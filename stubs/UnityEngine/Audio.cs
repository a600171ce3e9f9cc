// Stands in for the Unity engine: audio components keep their state only; no sound is played.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		AudioClip() { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}
}
