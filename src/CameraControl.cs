/*
 * Drives a Unity camera that follows a spawned player during a race, eases to a fixed finish-line
 * stop point after it, and sizes the tk2dCamera resolution scale from the screen. It also plays
 * music and sound effects through one AudioSource. Messenger events run its lifecycle: Awake
 * registers the handlers, "PlayerSpawnComplete" supplies the target, follow transform and
 * controller and hooks up the parallax background, and "StopCamera"/"EnableCamera" toggle the
 * component. Update reads m_FollowTransform and m_FollowController, so the spawn event must arrive
 * before m_RaceStarted is set. Start needs m_LastSpawnPoint assigned.
 */
using UnityEngine;
using System.Timers;
public class CameraControl : MonoBehaviour
{
    public EZParallax m_ParallaxController;
	 /// <summary>
	 /// Static, so the value carries across scene loads; with one entry, StartBgMusic's (0 + 1) % 1
	 /// always gives index 0.
	 /// </summary>
	 private static int _TRACK_INDEX = 0;
	private static string[] _TRACKS = {"Ninjump-Game"};
	private static string _RESOURCE_FOLDER = "RaceMusic";
	private enum _ZoomType {
		None,
		ZoomIn,
		ZoomOut
	};
	
	/// <summary>
	/// Builds a Resources path such as "RaceMusic/Ninjump-Game" for Resources.Load in StartBgMusic.
	/// </summary>
	private static string _TRACK_RESOURCE_PATH {
		get {
			return string.Format("{0}/{1}", _RESOURCE_FOLDER, _TRACKS[_TRACK_INDEX]);
		}
	}
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; PlayerSpawnComplete ignores the event while it is
	/// null.
	/// </summary>
	public static CameraControl instance;
	public bool m_RaceStarted;
	public bool m_RaceFinished;
	public Transform m_Target;
	public Transform m_ThisTransform;
	public Transform m_FollowTransform;
	PlayerController m_FollowController;
	bool m_Update;
	public GameObject m_LastSpawnPoint;
	AudioSource _AudioSourceComponent;
	public Vector3 m_FinishLineCameraStopPoint;
	Camera m_MainCamera;
	
	/// <summary>
	/// The resolution methods raise these three to 1.5, 3 and 1.5 on tall, dense screens.
	/// </summary>
	float _CurrentZoomScale = 1f;
	float _DefaultZoomScale = 1f;
	float _MinZoomScale = 2f;
	/// <summary>
	/// Vertical follow rate: Update eases it toward 20 during fast falls and back toward 5
	/// otherwise.
	/// </summary>
	float m_UpdateDelta = 5f;

	 _ZoomType _ZoomStatus;
	/// <summary>
	/// Awake runs before any Start, so spawn events sent from other objects' Start calls still
	/// reach these handlers.
	/// </summary>
	void Awake()
	{
		instance = this;
		Messenger.AddListener<GameObject>("StopCamera", StopCamera);
		Messenger.AddListener<GameObject>("PlayerSpawnComplete", PlayerSpawnComplete);
		Messenger.AddListener<GameObject>("EnableCamera", EnableCamera);
	}
	
	/// <summary>
	/// Unregisters the same three handlers so Messenger keeps no delegates into a destroyed
	/// component.
	/// </summary>
	void OnDestroy()
	{
		instance = null;
		Messenger.RemoveListener<GameObject>("StopCamera", StopCamera);
		Messenger.RemoveListener<GameObject>("PlayerSpawnComplete", PlayerSpawnComplete);
		Messenger.RemoveListener<GameObject>("EnableCamera", EnableCamera);
	}

