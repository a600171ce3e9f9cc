using UnityEngine;

/// <summary>
/// MainMenu's registration popup. Its screens: the first-run menu (new player starts the tutorial,
/// a returning one enters a username), "let's go race" (starts the tutorial race), the username
/// entry (a random name is suggested; the name is checked and registered through NinjumpAPI),
/// "continue as" for a Google Play/Facebook account tied to a player, and "account linked".
/// Results go back to m_Target (MainMenu) by message: StartTutorial, StartGameTutorialRace,
/// OnRegistrationComplete, OnReturningUser.
/// </summary>
public class UserRegistrationPopupScript : MonoBehaviour
{
	public GameObject m_Target;

	public GameObject m_MenuScreen;
	public GameObject m_NewPlayerButton;
	public GameObject m_ReturningPlayerButton;

	public GameObject m_LetsGoRaceScreen;
	public GameObject m_LetsGoRaceButton;

	public GameObject m_UsernameScreen;
	public UIInput m_UsernameInput;
	public UILabel m_UsernameError;
	public GameObject m_UsernameOkButton;
	public GameObject m_Loader;

	public GameObject m_ContinueScreen;
	public UILabel m_ContinueMessage;
	public GameObject m_ContinueYesButton;
	public GameObject m_ContinueNoButton;

	public GameObject m_AccountLinkedScreen;
	public UILabel m_AccountLinkedMessage;
	public GameObject m_AccountLinkedOkButton;

	bool m_ContinueIsGameCenter;

	void Awake()
	{
		UIEventListener.Get(m_NewPlayerButton).onClick += NewPlayerButtonOnTap;
		UIEventListener.Get(m_ReturningPlayerButton).onClick += ReturningPlayerButtonOnTap;
		UIEventListener.Get(m_LetsGoRaceButton).onClick += LetsGoRaceButtonOnTap;
		UIEventListener.Get(m_UsernameOkButton).onClick += UsernameOkButtonOnTap;
		UIEventListener.Get(m_ContinueYesButton).onClick += ContinueYesButtonOnTap;
		UIEventListener.Get(m_ContinueNoButton).onClick += ContinueNoButtonOnTap;
		UIEventListener.Get(m_AccountLinkedOkButton).onClick += AccountLinkedOkButtonOnTap;
		// The popup is hidden until MainMenu asks for one of its screens.
		gameObject.SetActive(false);
	}

	void ShowScreen(GameObject screen)
	{
		gameObject.SetActive(true);
		m_MenuScreen.SetActive(screen == m_MenuScreen);
		m_LetsGoRaceScreen.SetActive(screen == m_LetsGoRaceScreen);
		m_UsernameScreen.SetActive(screen == m_UsernameScreen);
		m_ContinueScreen.SetActive(screen == m_ContinueScreen);
		m_AccountLinkedScreen.SetActive(screen == m_AccountLinkedScreen);
	}

	public void ShowMenu()
	{
		ShowScreen(m_MenuScreen);
	}

	public void ShowLetsGoRaceScreen()
	{
		ShowScreen(m_LetsGoRaceScreen);
	}

	/// <summary>
	/// Username entry, prefilled with a suggested free name when empty.
	/// </summary>
	public void ShowUsernamePopup()
	{
		ShowScreen(m_UsernameScreen);
		m_UsernameError.text = string.Empty;
		m_Loader.SetActive(false);
		if(string.IsNullOrEmpty(m_UsernameInput.text))
		{
			NinjumpAPI.GetRandomUsernameUsingGameHub((name) =>
			{
				if(this != null && string.IsNullOrEmpty(m_UsernameInput.text))
					m_UsernameInput.text = name;
			});
		}
	}

	/// <summary>
	/// The signed-in Google Play (isGameCenter) or Facebook account belongs to a player: offers to
	/// continue as that player.
	/// </summary>
	public void ShowContinue(bool isGameCenter)
	{
		m_ContinueIsGameCenter = isGameCenter;
		ShowScreen(m_ContinueScreen);
		m_ContinueMessage.text = string.Format("Continue as {0}?", ContinuePlayerName);
	}

