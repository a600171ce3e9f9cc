using UnityEngine;

/// <summary>
/// Sits on a racer's "Dodger" child: a computer racer jumps over an egg or rocket that enters it,
/// with the odds m_fDodgePercentage.
/// </summary>
public class AIDodge : MonoBehaviour
{
	public float m_fDodgePercentage = 50f;

	void OnTriggerEnter(Collider incoming)
	{
		PlayerController racer = transform.parent.GetComponent<PlayerController>();
		BulletBase bullet = incoming.GetComponent<BulletBase>();
		if (null == bullet || racer.CompareTag("Player") || bullet.m_PlayerFiredThisPower == racer || racer.FinishedRace)
		{
			return;
		}
		if (Random.Range(0f, 100f) < m_fDodgePercentage)
		{
			racer.Dodge();
		}
	}
}