    void Start()
    {
		m_ThisTransform = transform;
		m_RaceStarted = false;
		m_MainCamera = this.GetComponent<Camera>();
		// Replaces any overrides with a single entry sized to the current screen;
		// SetAndroidCameraResolution then picks its scale.
		tk2dCamera.Instance.resolutionOverride = new tk2dCameraResolutionOverride[1];
		tk2dCamera.Instance.resolutionOverride[0] = new tk2dCameraResolutionOverride();
		tk2dCamera.Instance.resolutionOverride[0].width = Screen.width;
		tk2dCamera.Instance.resolutionOverride[0].height = Screen.height;
			SetAndroidCameraResolution();
		// Starts the camera 250 units left of and 450 below the last spawn point, keeping its own
		// z.
		tk2dCamera.Instance.transform.position = new Vector3(m_LastSpawnPoint.transform.position.x - 250f, m_LastSpawnPoint.transform.position.y - 450f, tk2dCamera.Instance.transform.position.z);
		tk2dCamera.Instance.UpdateCameraMatrix();
		_AudioSourceComponent = GetComponent<AudioSource>();
		// With music enabled the source is stopped here; StartBgMusic later assigns a clip and
		// plays it.
		if(Settings.IsBackgroundMusicOn) {
			_AudioSourceComponent.Stop();
		}
					Util.Log(" width: " + Screen.width + " Screen height: " + Screen.height + " dpi: " + Screen.dpi + " Camera Scale: " + tk2dCamera.Instance.resolutionOverride[0].scale);		
				_ZoomStatus = _ZoomType.None;			
				ScreenFade.Fade(Color.white, 1.0f, 0.0f, 1.0f,0,false,null, null);
    }
	
	void SetIPhoneCameraResolution()
	{
			// First match wins and the third test checks width too: at 960x640 the height fails
			// the first two ranges but passes width <= 960 and height <= 640, giving 0.43.
			if(Screen.height >= 320 && Screen.height < 480)
			{
				tk2dCamera.Instance.resolutionOverride[0].scale = 0.36f;
			}
			else if(Screen.height >= 480 && Screen.height < 600)
			{
				tk2dCamera.Instance.resolutionOverride[0].scale = 0.5f;
			}
			else if(Screen.width <= 960 && Screen.height <= 640)
			{
				tk2dCamera.Instance.resolutionOverride[0].scale = 0.43f;
			}
			else if(Screen.height >= 600 && Screen.height < 650)
			{
				tk2dCamera.Instance.resolutionOverride[0].scale = 0.48f;
			}
			else if(Screen.height >= 650 && Screen.height < 1000)
			{
				tk2dCamera.Instance.resolutionOverride[0].scale = 0.54f;
			}
			else if(Screen.height >= 1000 && Screen.height < 1200)
			{
				tk2dCamera.Instance.resolutionOverride[0].scale = 0.75f;
			}
			else if(Screen.height <= 1600)
			{
				tk2dCamera.Instance.resolutionOverride[0].scale = 0.88f;
			}
			else if(Screen.height > 1600)
			{
				tk2dCamera.Instance.resolutionOverride[0].scale = 1f;
			}
		
		if(Screen.width > 1000 && Screen.width <= 1024) 
		{
			tk2dCamera.Instance.ZoomFactor = 0.8f;
		}
		
		if(Screen.height > 768 && Screen.dpi > 440)
		{
			_MinZoomScale = 3f;
			_DefaultZoomScale = 1.5f;
			_CurrentZoomScale = 1.5f;
		}
	}
	
