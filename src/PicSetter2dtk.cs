/*
 * Shows a profile picture in a framed 2D sprite that shrinks away after a delay. DisplayImage
 * stores the URL and, when it is not empty, asks FacebookPictureDownloader for either a local or a
 * downloaded texture, then starts a tween that scales the object to zero and ends by deactivating
 * it. OnImageLoaded passes only non-null textures to SetTexture, which rebuilds the sprite and
 * rescales it to 100 by 100 units. OnDestroy removes the callback kept under the stored URL, and
 * ShowProfilePicsOnRaceFinish reactivates the object at full scale.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class PicSetter2dtk : MonoBehaviour
{
	public GameObject m_PlayerFrame;
	public GameObject m_GhostFrame;
	public Texture2D m_nopic;
	public tk2dSpriteFromTexture m_FacebookTexture;

	string m_AvatarURL;

	private GameObject m_speechBubble;

	void Awake()
	{

	}

	void Start()
	{

	}

	void OnDestroy()
	{
		FacebookPictureDownloader.RemoveCallbackForKey(m_AvatarURL);
	}

	void OnDisable()
	{
	}

	void Hide()
	{
	}

	public void DisplayImage(string avatarURL)
	{
		m_AvatarURL = avatarURL;
		if (string.IsNullOrEmpty(avatarURL) == false)
		{
			// Any string containing "http" is downloaded, including "https" ones; anything else is
			// treated as a local picture key.
			if (!avatarURL.Contains("http"))
				FacebookPictureDownloader.GetLocalPicture (avatarURL, OnImageLoaded);
			else
				FacebookPictureDownloader.DownloadPictureFromURL(avatarURL, OnImageLoaded);
		}

		// Runs even when the URL is null or empty, so the frame still scales down after 7 s over
		// 0.5 s.
		Hashtable ht = iTween.Hash("scale", Vector3.zero, "delay", 7f, "time", 0.5f, "easetype", iTween.EaseType.easeInExpo, "onComplete", "ScaleDownCallback");
		iTween.ScaleTo(gameObject, ht);
	}

	public void SetPictureFrame(bool isPlayer)
	{
		m_PlayerFrame.SetActive(isPlayer);
		m_GhostFrame.SetActive(!isPlayer);
	}

	void ScaleDownCallback()
	{
		gameObject.SetActive(false);
	}

	public void SetSpeechBubble(GameObject speechBubble_)
	{
		if(speechBubble_)
		{
			m_speechBubble = speechBubble_;
			
			Hashtable hashTable = iTween.Hash("y", 82f, 
			                                  "delay", 7f,
			                                  "time", 0.5f,
			                                  "islocal", true,
			                                  "easetype", iTween.EaseType.easeInExpo );
			
			iTween.MoveTo(m_speechBubble, hashTable);
		}
	}

	public void ShowProfilePicsOnRaceFinish(GameObject speechBubble_)
	{
		gameObject.SetActive(true);
		gameObject.transform.localScale = Vector3.one;
	}

	void OnImageLoaded(Texture2D texture)
	{
		if (null == texture)
			return;
		
		SetTexture(texture);
	}

	void SetTexture(Texture2D tex_)
	{
		tk2dSprite sprite = m_FacebookTexture.GetComponent<tk2dSprite>();
		m_FacebookTexture.Create (m_FacebookTexture.spriteCollectionSize, tex_ , tk2dBaseSprite.Anchor.MiddleCenter);
		m_FacebookTexture.spriteCollectionSize.pixelsPerMeter = 1;

		Vector2 originalDimensions = new Vector2(100, 100);
		Vector3 currentDimentions = sprite.CurrentSprite.GetUntrimmedBounds().size;
		// Scales each axis so the sprite fills 100 units; for untrimmed bounds of 50 by 200 the
		// scale becomes (2, 0.5, 1).
		sprite.scale = new Vector3(originalDimensions.x / currentDimentions.x, originalDimensions.y / currentDimentions.y, 1);
	}
}
