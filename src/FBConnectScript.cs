using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
#if UNITY_IPHONE
using Prime31;
#endif

public class FBConnectScript : MonoBehaviour
{	
	public string m_VIAScene = "FBConnect";
	
	public GameObject m_FBConnectWithPanda;
	public GameObject m_FBConnectWithoutPanda;
	public GameObject m_FBConnectSuccessWithPanda;
	public GameObject m_FBConnectSuccessWithoutPanda;
	public GameObject m_ConnectButton;
	public GameObject m_CloseButton;
	public GameObject m_Loader;
	public GameObject m_MismatchPopup;
	public GameObject m_Parent; // The Parent object that initiated the popup - StoreScene, CharacterSelect.
	public bool m_Connected;
	
	public Character PandaCharacter { get { return CharacterManager.GetCharacterById("IGR-005"); } }
	
	void Start ()
	{
		UIEventListener.Get(m_ConnectButton).onClick+=ConnectButtonOnTap;
		UIEventListener.Get(m_CloseButton).onClick+=CloseButtonOnTap;
		
        Show();
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
		
	void HideAllTextures()
	{
		m_FBConnectWithPanda.SetActive(false);
		m_FBConnectWithoutPanda.SetActive(false);
		m_FBConnectSuccessWithPanda.SetActive(false);
		m_FBConnectSuccessWithoutPanda.SetActive(false);
		m_CloseButton.SetActive(false);
	}

    public void BackButtonPressed()
    {
        if(null != m_Parent)
        {
            if (SceneManager.CurrentScene == "Store")
            {
                StoreScene _StoreScene = m_Parent.GetComponent<StoreScene>();
                if (null != _StoreScene)
                {
                    _StoreScene.FBConnectPopupShown = false;
                }
            }
            
            if(SceneManager.CurrentScene == "RaceSelection")
            {
                CharacterSelectCarouselControl _CharacterSelect = m_Parent.GetComponent<CharacterSelectCarouselControl>();
                if(null != _CharacterSelect)
                {
                    _CharacterSelect.FBConnectPopupShown = false;
                }
            }
        }
		
		CloseButtonOnTap(null);
    }
	
	void ConnectButtonOnTap(GameObject go)
	{
        if (!GameHubManager.Facebook.IsLinked && !m_Connected)
        {
            m_Loader.SetActive(true);
            
            GameEvents.ViaScreen = "PandaRaceScreen";
            GameEvents.LogEvent("FacebookPandaPopupConnectTap", false);
            GameHubManager.Facebook.Login((GameHubState _State) =>
            {
                m_Loader.SetActive(false);
                
                if (GameHubState.Success == _State)
                {
                    ClosePopup();
                }
                else if (GameHubState.Found == _State)
                {
                    ClosePopup();
                }
                else if (GameHubState.Unlinked == _State)
                {
					bool hadPanda = PandaCharacter.IsPurchased;
					
                    m_Loader.SetActive(true);
                    
                    NinjumpAPI.UpdateFacebook((bool status, string error) => 
                    {
                        m_Loader.SetActive(false);

                        if (status)
                        {
                            GameHubManager.Facebook.UpdateState(GameHubState.Success);

                            m_Connected = true;
                            HideAllTextures();

                            if (hadPanda)
                            {
                                m_FBConnectSuccessWithoutPanda.SetActive(true);
                            }
                            else
                            {
                                m_FBConnectSuccessWithPanda.SetActive(true);
                            }
                        }
                        else
                        {
                            string _Message = String.IsNullOrEmpty(error) ? "Failed to update Facebook details. Please try again.":error;
                            Etcetera.ShowAlert("Facebook Login", _Message, "OK");
                        }
                    });
                }
                else if (GameHubState.Mismatch == _State)
                {
                    if (null == GameHubManager.Facebook.AssociatedPlayer)
                    {
                        Debug.Log("[FBConnect] - Mismatch found but Associated Player is null");
                        ClosePopup();
                    }
                    else
                    {
                        HideAllTextures();
                        ShowMismatchPopup();
                    }
                }
                
            });
        }
        else
        {
            ClosePopup();
        }
	}

    public void Show()
    {
		gameObject.SetActive(true);
		GameEvents.LogEvent("FacebookPandaPopupShown", false);
		
		HideAllTextures();
		
		if(!GameHubManager.Facebook.IsLinked)
		{
			if(PandaCharacter.IsPurchased)
			{
		       	m_FBConnectWithoutPanda.SetActive(true);
				m_CloseButton.SetActive(true);
			}
			else
			{
				m_FBConnectWithPanda.SetActive(true);
				m_CloseButton.SetActive(true);
			}
		}
		else
		{
			if(PandaCharacter.IsPurchased)
			{
				m_FBConnectSuccessWithoutPanda.SetActive(true);
			}
			else
			{
				m_FBConnectSuccessWithPanda.SetActive(true);
			}
		}
    }

    void ShowMismatchPopup()
    {
        MismatchPopupScript _MismatchScript = m_MismatchPopup.GetComponent<MismatchPopupScript>();
        
        // Set up the Mismatch popup.
        _MismatchScript.m_Parent = this.gameObject;
        _MismatchScript.Show("FACEBOOK ID IN USE", "fb_icon", "This facebook ID is associated\nwith a different username.", new PlayerInfoWidgetData(GameHubManager.Facebook.AssociatedPlayer), "YES", "NO",  (bool status) =>
        {
            if (status == true)
            {
                string _PlayerName = PlayerProfile.MismatchName;
                
                // Wipe all local user data.
                ResetUserData();
                
                // Now set the Player Name stored earlier.
                PlayerProfile.SetUserDetails(_PlayerName);
                
                // Reset PlayerProfile MismatchName.
                PlayerProfile.MismatchName = string.Empty;
                PlayerProfile.IsFacebookMismatchAvailable = false;
                
                // Logout GooglePlay.
                GameHubManager.GooglePlay.Logout();

                // Game Center stop From Successfully Login
                GameHubManager.IgnoreGameCenter = true;

                PlayerProfile.IsGameCenterMismatchAvailable = false;
                
                // Set Facebook to Success as it is linked.
                GameHubManager.Facebook.UpdateState(GameHubState.Success);

                // Finally, initiate a reload of the MainMenu.
                SceneManager.PopScenesTill("MainMenu");
                Application.LoadLevel("SplashScene");
            }
            else
            {
                PlayerProfile.MismatchName = string.Empty;
                PlayerProfile.IsFacebookMismatchAvailable = false;
                
                GameHubManager.Facebook.Logout();
                ClosePopup();
            }
        });
    }

    void ResetUserData()
    {
        // Set Reset flag to true.
        GameManager.Instance.m_bDeleteSaveData = true;
        
        // Delete all files.
        GameManager.Instance.DeleteAllLocalData();

        // Logout - Reset auth token.
        NinjumpAPI.Logout();

        //Reset Time Scale
        if(Time.timeScale == 0)
        {
            Time.timeScale = GameManager.m_fDefaultTimeScale;
        }

        //Reset Network here to make sure the network messages are reflected when changing account
        GameObject netManager = GameObject.Find("NetManager");
        if (netManager != null)
        {
            GameObject.Destroy(netManager);
        }

        //Remove Friends Game Notification Data from memory
        if (SceneManager.SceneAttributes.ContainsKey("GameInvite"))
        {
            SceneManager.SceneAttributes.Remove("GameInvite");
        }
    }
	
	void ClosePopup()
	{
		gameObject.SetActive(false);
		
		if(null != m_Parent && m_Parent != null)
		{
			StoreScene _Store = m_Parent.GetComponent<StoreScene>();
			if(null != _Store && _Store != null)
			{
				_Store.UpdateSelectButtonAndShowCharacter();
			}
			
			CharacterSelectCarouselControl _CharacterSelectScene = m_Parent.GetComponent<CharacterSelectCarouselControl>();
			if(null != _CharacterSelectScene && _CharacterSelectScene != null)
			{
				_CharacterSelectScene.UpdateJadeAndActionButton();
			}
		}
	}
	
	void CloseButtonOnTap(GameObject go)
	{
        ClosePopup();
	}
}
