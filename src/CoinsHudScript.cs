/*
 * Shows the player's coin and jade totals from PlayerProfile and sends the add-currency button to
 * the store. The totals are redrawn on start and whenever NinjumpAPI reports a session, if
 * m_AutoRefresh is set. A tap checks for a newer version and a valid session, logs an event for
 * the current scene, then leaves networking and changes scene. AddCurrencyWithAnimation counts a
 * label up to the profile's current total with a scale pulse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinsHudScript : MonoBehaviour {
    public GameObject m_Target;
    public UILabel m_Coins;
    public UILabel m_Jades;
    public GameObject m_AddCurrencyButton;
    
    // Animation
    public GameObject m_Content;
	public AlertPopupScript m_Popup ;

    public bool m_AutoRefresh = true;
    
    #region - MonoBehaviour LifeCycle -
    void Start() {
        UIEventListener.Get(m_AddCurrencyButton).onClick += AddCurrencyButtonOnTap;
        // The event is static, so OnDestroy must remove this handler or a destroyed HUD would keep
        // getting session callbacks.
        NinjumpAPI.OnSessionReceived += OnSessionReceived;
        if (m_AutoRefresh) {
            Refresh();
        }
    }
    
    void OnDestroy() {
        NinjumpAPI.OnSessionReceived -= OnSessionReceived;
    }
    #endregion
    
    public void Refresh() {
        m_Coins.text = PlayerProfile.Coins.ToString();
        m_Jades.text = PlayerProfile.Jades.ToString();
    }
    
    public void Clear() {
        m_Coins.text = string.Empty;
        m_Jades.text = string.Empty;
    }

    public void AddCurrencyButtonOnTap(GameObject go) {
        if (NinjumpAPI.IsNewVersionAvailable) {
            GameManager.Instance.OnNewVersionAvailable();
            return;
        }
        
        // When m_Target is null, an invalid session does not stop the tap; it goes on to the
        // store.
        if (!NinjumpAPI.IsSessionValid && m_Target != null) {
            m_Target.SendMessage("ShowNoConnectionPopup");
            return;
        }
        
        // Only MainMenu, RaceSelection and Lobby map to an origin; any other scene leaves it empty
        // and skips the log.
        string origin = string.Empty;
        
        if (SceneManager.CurrentScene == "MainMenu") {
            origin = "Home-HUDStore";
        }
        else if (SceneManager.CurrentScene == "RaceSelection") {
            origin = "RaceType-HUDStore";
        }
        else if (SceneManager.CurrentScene == "Lobby") {
			GameEvents.LogEvent("Race-Lobby-Exit", new Dictionary< string, string>(){ {"Exit","HUDStore"},{"Type", GameManager.Instance.m_RaceType}}, false);
            origin = "Race-Lobby-HUDStore";
        }

        if (origin != string.Empty) {
            GameEvents.LogEvent(origin, false);
        }
		
        GameEvents.ViaScreen = SceneManager.CurrentScene + "HUD";
		GoToStore();
    }

	private void GoToStore(){
        JuneNetworkingManager.LeaveRoom();
		
		// Any leftover NetManager object is removed before the scene change, and a pending
		// GameInvite attribute is dropped.
		var netMgr = GameObject.Find("NetManager");
		
		if (netMgr != null) {
            Destroy(netMgr);
        }

        if (SceneManager.SceneAttributes.ContainsKey("GameInvite")) {
            SceneManager.SceneAttributes.Remove("GameInvite");
        }

        // From RaceSelection the store is pushed on top and VIA_SCENE records where to return;
        // from elsewhere the stack is popped to Store.
        if (SceneManager.CurrentScene == "RaceSelection") {
            SceneManager.VIA_SCENE = "RaceSelection";
            SceneManager.PushScene("Store", false);
        }
        else {
            SceneManager.PopSceneTo("Store", false);
        }		
	}
    
    #region - Animation -
    
    public void AnimateOut() {
        m_Content.GetComponent<TweenPosition>().PlayReverse();
    }

    public void AnimateIn() {
        m_Content.GetComponent<TweenPosition>().PlayForward();
    }
    #endregion
    
    #region Events
    
    private void OnSessionReceived() {
        if (m_AutoRefresh) {
            Refresh();
        }
    }
    
    #endregion

    /// <summary>
    /// PlayerProfile must already hold the new total; the label counts from total minus amount up
    /// to it. Type matching ignores case, and non-positive amounts or other types do nothing.
    /// </summary>
    public void AddCurrencyWithAnimation(string currencyType, int amount) {
        if (string.Compare(currencyType, "coin", true) == 0 && amount > 0) {
            StartCoroutine(UpdateTextValue(m_Coins.transform.parent.gameObject, m_Coins, PlayerProfile.Coins - amount, PlayerProfile.Coins));
        } else if (string.Compare(currencyType, "jade", true) == 0 && amount > 0) {
            StartCoroutine(UpdateTextValue(m_Jades.transform.parent.gameObject, m_Jades, PlayerProfile.Jades - amount, PlayerProfile.Jades));
        }
    }
    
    private IEnumerator UpdateTextValue(GameObject parent, UILabel label, int from, int to) {
        float seconds = 0.5f;
        float fps = 30;
        // Each step is a fifteenth of the gap, one step per thirtieth of a second: from 100 to 130
        // the label shows 100, 102, and so on up to 130 over about half a second.
        float increement = (to - from)/(fps * seconds);
        float delay = seconds/(fps * seconds);
        
        parent.GetComponent<TweenScale>().PlayForward();

        for (float i = from; i <= to; ) {
            yield return new WaitForSeconds(delay);
            int toPrint = Convert.ToInt32(i);
            label.text = toPrint.ToString();
            i += increement;
        }

        // Float steps may stop short of the total or pass it, so the exact value is written last
        // before the pulse reverses.
        label.text = to.ToString();
        parent.GetComponent<TweenScale>().PlayReverse();
    }
}
