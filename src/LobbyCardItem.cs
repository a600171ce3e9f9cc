/*
 * Shows one power-up card in the lobby with its icon, remaining count and equipped check mark. It
 * switches the card between a greyed, untoggleable look and its normal look.
 */
using UnityEngine;

public class LobbyCardItem : MonoBehaviour {
    public PowerUpType m_PowerType;
    public CardInfo m_CardInfo;
    public UISprite m_CardIcon;
    public UITexture m_CardBG;
    public UISprite m_CardBGGlow;
    public UISprite m_CheckMark;
    public UILabel m_CardCount;
    private bool m_IsEquipped = false;
    public bool m_IsEnabled = true;

    public GameObject m_LockedStatus;
    public UILabel m_LockedLabel;

    public bool IsEquipped {
        get { return m_IsEquipped; }
        set {
            m_IsEquipped = value;
            m_CheckMark.enabled = m_IsEquipped;
        }
    }
    
    /// <summary>
    /// An equipped card shows one fewer than m_CardInfo.Count, so Count 3 equipped reads 2. A
    /// disabled card with Count above zero is re-enabled, but nothing here disables it.
    /// </summary>
    public void RefreshCount() {
        if (m_CardInfo != null) {
            if (!m_IsEquipped) {
                m_CardCount.text = m_CardInfo.Count.ToString();
            }
            else {
                m_CardCount.text = (m_CardInfo.Count - 1).ToString();
            }

            if (m_CardInfo.Count > 0 && !m_IsEnabled) {
                Enable();
            }
        }
    }
    
    /// <summary>
    /// Greys every child sprite and the count to 0.8 and turns off the toggle, while the collider
    /// stays enabled so taps still reach the card.
    /// </summary>
    public void Disable() {
        m_IsEnabled = false;
        UIToggle toggle = GetComponent<UIToggle>();
        toggle.activeSprite.enabled = false;
        toggle.enabled = false;
        GetComponent<BoxCollider>().enabled = true;
        
        UISprite[] objects = GetComponentsInChildren<UISprite>();
        foreach (UISprite item in objects) {
            item.color = new Color(0.8f, 0.8f, 0.8f, 1.0f);
        }

        m_CardCount.color = new Color(0.8f, 0.8f, 0.8f, 1.0f);
    }
    
    public void Enable() {
        m_IsEnabled = true;
        UIToggle toggle = GetComponent<UIToggle>();
        toggle.activeSprite.enabled = true;
        toggle.enabled = true;
        GetComponent<BoxCollider>().enabled = true;
        
        UISprite[] objects = GetComponentsInChildren<UISprite>();
        foreach (UISprite item in objects) {
            item.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        
        m_CardCount.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        // Re-syncs the check mark with IsEquipped after the toggle's sprite is restored.
        m_CheckMark.enabled = IsEquipped;
    }
}
