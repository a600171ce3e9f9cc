using UnityEngine;

/// <summary>
/// The behaviour a trap or portal delegates to: offline (TrapNormal, PortalNormal) or networked
/// (TrapNetworked, PortalNetworked), chosen by game mode when the object wakes.
/// </summary>
public interface iBullet
{
	void Start(GameObject go);
	void Update();
	void OnTriggerEnter(Collider incoming);
}
