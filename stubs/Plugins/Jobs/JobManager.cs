// Stand-in for the Job utility's JobManager: the hidden, kept MonoBehaviour that runs every Job's coroutine.
using System.Collections.Generic;
using UnityEngine;

public class JobManager : MonoBehaviour
{
	static JobManager s_Instance;

	readonly List<Job> m_Jobs = new List<Job>();

	public static JobManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject go = new GameObject("[JobManager]");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<JobManager>();
			}
			return s_Instance;
		}
	}

	internal void Add(Job job)
	{
		m_Jobs.Add(job);
	}

	internal void Remove(Job job)
	{
		m_Jobs.Remove(job);
	}

	/// <summary>Kills every running job; each raises OnJobComplete(true).</summary>
	public static void KillAllJobs()
	{
		if (s_Instance == null)
			return;
		foreach (Job job in s_Instance.m_Jobs.ToArray())
			job.Kill();
	}
}
