/*
 * Shows a profile picture on a texture, or cycles random tiles of a face sheet while a search
 * runs. DisplayImage shows the placeholder, asks FacebookPictureDownloader for the picture by
 * local key or by URL, and plays the tweens; OnImageLoaded swaps the picture in when it arrives.
 * StartSearch switches to the Searching state, which Update animates. Reset and OnDestroy remove
 * the pending download callback for the stored URL.
 */
using UnityEngine;
using System.Collections.Generic;

public class PicSetter : MonoBehaviour 
{
	private enum STATE
	{
		Searching,
		Loaded
	}
	
	STATE m_state;
	public UITexture m_FacebookTexture;
	public Texture2D m_nopic;
	public List<string> m_UiFaces;
	public float m_fps = 10.0f;
	
	int m_index = -1;
	float m_yOff;
	string m_AvatarURL;
	TweenScale m_ScaleAnimation;
	TweenPosition m_MoveAnimation;
	private Texture2D m_randompics;

	void Awake()
	{
		m_state = STATE.Loaded;
		m_ScaleAnimation = GetComponent<TweenScale>();
		m_MoveAnimation = GetComponent<TweenPosition>();  
		ChooseSearchAnimationImage();
	}

	void ChooseSearchAnimationImage() {
		// Awake calls this, so m_UiFaces needs at least one entry; the integer Random.Range
		// excludes its upper bound, so any entry can be picked.
		int randomIndex = Random.Range(0,m_UiFaces.Count);
		m_randompics = Resources.Load(string.Format("UIFaces/{0}", m_UiFaces[randomIndex])) as Texture2D;
	}

	void Start () {
		
	}

	void OnDestroy()
	{
		FacebookPictureDownloader.RemoveCallbackForKey (m_AvatarURL);
	}

	void OnDisable()
	{

	}
	
	public void Reset()
	{
		m_ScaleAnimation.enabled = false;
		m_MoveAnimation.enabled = false;
		
		m_ScaleAnimation.ResetToBeginning();
		m_MoveAnimation.ResetToBeginning();
		
		// Snaps the picture back to where both tweens start.
		transform.localScale = m_ScaleAnimation.from;
		transform.localPosition = m_MoveAnimation.from;

		if (!string.IsNullOrEmpty (m_AvatarURL)) {
			FacebookPictureDownloader.RemoveCallbackForKey (m_AvatarURL);
		}
	}
	
	public void DisplayImage(string avatarURL)
	{
		m_AvatarURL = avatarURL;
		m_FacebookTexture.mainTexture = m_nopic;
		m_FacebookTexture.uvRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		m_state = STATE.Loaded;

		if (!string.IsNullOrEmpty (avatarURL)) {
			// Any string without "http" is treated as a local picture key rather than a URL.
			if (!avatarURL.Contains ("http")) {
				FacebookPictureDownloader.GetLocalPicture (avatarURL, OnImageLoaded);
			} else {
				FacebookPictureDownloader.DownloadPictureFromURL (avatarURL, OnImageLoaded);
			}
		}

		m_ScaleAnimation.PlayForward();
		m_MoveAnimation.PlayForward();
	}
	public void ScaleDown(int newValue) 
	{
		m_FacebookTexture.SetDimensions(newValue, newValue);
	}	
	
	public void ScaleDownFrame(int newValue)
	{
		GameObject borderShadow = transform.GetChild(0).gameObject;
		borderShadow.GetComponent<UITexture>().SetDimensions(newValue, newValue);	
	}
	
	public void MoveX(float newValue)
	{
		transform.localPosition = new Vector3(newValue, transform.localPosition.y);
	}
	
	public void MoveY(float newValue)
	{
		transform.localPosition = new Vector3(transform.localPosition.x, newValue);
	}
	
	public void StartSearch()
	{
		transform.localScale = m_ScaleAnimation.from;
		transform.localPosition = m_MoveAnimation.from;		
		
		m_FacebookTexture.mainTexture = m_randompics;
		
		// The first tile is column 0.25 and one of four random rows of the 4x4 sheet, each tile a
		// quarter wide and tall.
		float[] yOffs = {0.0f, 0.25f, 0.5f, 0.75f};
		m_yOff = yOffs[Random.Range(0, yOffs.Length)];
		m_FacebookTexture.uvRect = new Rect(0.25f, m_yOff, 0.25f, 0.25f);
		
		m_state = STATE.Searching;
	}
	
	void Update () 
	{
		switch(m_state)
		{
			case STATE.Searching:
			m_fps = 10.0f;
			float time = Time.time * m_fps;
			// At 10 steps a second the counter runs 0 to 15 and wraps, and a new tile is drawn
			// only when it changes; for example, Time.time 1.23 gives 12.3, so 12.
			int index = (int)time % 16;
			
			if (index != m_index) 
			{
				m_index = index;
				// Gives 0 to 14; for example, 6 maps to column 6 % 4 = 2 (x 0.5) and row 6 / 4 = 1
				// (y 0.25).
				index = Random.Range(0,15);
				float x_off = ((index % 4) * (0.25f));
				float y_off = (((int)index / 4) * (0.25f));
				
				m_FacebookTexture.uvRect = new Rect(x_off, y_off, 0.25f, 0.25f);
				
			}
			break;
			
			case STATE.Loaded:
			break;
		}
	}

	void OnImageLoaded(Texture2D texture)
	{
		// A null texture falls back to the placeholder over the full UV rect.
		if (texture == null) 
		{
			m_FacebookTexture.mainTexture = m_nopic;
			m_FacebookTexture.uvRect = new Rect (0.0f, 0.0f, 1.0f, 1.0f);
			m_state = STATE.Loaded;

			return;
		}

		m_FacebookTexture.mainTexture = texture;		
		m_FacebookTexture.uvRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);		
		m_state = STATE.Loaded;
	}
}
