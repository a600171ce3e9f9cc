/*
 * Lays out one end-of-race call-to-action card from a RaceCallToAction: picture or sprite icon,
 * name, rank, league shield, more button, description and arrow. PopulateLeague does everything in
 * one pass and counts hidden elements to decide whether the message gets a wider, larger layout.
 * Online pictures download into m_FacebookPicture through OnImageLoaded, and OnDestroy removes the
 * pending callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RaceEndCallToActionPrefab : MonoBehaviour
{
    public GameObject m_PlayerProfile;
    public UITexture m_FacebookPicture;

    public UILabel m_PlayerName;
    public GameObject m_PlayerNameBase;
    public UILabel m_Rank;
    public UISprite m_RankBG;
    public UISprite m_LeagueIcon;

    public UILabel m_Message;
    private string m_AvatarURL;

    public UISprite m_ProfileIcon;
    public UISprite m_Arrow;

    public GameObject m_MoreButton;
    private static Dictionary<string, int> s_ArrowValues;

    void Start()
    {
    }

    public void PopulateLeague(RaceCallToAction callToAction)
    {
        // A null call to action leaves the card as it was.
        if (null == callToAction)
        {
            return;
        }

        // An online picture is downloaded. "default_avatar", in any case, shows the picture slot
        // without loading anything. Any other non-empty name is used as a sprite in place of the
        // profile. An empty name changes neither.
        if (callToAction.IsOnlinePicture)
        {
            m_AvatarURL = callToAction.Picture;
            FacebookPictureDownloader.DownloadPictureFromURL(m_AvatarURL, OnImageLoaded);
            m_ProfileIcon.gameObject.SetActive(false);
        }
        else if(String.Compare(callToAction.Picture, "default_avatar", true) == 0)
        {
            m_ProfileIcon.gameObject.SetActive(false);
            m_FacebookPicture.gameObject.SetActive(true);
        }
        else if (!String.IsNullOrEmpty(callToAction.Picture))
        {
            m_ProfileIcon.gameObject.SetActive(true);
            m_PlayerProfile.SetActive(false);
            m_ProfileIcon.spriteName = callToAction.Picture;
            m_ProfileIcon.MakePixelPerfect();
            // "boost_cards" keeps its pixel-perfect size with y set to 0 and z to 1; every other
            // sprite is scaled to 35%.
            if(String.Compare(callToAction.Picture, "boost_cards", true) == 0)
            {
                m_ProfileIcon.transform.localPosition = new Vector3(m_ProfileIcon.transform.localPosition.x,0,1);
            }
            else
                m_ProfileIcon.transform.localScale = new Vector3(0.35f, 0.35f, 1);
        }

        // This is a case-insensitive match against the local username; for "You" the name base is
        // narrowed to half its width.
        if (String.Compare(callToAction.Title, PlayerProfile.Username, true) == 0)
        {
            m_PlayerName.text = "You";
            m_PlayerNameBase.transform.localScale = new Vector3(0.5f, m_PlayerNameBase.transform.localScale.y, m_PlayerNameBase.transform.localScale.z);
            m_RankBG.spriteName = "Podium_rank_base_player";
        }
        else
        {
            m_PlayerName.text = callToAction.Title;
            m_RankBG.spriteName = "Podium_rank_base_others";
        }

        // Counts hidden elements. For example, no shield and no more button give 2, which widens
        // the message to 264 with font size 38.
        int iconCount = 0;
        m_Rank.text = callToAction.RankText;
        if (String.IsNullOrEmpty(callToAction.RankText))
        {
            // Nothing here turns the rank background back on once it is hidden.
            m_RankBG.gameObject.SetActive(false);
        }

        if (!String.IsNullOrEmpty(callToAction.ShieldIcon))
        {
            m_LeagueIcon.gameObject.SetActive(true);
            m_LeagueIcon.spriteName = callToAction.ShieldIcon;
          
        }
        else
        {
            ++iconCount;
            m_LeagueIcon.gameObject.SetActive(false);
        }

        // The more button needs league data and player level 4 or above.
        if (NinjumpAPI.League == null || PlayerProfile.Level < 4)
        {
            ++iconCount;
            m_MoreButton.SetActive(false);
        }
        else
        {
            m_MoreButton.SetActive(true);
        }

        m_Message.text = callToAction.Description;

        if (iconCount == 2)
        {
            m_Message.width = 264;
            m_Message.fontSize = 38;
        }

        if (!String.IsNullOrEmpty(callToAction.Arrow))
        {
            m_Arrow.gameObject.SetActive(true);
            // Up and down rotate the arrow by ±90° about z, and middle shifts it 5 units right;
            // any other string shows the arrow unchanged.
            switch (callToAction.Arrow)
            {
                case "up_arrow":
                    {
                        m_Arrow.transform.localRotation = Quaternion.AngleAxis(90, Vector3.forward);
                        break;
                    }
                case "down_arrow":
                    {
                        m_Arrow.transform.localRotation = Quaternion.AngleAxis(-90, Vector3.forward);
                        break;
                    }
                case "middle_arrow":
                    {
                        m_Arrow.transform.localPosition = new Vector3(m_Arrow.transform.localPosition.x + 5, m_Arrow.transform.localPosition.y, m_Arrow.transform.localPosition.z);
                        break;
                    }
            }
        }
        else
        {
            m_Arrow.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        FacebookPictureDownloader.RemoveCallbackForKey(m_AvatarURL);
    }

    void OnImageLoaded(Texture2D texture)
    {
        if (null != texture)
        {
            m_FacebookPicture.mainTexture = texture;
        }
    }
}
