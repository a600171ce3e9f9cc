using UnityEngine;
using Spine;

/// <summary>
/// Note: In addition to this script, we also need to create two layers in Edit -> Project settings -> 
/// Tags and layers. Those layers are called "background" and "foreground". The background should be before
/// the foreground.
/// </summary>
public class SkeletonSortLayerScript : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		SkeletonAnimation obj = gameObject.GetComponent<SkeletonAnimation>();

		if (null == obj)
		{
			obj = gameObject.GetComponentInChildren<SkeletonAnimation>();
		}

		// This sorting layer must exist in the project settings. Order 5 draws above lower orders
		// in "foreground".
		obj.renderer.sortingLayerName = "foreground";
		obj.renderer.sortingOrder = 5;
	}
}
