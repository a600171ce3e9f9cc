// Stand-in for the iTween tweening library (Hash, MoveTo, ScaleTo, EaseType): tweens a transform over game time after its delay,
// then sends the "oncomplete" message (to "oncompletetarget", with "oncompleteparams") and removes itself; no rendering.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only four of iTween's ease types exist here, so an "easetype" name outside them, such as a
	/// bounce or spring ease, makes Enum.Parse throw in Launch.
	/// </summary>
	public enum EaseType { linear, easeInExpo, easeOutExpo, easeOutCubic }

	string m_Type;
	Hashtable m_Args;
	float m_Delay;
	float m_Duration;
	float m_Elapsed;
	bool m_Started;
	bool m_IsLocal;
	EaseType m_Ease;
	Vector3 m_From;
	Vector3 m_To;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "move");
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "scale");
	}

	/// <summary>Keys are read without case, as iTween does; a new tween of the same kind replaces the running one.</summary>
	static void Launch(GameObject target, Hashtable args, string type)
	{
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry entry in args)
			clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;

		foreach (iTween running in target.GetComponents<iTween>())
		{
			if (running.m_Type == type)
			{
				running.m_Args = null;
				Destroy(running);
			}
		}

		iTween tween = target.AddComponent<iTween>();
		tween.m_Type = type;
		// Only delay, time, islocal, easetype, position or scale, x, y, z and the oncomplete keys
		// are read; iTween's looptype, onstart, onupdate and ignoretimescale are ignored here.
		tween.m_Args = clean;
		tween.m_Delay = clean.Contains("delay") ? Convert.ToSingle(clean["delay"]) : 0f;
		tween.m_Duration = clean.Contains("time") ? Convert.ToSingle(clean["time"]) : 1f;
		tween.m_IsLocal = clean.Contains("islocal") && Convert.ToBoolean(clean["islocal"]);
		object ease = clean["easetype"];
		tween.m_Ease = ease == null ? EaseType.easeOutExpo
			: ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true) : (EaseType)ease;
	}

	void Update()
	{
		if (m_Args == null)
			return;
		if (m_Delay > 0f)
		{
			m_Delay -= Time.deltaTime;
			return;
		}
		if (!m_Started)
		{
			m_Started = true;
			m_From = Current;
			m_To = Target(m_From);
		}
		m_Elapsed += Time.deltaTime;
		float t = m_Duration > 0f ? Mathf.Clamp01(m_Elapsed / m_Duration) : 1f;
		Current = m_From + (m_To - m_From) * Ease(t);
		if (t >= 1f)
			Complete();
	}

	Vector3 Current
	{
		get
		{
			if (m_Type == "scale")
				return transform.localScale;
			return m_IsLocal ? transform.localPosition : transform.position;
		}
		set
		{
			if (m_Type == "scale")
				transform.localScale = value;
			else if (m_IsLocal)
				transform.localPosition = value;
			else
				transform.position = value;
		}
	}

	Vector3 Target(Vector3 from)
	{
		Vector3 to = from;
		object whole = m_Args[m_Type == "scale" ? "scale" : "position"];
		if (whole is Vector3)
			to = (Vector3)whole;
		if (m_Args.Contains("x"))
			to.x = Convert.ToSingle(m_Args["x"]);
		if (m_Args.Contains("y"))
			to.y = Convert.ToSingle(m_Args["y"]);
		if (m_Args.Contains("z"))
			to.z = Convert.ToSingle(m_Args["z"]);
		return to;
	}

	float Ease(float t)
	{
		switch (m_Ease)
		{
			case EaseType.easeInExpo: return Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
			default: return t;
		}
	}

	void Complete()
	{
		Current = m_To;
		Hashtable args = m_Args;
		m_Args = null;
		Destroy(this);
		string method = args["oncomplete"] as string;
		if (!string.IsNullOrEmpty(method))
		{
			GameObject receiver = args["oncompletetarget"] as GameObject ?? gameObject;
			receiver.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}
}
