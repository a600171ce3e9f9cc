/*
 * A reusable message popup whose look depends on PopUpType. Standard and purchase types show a
 * cancel button, and purchase types add a gem or coin icon; the message type hides both. Taps are
 * forwarded by SendMessage to m_ListenerObject under the configured method names, passing the
 * message text. Close resets the type to standard and hides the popup.
 */
using UnityEngine;
using System;

public class PopUp : MonoBehaviour 
{
	public GameObject m_OkButton;
    public GameObject m_CancelButton;
	public UILabel m_HeaderText;
	public UILabel m_Message;
	public UILabel m_ButtonText;
    public UISprite m_ButtonIcon;

	private string m_sMessage;

	public GameObject m_ListenerObject;
	public string m_sCancelFunctionName;
	public string m_sOkFunctionName;

	PopUpType m_CurrentPopupType;

    /// <summary>
    /// Setting the property reapplies the button layout at once; Show assigns the field and then
    /// calls UpdateButtons itself.
    /// </summary>
    public PopUpType CurrentPopupType
    {
        get
        {
            return m_CurrentPopupType;
        }
        set
        {
            m_CurrentPopupType = value;
            UpdateButtons();
        }
    }
    public bool m_IsCharacterPurchase;

	void Start()
	{
		UIEventListener.Get (m_CancelButton).onClick += OnCancelCliked;
		UIEventListener.Get (m_OkButton).onClick += OKClicked;
		m_IsCharacterPurchase = false;
	}

    public void Show(string message , PopUpType type, string buttonText = null, string headerText = null)
	{
		m_CurrentPopupType = type;
		m_sMessage = message;
		m_HeaderText.text = headerText;
		m_Message.text = m_sMessage;

        // The icon starts off, and UpdateButtons turns it back on only for the purchase types.
        m_ButtonText.gameObject.SetActive(true);
        m_ButtonIcon.gameObject.SetActive(false);

        if (!String.IsNullOrEmpty(buttonText))
        {
            m_ButtonText.text = buttonText;
        }
        else
        {
            // A null or empty buttonText falls back to "OK".
            m_ButtonText.text = "OK";
        }
        UpdateButtons();

		gameObject.SetActive (true);
	}

    private void UpdateButtons()
    {
        if (m_CurrentPopupType == PopUpType.StandardPopup)
        {
            m_CancelButton.SetActive(true);
        }
        else if (m_CurrentPopupType == PopUpType.JadesPurchasePopup)
        {
            m_CancelButton.SetActive(true);
            m_ButtonIcon.gameObject.SetActive(true);
            m_ButtonIcon.spriteName = "hud_gem_icon";
        }
        else if (m_CurrentPopupType == PopUpType.CoinsPurchasePopup)
        {
            m_CancelButton.SetActive(true);
            m_ButtonIcon.gameObject.SetActive(true);
            m_ButtonIcon.spriteName = "hud_coin";
        }
        else if (m_CurrentPopupType == PopUpType.MessagePopup)
        {
            m_CancelButton.SetActive(false);
            m_ButtonIcon.gameObject.SetActive(false);
        }
    }

	void OnCancelCliked(GameObject go)
	{
        // With no cancel method named, cancel just closes the popup; otherwise closing is left to
        // the receiver.
        if (String.IsNullOrEmpty(m_sCancelFunctionName))
        {
            Close();
        }
        else
        {
            m_ListenerObject.SendMessage(m_sCancelFunctionName, m_sMessage, SendMessageOptions.DontRequireReceiver);
        }
	}

    void OKClicked(GameObject go)
    {
        // DontRequireReceiver means a missing method is ignored, and OK never closes the popup
        // itself.
        m_ListenerObject.SendMessage(m_sOkFunctionName, m_sMessage, SendMessageOptions.DontRequireReceiver);
    }

    public void Close()
    {
		CurrentPopupType = PopUpType.StandardPopup;
        gameObject.SetActive(false);
    }
}
