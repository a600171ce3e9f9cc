// Stand-in for the Job coroutine utility (Job.Create, IsRunning, Kill, Kill(delay), OnJobComplete): runs the routine as a
// coroutine on JobManager's hidden, kept MonoBehaviour.
using System;
using System.Collections;
using UnityEngine;

public class Job
{
	/// <summary>Raised once: false when the routine ran to its end, true when it was killed.</summary>
	public event Action<bool> OnJobComplete;

	readonly IEnumerator m_Routine;
	Coroutine m_Coroutine;

	public bool IsRunning { get; private set; }

	Job(IEnumerator routine)
	{
		m_Routine = routine;
	}

	/// <summary>Starts the routine at once (it runs to its first yield now, as a coroutine does).</summary>
	public static Job Create(IEnumerator routine)
	{
		Job job = new Job(routine);
		job.IsRunning = true;
		JobManager.Instance.Add(job);
		Coroutine coroutine = JobManager.Instance.StartCoroutine(job.Run());
		if (job.IsRunning)
			job.m_Coroutine = coroutine;
		return job;
	}

	IEnumerator Run()
	{
		while (IsRunning && m_Routine.MoveNext())
			yield return m_Routine.Current;
		if (IsRunning)
			Finish(false);
	}

	public void Kill()
	{
		if (!IsRunning)
			return;
		if (m_Coroutine != null)
			JobManager.Instance.StopCoroutine(m_Coroutine);
		Finish(true);
	}

	/// <summary>Kills the job after the given game seconds if it is still running then.</summary>
	public void Kill(float delay)
	{
		JobManager.Instance.StartCoroutine(KillAfter(delay));
	}

	IEnumerator KillAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		Kill();
	}

	void Finish(bool killed)
	{
		IsRunning = false;
		JobManager.Instance.Remove(this);
		if (OnJobComplete != null)
			OnJobComplete(killed);
	}
}