	void SetAndroidCameraResolution()
	{
		// Heights below 320 and heights of 1440 or more that fail both dpi tests (such as 1440 at
		// dpi 400) set no scale and keep the new override's own value.
		if(Screen.height >= 320 && Screen.height <= 480)
		{
			tk2dCamera.Instance.resolutionOverride[0].scale = 0.36f;
		}
		else if(Screen.height > 480 && Screen.height < 600)
		{
			tk2dCamera.Instance.resolutionOverride[0].scale = 0.43f;
		}
		else if(Screen.height >= 600 && Screen.height < 650)
		{
			tk2dCamera.Instance.resolutionOverride[0].scale = 0.58f;
		}
		else if(Screen.height >= 650 && Screen.height < 1000)
		{
			tk2dCamera.Instance.resolutionOverride[0].scale = 0.54f;
		}
		else if(Screen.height >= 1000 && Screen.height < 1200)
		{
			tk2dCamera.Instance.resolutionOverride[0].scale = 0.8f;
		}
		else if(Screen.height >= 1200 && Screen.height < 1400)
		{
			tk2dCamera.Instance.resolutionOverride[0].scale = 1.06f;
		}
		else if(Screen.height >= 1400 && Screen.height < 1440)
		{
			tk2dCamera.Instance.resolutionOverride[0].scale = 1.12f;
		}
		else if(Screen.height >= 1440 && Screen.height < 1500 && Screen.dpi > 490)
		{
			tk2dCamera.Instance.resolutionOverride[0].scale = 1.06f;
		}
		else if(Screen.height >= 1440 && Screen.dpi < 300)
		{
			tk2dCamera.Instance.resolutionOverride[0].scale = 0.9f;
		}
		
		// Only widths from 1001 to 1024 get this ZoomFactor.
		if(Screen.width > 1000 && Screen.width <= 1024) 
		{
			tk2dCamera.Instance.ZoomFactor = 0.9f;
		}
		
		if(Screen.height > 768 && Screen.dpi > 440)
		{
			_MinZoomScale = 3f;
			_DefaultZoomScale = 1.5f;
			_CurrentZoomScale = 1.5f;
		}
		
	}
	
	float _ZoomXFactor = 0.4f;
	// Update is called once per frame
	void Update()
	{
		if(m_Target != null) {
			var cameraPosition = Camera.mainCamera.WorldToViewportPoint(m_Target.position);			
			// After the finish, while the camera is left of the stop point it eases toward that x
			// at the player's height and returns early, skipping the normal follow below.
			if(m_RaceFinished) {
				if(m_ThisTransform.position.x < m_FinishLineCameraStopPoint.x) {
					Vector3 position = m_FollowTransform.position;
					position.x = m_FinishLineCameraStopPoint.x;
					Vector3 endPosition = new Vector3(position.x, position.y, m_ThisTransform.position.z);
					m_ThisTransform.position = Vector3.Lerp(m_ThisTransform.position, endPosition, Time.deltaTime * 5f);
					return;
				}
			}
			if(m_RaceStarted) {
				Vector3 camPos = m_FollowTransform.position;
				// The factor deltaTime * 5 closes about 8% of the gap per frame at 60 fps.
				camPos.x = Mathf.Lerp(m_ThisTransform.position.x, camPos.x, Time.deltaTime * 5f);
				// While airborne and falling faster than 200 units per second, the vertical rate
				// rises toward 20 so the camera keeps up with the drop.
				if(!m_FollowController.controller.isGrounded && m_FollowController.movement.verticalSpeed < -200f) {
					m_UpdateDelta = Mathf.Lerp(m_UpdateDelta, 20f, Time.deltaTime * 4f);
					camPos.y = Mathf.Lerp(m_ThisTransform.position.y, camPos.y, Time.deltaTime * m_UpdateDelta);
				} else {
					m_UpdateDelta = Mathf.Lerp(m_UpdateDelta, 5f, Time.deltaTime * 2f);
					camPos.y = Mathf.Lerp(m_ThisTransform.position.y, camPos.y, Time.deltaTime * m_UpdateDelta);
				}
				camPos.z = m_ThisTransform.position.z;
				m_ThisTransform.position = camPos;     
            }
        }
        else {
                
        }
    }

    /// <summary>
    /// Casts 4000 units straight down and returns 0 on a miss; the distance is measured to the hit
    /// object's origin, not the hit point.
    /// </summary>
    float GetDistanceFromGround()
    {
        RaycastHit hit;
        Physics.Raycast(m_FollowTransform.position, Vector3.down, out hit, 4000);
        if(null == hit.transform) {
            return 0;
        }
        float dist = (m_FollowTransform.position.y - hit.transform.position.y);
        return dist;
    }

