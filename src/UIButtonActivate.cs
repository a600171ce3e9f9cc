using UnityEngine;

/// <summary>
/// Simple script that activates or deactivates another object based on state.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick ()
	{
		// A missing target makes the click do nothing.
		if (target != null) NGUITools.SetActive(target, state);
	}
}
