/*
 * Polls the particle system, including its children, twice a second and, once nothing is alive,
 * deactivates or destroys its GameObject.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {
	public bool OnlyDeactivate;
	
	void OnEnable() {
		StartCoroutine( "CheckIfAlive" );	
	}
	
	IEnumerator CheckIfAlive () {
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			if(!particleSystem.IsAlive(true)) {
				if(OnlyDeactivate) {
					this.gameObject.SetActive(false);
				}
				else {
					GameObject.Destroy(gameObject);
				}
				// Ends the coroutine; OnEnable starts it again on reactivation.
				break;
			}
		}
	}
}