    /// <summary>
    /// Disables this component so Update stops running; after the finish it also detaches the
    /// parallax controller's camera.
    /// </summary>
    void StopCamera(GameObject go)
	{
		if(this != null) {
        	GetComponent<CameraControl>().enabled = false;
		}
		if(m_RaceFinished) {
			m_ParallaxController.m_mainCamera = null;
		}
    }

    void EnableCamera(GameObject go)
    {
		if(this != null) {
        	GetComponent<CameraControl>().enabled = true;
		}
    }

	void EnableParallaxBackground() 
	{
		// Clears any pending Invoke of this method so a scheduled call does not run the setup a
		// second time.
		CancelInvoke("EnableParallaxBackground");
		m_ParallaxController.AssignCamera(gameObject, false);
		m_ParallaxController.AssignPlayer(m_Target.gameObject, true);
	}
	
	public void MoveParallaxBGToFinishLine(Vector3 pos)
	{
		m_ParallaxController.m_StopUpdate = true;
		m_ParallaxController.MoveBGToPosition(pos);
	}
	
	public void PlayerSpawnComplete(GameObject player)
	{
		// The player needs a direct child named "FollowTransform", which becomes the point Update
		// follows.
		if(null != instance && null != gameObject && gameObject.activeInHierarchy) {
			m_Target = player.transform;
			m_FollowTransform = m_Target.Find("FollowTransform").transform;
			EnableParallaxBackground();
			m_FollowController = player.GetComponent<PlayerController>();
		}
	}
	
	public void PlaySoundEffect(AudioClip clip) {
		// Fetched lazily in case a sound plays before Start has cached the source.
		if(null == _AudioSourceComponent) {
			_AudioSourceComponent = GetComponent<AudioSource>();
		}
		if(Settings.IsSoundFxOn) {
			_AudioSourceComponent.PlayOneShot(clip);
		}
	}
	
	public void StartBgMusic() {
		if(Settings.IsBackgroundMusicOn) {
		_TRACK_INDEX = (_TRACK_INDEX + 1) % _TRACKS.Length;
		_AudioSourceComponent.clip = Resources.Load(_TRACK_RESOURCE_PATH, typeof(AudioClip)) as AudioClip;
		_AudioSourceComponent.volume = 0.5f;
		_AudioSourceComponent.Play();
		}
	}
	
	/// <summary>
	/// Raises volume by 0.1 per second until it reaches 0.2.
	/// </summary>
	void FadeIn(float deltaTime) {
		if(_AudioSourceComponent.volume < 0.2f) {
			_AudioSourceComponent.volume += 0.1f * deltaTime;
		}
	}
	
	public void FadeOutMusic() {
		// Ticks once per second starting now; the overload below waits startInSeconds and then
		// ticks every 0.1 seconds.
		InvokeRepeating("FadeOut", 0f, 1f);
	}
	
	public void FadeOutMusic(float startInSeconds) {
		InvokeRepeating("FadeOut", startInSeconds, 0.1f);
	}
	
	/// <summary>
	/// Each tick takes 0.04 off the volume; starting from 0.5 that is 13 ticks before the next one
	/// cancels the repeat.
	/// </summary>
	void FadeOut() {
		if(_AudioSourceComponent.volume > 0f) {
			_AudioSourceComponent.volume -= 0.04f;
		}
		else {
			CancelInvoke("FadeOut");
		}
	}

		
	/// <summary>
	/// False with no camera; otherwise only viewport x is tested, so points up to one screen width
	/// right of the view count as inside.
	/// </summary>
	public bool IsPointInViewPort(Vector3 point) {
		if(null == m_MainCamera) {
			return false;
		}
		var viewportPoint = m_MainCamera.WorldToViewportPoint(point);
		if(viewportPoint.x < 0 || viewportPoint.x > 2) {
			return false;
		}
		return true;
	}
}

public class ResolutionScaleFactors
{
}