	/// <summary>
	/// Name of the player the signed-in account of ShowContinue belongs to.
	/// </summary>
	string ContinuePlayerName
	{
		get { return m_ContinueIsGameCenter ? GameHubManager.GameCenter.AssociatedPlayer.Name : GameHubManager.Facebook.AssociatedPlayer.Name; }
	}

	public void ShowAccountLinked(bool isGameCenter)
	{
		ShowScreen(m_AccountLinkedScreen);
		m_AccountLinkedMessage.text = string.Format("Your {0} account is now linked.", isGameCenter ? "Google Play" : "Facebook");
		MainMenuScript.AccountLinkedPopupShown = true;
	}

	/// <summary>
	/// The menu this popup belongs to (m_Target is set only on the registration paths).
	/// </summary>
	MainMenu MainMenuScript
	{
		get { return (MainMenu)FindObjectOfType(typeof(MainMenu)); }
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Device back while the player is not registered: from a later screen back to the first-run
	/// menu; the menu itself stays.
	/// </summary>
	public void BackButtonOnTap(GameObject go)
	{
		if(m_Loader.activeSelf)
			return;
		if(!Tutorial.IsComplete && !m_MenuScreen.activeSelf)
			ShowMenu();
	}

	public void AccountLinkedOkButtonOnTap(GameObject go)
	{
		MainMenuScript.AccountLinkedPopupShown = false;
		Close();
	}

	void NewPlayerButtonOnTap(GameObject go)
	{
		m_Target.SendMessage("StartTutorial");
	}

	void ReturningPlayerButtonOnTap(GameObject go)
	{
		ShowUsernamePopup();
	}

	void LetsGoRaceButtonOnTap(GameObject go)
	{
		Close();
		m_Target.SendMessage("StartGameTutorialRace");
	}

	/// <summary>
	/// An empty name is refused. A name taken on this device logs that player back in; a name taken
	/// elsewhere is refused; a free one is registered with the tutorial races' results.
	/// </summary>
	void UsernameOkButtonOnTap(GameObject go)
	{
		string username = m_UsernameInput.text.Trim();
		if(string.IsNullOrEmpty(username))
		{
			m_UsernameError.text = "Please enter a username.";
			return;
		}

		m_UsernameError.text = string.Empty;
		m_Loader.SetActive(true);
		NinjumpAPI.CheckIfUsernameAndDeviceExists(username, (exists, autoLogin) =>
		{
			if(exists && autoLogin)
			{
				Util.Log("[UserRegistration] Returning user: " + username);
				PlayerProfile.SetUserDetails(username);
				NinjumpAPI.Init((status) =>
				{
					m_Loader.SetActive(false);
					m_Target.SendMessage("OnReturningUser");
				});
			}
			else if(exists)
			{
				m_Loader.SetActive(false);
				m_UsernameError.text = "This username is not available.";
			}
			else
			{
				NinjumpAPI.Register(username, username, Tutorial.Race1Position, Tutorial.Race1XP, Tutorial.Race2Position, Tutorial.Race2XP, PlayerProfile.RacesTotal, (status) =>
				{
					m_Loader.SetActive(false);
					if(status)
					{
						Util.Log("[UserRegistration] Registered: " + username);
						Close();
						m_Target.SendMessage("OnRegistrationComplete");
					}
					else
					{
						m_UsernameError.text = "Registration failed. Please try again.";
					}
				});
			}
		});
	}

	void ContinueYesButtonOnTap(GameObject go)
	{
		m_Loader.SetActive(true);
		PlayerProfile.SetUserDetails(ContinuePlayerName);
		NinjumpAPI.Init((status) =>
		{
			m_Loader.SetActive(false);
			m_Target.SendMessage("OnReturningUser");
		});
	}

	void ContinueNoButtonOnTap(GameObject go)
	{
		if(PlayerProfile.IsRegistered)
			Close();
		else
			ShowUsernamePopup();
	}
}
