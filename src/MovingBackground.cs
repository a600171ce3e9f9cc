/*
 * Scrolls one parallax background layer with the player once the "PlayerSpawnComplete" message has
 * supplied the controller. At set intervals it checks whether the layer's end marker has left the
 * screen and passes the layer to BackgroundManager. BackgroundManager can move the layer through
 * GotTheEndPoint, which pauses checks for a time. In edit mode it sizes the quad to the texture
 * and places the end marker.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MovingBackground : MonoBehaviour {
	
	public float m_fHorizontalSpeedFactor;
	public float m_fVerticalSpeedFactor;

	public Transform m_EndOfBG;

	public float m_fCheckInterval;
	
	private GameObject m_NextBackgroundGameObject;
	
	private bool m_bIsPrefab;
	private bool m_bGetFromPool;		
	private bool m_bSpawnNextBackground;
	
	private float m_fSavedCheckTime;
	
	private float m_fCachedGameSpeed;
	
	public int m_iParallaXLevel; // 0 is the farthest/slowest speed, 1 is the middle, 2 is the closest

	private bool m_bInitialsed;

	private bool m_Done;

	private GameObject m_Player;

	private PlatformControllerBase m_PlayerController;

	public bool m_bReAarrengeComplete;

	public float m_fReArrengeTime;	

	private float m_fHalfOfScreen;

	private bool m_StopScrolling;

	public float m_fTextureWidth;
	public float m_fTextureHeight;
	
	

	void Awake() {
		
		Messenger.AddListener<GameObject>("PlayerSpawnComplete",PlayerSpawnComplete);
		
	}
	
	void OnEnable() {
		
		m_fSavedCheckTime	= Time.time;
		m_bInitialsed		= true;
		m_bReAarrengeComplete	= true;
		m_fHalfOfScreen			= Screen.width * 0.5f;
	}
	
	void Update()
	{
		if(Application.isPlaying)
		{
			if(m_StopScrolling)
			{
				return;
			}
		
			if(!m_bInitialsed)
			{
				OnEnable();
				m_bInitialsed	= true;
			}
			
			if (m_PlayerController != null)
			{
				// Below a speed of 1 the layer is held still, so small drift does not scroll it.
				if(m_PlayerController.GetVelocity().magnitude > 1f)
				{
					m_fCachedGameSpeed	= m_PlayerController.GetSpeed();
				}
				else
				{
					m_fCachedGameSpeed	= 0f;
				}
				
				Vector3 velocity		= m_PlayerController.movement.velocity.normalized;
				
				// Only the player's direction is used here, and the game speed sets the magnitude:
				// with velocity (10,0,0), horizontal factor 0.5 and speed 8, the layer moves 4
				// units per second along x.
				Vector3 factoredVelocity = new Vector3(velocity.x * m_fHorizontalSpeedFactor,velocity.y * m_fVerticalSpeedFactor,0f);
		
				factoredVelocity		*= m_fCachedGameSpeed;
				
				transform.Translate( factoredVelocity * Time.deltaTime, Space.World);
			}
			
			if (!m_bReAarrengeComplete && Time.time - m_fSavedCheckTime > m_fReArrengeTime)
			{
				m_bReAarrengeComplete	= true;
			}
			
			// Checks are throttled to once per m_fCheckInterval, and they are skipped while a
			// rearrange pause is running.
			if(Time.time - m_fSavedCheckTime > m_fCheckInterval && m_bReAarrengeComplete)
			{			
				ScreenPointCheck();	
				
			}
		}
		else
		{

			if(renderer != null) 
			{

				Texture m_texture			= renderer.sharedMaterial.mainTexture;

				transform.localScale	= new Vector3(m_fTextureWidth,m_fTextureHeight,0f);

				Vector3 thisPosition	= transform.position;

				// Places the end marker 20 units inside the right edge of the rendered bounds, at
				// this object's height and depth.
				m_EndOfBG.position	= new Vector3(renderer.bounds.max.x - 20f,thisPosition.y,thisPosition.z);

			}
		}
	}
	
	void ScreenPointCheck()
	{
		Vector3 screenpoint	= Camera.mainCamera.WorldToViewportPoint(m_EndOfBG.transform.position);

		// A viewport x below -0.2 means the marker is past the left edge by a fifth of the screen
		// width, so the layer is handed back to be placed again.
		if(screenpoint.x < -0.2f)
		{
			BackgroundManager.instance.UpdateQueue(transform);
		}
		
		m_fSavedCheckTime = Time.time;
	}
		
	public void GotTheEndPoint(Vector3 theEnd)
	{
		transform.position	= theEnd;

		Rearrenge();
	}
	
	/// <summary>
	/// Restarting the timer and clearing the flag stop any screen checks for m_fReArrengeTime
	/// seconds after the layer is moved.
	/// </summary>
	public void Rearrenge()
	{
		m_bReAarrengeComplete			= false ;
		m_fSavedCheckTime= Time.time;
	}

	void PlayerSpawnComplete(GameObject go)
	{
		m_Player 		= go;	
		m_PlayerController	= go.GetComponent<PlatformControllerBase>();
		m_fCachedGameSpeed	= m_PlayerController.GetSpeed();
	}

	void StopScrolling()
	{
		m_StopScrolling	= true;
		
	}
}
