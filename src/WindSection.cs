using UnityEngine;

public class WindSection : MonoBehaviour {

	public GameObject	m_WindsetionPrefab;

	public bool			m_Done = false;
	// Use this for initialization
	void Start ()
	{
		// Calls SpawnWindMesh at once, then every 2 seconds.
		InvokeRepeating ("SpawnWindMesh", 0.0f, 2.0f);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void SpawnWindMesh ()
	{
	}
}
