using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parallax background: each layer moves with the camera by its factor (0 stays, 1 follows).
/// </summary>
public class EZParallax : MonoBehaviour
{
	[System.NonSerialized]
	public GameObject m_mainCamera;
	public List<Transform> m_Layers = new List<Transform>();
	public List<float> m_LayerFactors = new List<float>();
	public bool m_StopUpdate;
	Vector3 m_LastCameraPosition;

	public void AssignCamera(GameObject cameraObject, bool moveToCamera)
	{
		m_mainCamera = cameraObject;
		m_LastCameraPosition = cameraObject.transform.position;
	}

	/// <summary>
	/// The layers follow the camera, not the runner.
	/// </summary>
	public void AssignPlayer(GameObject player, bool follow)
	{
	}

	void LateUpdate()
	{
		if (null == m_mainCamera || m_StopUpdate)
		{
			return;
		}
		Vector3 cameraPosition = m_mainCamera.transform.position;
		Vector3 delta = cameraPosition - m_LastCameraPosition;
		m_LastCameraPosition = cameraPosition;
		for (int i = 0; i < m_Layers.Count && i < m_LayerFactors.Count; i++)
		{
			m_Layers[i].position += new Vector3(delta.x, delta.y, 0) * m_LayerFactors[i];
		}
	}

	/// <summary>
	/// Shifts every layer by the runner's jump to the finish line.
	/// </summary>
	public void MoveBGToPosition(Vector3 offset)
	{
		foreach (Transform layer in m_Layers)
		{
			layer.position += new Vector3(offset.x, offset.y, 0);
		}
	}
}
