/*
 * Draws this object's particles on the foreground layer, order 10.
 */
using UnityEngine;

public class ParticleSortLayerScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    particleSystem.renderer.sortingLayerName = "foreground";
        particleSystem.renderer.sortingOrder = 10;
	}
}
