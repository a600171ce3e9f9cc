/*
 * Keeps a login button's label and look in step with its state: setting IsLoggedIn rewrites the
 * label, and setting IsEnabled toggles the click collider and dims the image to 0.6 alpha.
 */
using UnityEngine;

public class FacebookLoginButton : MonoBehaviour {
	public UISprite m_ButtonImage;
	public UILabel m_ButtonLabel;

	private bool m_bIsLoggedIn = false;
	public bool IsLoggedIn { 
		get { return m_bIsLoggedIn; }
		set { 
			m_bIsLoggedIn = value; 
			m_ButtonLabel.text = m_bIsLoggedIn ? "Logout" : "Log in to Facebook";
		}
	}

	private bool m_bIsEnabled;
	public bool IsEnabled { 
		get { return m_bIsEnabled; }
		set { 
			m_bIsEnabled = value; 
			GetComponent<BoxCollider>().enabled = m_bIsEnabled;
			m_ButtonImage.alpha = m_bIsEnabled ? 1 : 0.6f;
		}
	}
	void Start () {

	}

	/// <summary>
	/// The message stays until IsLoggedIn is next set.
	/// </summary>
	public void ShowMessage(string message) {
		m_ButtonLabel.text = message;
	}
}
