/*
 * One race-result row: name, time, avatar, a ghost-or-player frame and three card sprites.
 * ShowFacebookPicture fetches the avatar, remotely if the string contains "http" and locally
 * otherwise. OnImageLoaded applies the result, and OnDestroy drops the pending callback for that
 * key.
 */
using UnityEngine;
using System;

public class PlayerResultItem : MonoBehaviour
{
    public UILabel m_PlayerName;
    public UILabel m_PlayerTime;
    public UITexture m_FacebookPicture;
    public GameObject m_GhostFrame;
    public GameObject m_PlayerFrame;
    private string m_FacebookID;

    // Cards UI
    public UISprite m_CardUsed_01;
    public UISprite m_CardUsed_02;
    public UISprite m_CardUsed_03;

    public GameObject m_CardPanel;
    public GameObject m_BG;

    private string m_AvatarURL;

    public string m_Username
    {
        get
        {
            // Example: a label of "Ninja" yields "ninja".
            return m_PlayerName.text.ToLower();
        }
    }

    public void ShowFacebookPicture(string avatarURL, bool isPlayer)
    {
        
        // With an empty URL no picture is requested and m_AvatarURL keeps its earlier value, but
        // the frames are still set.
        if (!String.IsNullOrEmpty(avatarURL))
        {
            m_AvatarURL = avatarURL;
            if (avatarURL.Contains("http"))
            {
                FacebookPictureDownloader.DownloadPictureFromURL(avatarURL, OnImageLoaded);
            }
            else
            {
                FacebookPictureDownloader.GetLocalPicture(avatarURL, OnImageLoaded);
            }
        }

        m_GhostFrame.SetActive(!isPlayer);
        m_PlayerFrame.SetActive(isPlayer);
    }

    void OnDestroy()
    {
        FacebookPictureDownloader.RemoveCallbackForKey(m_AvatarURL);
    }

    void OnImageLoaded(Texture2D texture)
    {
        // A null texture leaves the previous picture in place.
        if (null != texture)
        {
            m_FacebookPicture.mainTexture = texture;
        }
    }
}
