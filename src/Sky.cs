using UnityEngine;

public class Sky : MonoBehaviour {

	public float m_SkyMoveSpeed;

	//Doing this to cyclically move the sky in the direction of the player
	private GameObject m_Player;
	private PlatformControllerBase m_PlayerController;
	public float m_fCachedGameSpeed;
	// Use this for initialization

	void	Start ()
	{
	}
	// Update is called once per frame
	void	Update ()
	{
		// Speed is m_SkyMoveSpeed alone; m_fCachedGameSpeed is not read here.
		transform.Translate (Vector3.up * m_SkyMoveSpeed * Time.deltaTime, Space.World);
	}

	void	PlayerSpawnComplete (GameObject go)
	{
		// Expects go to carry a PlatformControllerBase.
		m_Player = go;
		m_PlayerController = go.GetComponent<PlatformControllerBase> ();
		m_fCachedGameSpeed = m_PlayerController.GetSpeed ();
	}
}
