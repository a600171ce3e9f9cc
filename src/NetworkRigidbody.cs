using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves another client's copy of a racer (a ghost) to the positions its owner sends, carried on
/// by the last velocity until the next one arrives; keeps the recent send delays as the ping.
/// </summary>
public class NetworkRigidbody : MonoBehaviour
{
	public bool m_StopFinishLineExtrapolation;
	Vector3 m_TargetPosition;
	Vector3 m_Velocity;
	bool m_bReceived;
	List<float> m_Delays = new List<float>();

	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		PlayerController controller = GetComponent<PlayerController>();
		Vector3 position = transform.position;
		Vector3 velocity = controller.movement.velocity;
		stream.Serialize(ref position);
		stream.Serialize(ref velocity);
		if (!stream.isWriting)
		{
			m_TargetPosition = position;
			m_Velocity = velocity;
			m_bReceived = true;
			m_Delays.Add(Mathf.Max(0f, (float)(PhotonNetwork.time - info.timestamp)));
			if (m_Delays.Count > 10)
			{
				m_Delays.RemoveAt(0);
			}
		}
	}

	void Update()
	{
		if (!m_bReceived)
		{
			return;
		}
		if (!m_StopFinishLineExtrapolation)
		{
			m_TargetPosition += m_Velocity * Time.deltaTime;
		}
		transform.position = Vector3.Lerp(transform.position, m_TargetPosition, Time.deltaTime * 10f);
	}

	/// <summary>
	/// Mean delay of the recent updates, in seconds.
	/// </summary>
	public float GetAveragePing()
	{
		if (m_Delays.Count == 0)
		{
			return 0f;
		}
		float sum = 0;
		foreach (float delay in m_Delays)
		{
			sum += delay;
		}
		return sum / m_Delays.Count;
	}

	/// <summary>
	/// Shows a hit on the ghost: its motor state for the given time, then running again.
	/// </summary>
	public void SimulateAnimation(PlayerStates state, float duration)
	{
		GetComponent<PlayerController>().mPlayerMotor.playerState = state;
		CancelInvoke("EndSimulatedAnimation");
		Invoke("EndSimulatedAnimation", duration);
	}

	void EndSimulatedAnimation()
	{
		GetComponent<PlayerController>().mPlayerMotor.playerState = PlayerStates.Run;
	}
}
