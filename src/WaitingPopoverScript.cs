/*
 * Shows a waiting message by activating the object, optionally hiding it after a timeout; each
 * Show and each Hide first cancels any pending timed hide.
 */
using UnityEngine;

public class WaitingPopoverScript : MonoBehaviour
{
	public UILabel m_WaitingMessage;
	
	void Start () 
	{
	}
	

	public void Show(string message)
	{
		Show (message, 0.0f);
	}
	
	public void Show(string message, float timeout)
	{
		this.gameObject.SetActive(true);
		m_WaitingMessage.text = message;

		CancelInvoke ("Hide");
		// A timeout of zero or less keeps the popover open until Hide is called.
		if (timeout > 0.0f)
		{
			Invoke ("Hide", timeout);
		}
	}

	public void Hide()
	{
		CancelInvoke ("Hide");
		this.gameObject.SetActive(false);
	}
}
