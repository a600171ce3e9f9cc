using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour {

	ParticleSystem[] systems;
	
	void Awake() {
	    systems = GetComponentsInChildren<ParticleSystem>();
	    // Emission stays off until WaitFrame turns it back on and restarts every system, children
	    // included.
	    foreach (ParticleSystem p in systems)
	        p.enableEmission = false;
		
		StartCoroutine("WaitFrame");	
	}

    IEnumerator WaitFrame() {
        yield return null; // wait a frame to let Shuriken update threads with correct values when parented or simulated in Local Space
	    foreach (ParticleSystem ps in systems) {
			ps.enableEmission = true;
			ps.Play(true);
	    }
	}
}
