/*
 * A confirmation popup. Show activates it, fills the header, message and amount text, and stores a
 * callback. Buy calls the callback with true and close calls it with false. Either way ClosePopup
 * then hides the popup.
 */
using System;
using UnityEngine;

public class CoinsTradePopupScript : MonoBehaviour {

	public GameObject m_CloseButton;
	public GameObject m_BuyButton;
	
	public UILabel m_HeaderMessage;
	public UILabel m_TradeMessage;
	public UILabel m_CurrencyAmount;

	public System.Action<bool> m_Callback; //true for buy, false for close
	public GameObject m_Content;
	PopupBounceAnimationTween m_AppearTween;
	
	// Use this for initialization
	void Start () {
		UIEventListener.Get(m_CloseButton).onClick += CloseButtonOnTap;
		UIEventListener.Get(m_BuyButton).onClick += BuyButtonOnTap;
	}
	
	void CloseButtonOnTap(GameObject go)
	{
		//callback false
		if(m_Callback != null)
			m_Callback(false);
		
		ClosePopup();
	}
	
	void BuyButtonOnTap(GameObject go)
	{
		//callback true
		if(m_Callback != null)
			m_Callback(true);
		
		ClosePopup();
	}
	
	public void ClosePopup()
	{
		// Clearing the callback before hiding means later taps cannot reuse a callback left from
		// an earlier Show.
		m_Callback = null;
		gameObject.SetActive(false);
	}
	
	public void Show(string headerText, string bodyText, double amount, Action<bool> callback)
	{
		gameObject.SetActive(true);
		
		m_HeaderMessage.text = headerText;
		m_TradeMessage.text = bodyText;
		m_CurrencyAmount.text = string.Format("{0}", amount);
		m_Callback = callback;
	}
}
