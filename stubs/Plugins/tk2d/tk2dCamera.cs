// Stand-in for 2D Toolkit's tk2dCamera and tk2dCameraResolutionOverride: keeps the zoom and per-resolution scale; no rendering.
using System;
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	static tk2dCamera s_Instance;

	public tk2dCameraResolutionOverride[] resolutionOverride = new tk2dCameraResolutionOverride[0];
	public float ZoomFactor = 1f;

	/// <summary>The scene's 2D camera; the scene would have held one, so one is made when none is there.</summary>
	public static tk2dCamera Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType<tk2dCamera>();
				if (s_Instance == null)
					s_Instance = new GameObject("tk2dCamera").AddComponent<tk2dCamera>();
			}
			return s_Instance;
		}
	}

	void Awake()
	{
		s_Instance = this;
	}

	/// <summary>Nothing is drawn, so there is no projection to rebuild.</summary>
	public void UpdateCameraMatrix()
	{
	}
}

[Serializable]
public class tk2dCameraResolutionOverride
{
	public int width;
	public int height;
	public float scale = 1f;
}
