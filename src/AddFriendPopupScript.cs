/*
 * Drives a friend-adding popup. Start wires the tap handlers, and Show resets the controls and
 * then either opens a one-time tutorial or skips it. Adding by username first runs local checks.
 * It then locks the close button, add button and input while two server calls run in turn: a
 * username check and, if that passes, a friend request. Both callback paths unlock the controls
 * again. The Facebook button either hands login to a MainMenu found two targets up or runs the
 * login itself and reacts to each resulting state. Closing reactivates m_Target and sends it
 * AddFriendPopupOnClose.
 */
using UnityEngine;
using System.Collections.Generic;

public class AddFriendPopupScript : MonoBehaviour
{
    // Parent of this popu
    public GameObject m_Target;

    // Add by username button
    public GameObject m_AddusernameButton;

    /// <summary>
    /// Its collider is disabled while a username check or friend request is in flight, so the popup
    /// cannot be closed mid-request.
    /// </summary>
    public GameObject m_CloseButton;

    // Go-Message Popup
    public GameObject m_FBMessage;

    // First time tutorial
    public GameObject m_FirstTimeTutorial;
    public GameObject m_FTMessage1;
    public GameObject m_FTMessage2;

    // Second time visit data
    public GameObject m_FacebookButton;

    // Status message label
    public UILabel m_StatusMessage;

    // Loader icon
    public GameObject m_Loader;

    // Username input
    public UIInput m_UsernameInput;
    public UISprite m_PopupBG;

    // Account Linking Popup
    public GameObject m_AccountLinkedPopup;
    /// <summary>
    /// While the linked popup shows, m_AddFriendPopupContent is hidden; the OK button restores it
    /// and closes the popup.
    /// </summary>
    public GameObject m_AccountLinkedOkButton;
    public GameObject m_AddFriendPopupContent;

    /// <summary>
    /// Handlers are added only here, so repeated calls to Show never attach them twice.
    /// </summary>
    void Start()
    {
        UIEventListener.Get(m_AddusernameButton).onClick += AddByUsernameButtonOnTap;
        UIEventListener.Get(m_CloseButton).onClick += CloseButtonOnTap;
        UIEventListener.Get(m_FacebookButton).onClick += FacebookButtonOnTap;

        UIEventListener.Get(m_FTMessage1).onClick += FTMessage1OnTap;
        UIEventListener.Get(m_FTMessage2).onClick += FTMessage2OnTap;

        UIEventListener.Get(m_AccountLinkedOkButton).onClick += AccountLinkedOkButtonOnTap;
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // Restores the unlocked state that AddByUsernameButtonOnTap sets while a request runs, and
        // clears any old status text.
        m_CloseButton.GetComponent<BoxCollider>().enabled = true;
        m_AddusernameButton.GetComponent<BoxCollider>().enabled = true;
        m_UsernameInput.enabled = true;
        m_Loader.SetActive(false);
        m_StatusMessage.text = string.Empty;

        // Only the logged-in case changes the label; nothing here sets it back otherwise.
        if (GameHubManager.Facebook.IsLoggedIn)
        {
            m_FacebookButton.GetComponentInChildren<UILabel>().text = "Logged In";
        }

        // The flag is cleared before the tutorial opens, so it appears on the first Show only.
        if (PlayerProfile.IsAddFriendsFirstTime)
        {
            PlayerProfile.IsAddFriendsFirstTime = false;
            ShowFirstTimePopup();
        }
        else
        {
            HideFirstTimePopup();
        }
    }

    void ShowFirstTimePopup()
    {
        m_FirstTimeTutorial.SetActive(true);
        m_FTMessage1.SetActive(true);
        m_FTMessage2.SetActive(false);
    }

    void HideFirstTimePopup()
    {
        // The check makes this do nothing when the tutorial is already hidden, so the username
        // input gets focus only when the tutorial actually closes.
        if (m_FirstTimeTutorial.activeInHierarchy)
        {
            m_UsernameInput.selected = true;
            m_FirstTimeTutorial.SetActive(false);
        }
    }

    void FTMessage1OnTap(GameObject go)
    {
        m_FTMessage1.SetActive(false);
        // Only players not logged in to Facebook see the second tutorial message; logged-in
        // players finish after the first.
        if (!GameHubManager.Facebook.IsLoggedIn)
        {
            m_FTMessage2.SetActive(true);
        }
        else
        {
            HideFirstTimePopup();
        }
    }

    void FTMessage2OnTap(GameObject go)
    {
        HideFirstTimePopup();
    }

    void AddByUsernameButtonOnTap(GameObject go)
    {
        string friendUsername = m_UsernameInput.text;
        // Names of 0 to 2 characters are rejected locally; for example, "ab" sets this status and
        // sends nothing.
        if (string.IsNullOrEmpty(friendUsername) || friendUsername.Length < 3)
        {
            m_StatusMessage.text = "Player name can not be less than 3 characters.";
            return;
        }

        // The comparison ignores case, so "Bob" matches a profile name "bob".
        if (string.Compare(PlayerProfile.Username, friendUsername, true) == 0)
        {
            m_StatusMessage.text = "Cannot add yourself to your friends list.";
            return;
        }

        // When no friends list is loaded, this check is skipped and the server check decides.
        if (NinjumpAPI.Friends != null && NinjumpAPI.Friends.IsFriendsWith(friendUsername))
        {
            m_StatusMessage.text = "This user is already your friend.";
            return;
        }

        // Locks the input and both buttons until a callback unlocks them, so the name cannot
        // change between the check and the request.
        m_Loader.SetActive(true);
        m_CloseButton.GetComponent<BoxCollider>().enabled = false;
        m_AddusernameButton.GetComponent<BoxCollider>().enabled = false;
        m_UsernameInput.enabled = false;
        m_StatusMessage.text = string.Empty;

        // The lambda reads m_UsernameInput.text again when the callback fires and passes null on
        // failure. The input stays disabled meanwhile, so it still holds the checked name.
        NinjumpAPI.CheckUsernameForFriendRequest(m_UsernameInput.text,
            (bool status, string errMsg) => { CheckUsernameForFriendRequestCallback(status ? m_UsernameInput.text : null, errMsg); });
    }

    void CheckUsernameForFriendRequestCallback(string friendUsername, string errMsg)
    {
        // A non-null name means the server check passed; null means it failed, and errMsg carries
        // the reason.
        if (friendUsername != null)
        {
            NinjumpAPI.AddFriendRequest(friendUsername, (bool status, string errorMessage) =>
            {
                Util.Log("AddFriendRequest: " + status);
                m_CloseButton.GetComponent<BoxCollider>().enabled = true;
                m_AddusernameButton.GetComponent<BoxCollider>().enabled = true;
                m_UsernameInput.enabled = true;
                // Only this path clears the input; after a failed name check the typed name stays
                // for editing.
                m_UsernameInput.text = string.Empty;
                m_StatusMessage.text = status ? "Friend Request sent." : errorMessage;
                m_Loader.SetActive(false);
                m_UsernameInput.selected = true;
            });
        }
        else
        {
            // An empty server error falls back to a generic not-found message.
            m_StatusMessage.text = string.IsNullOrEmpty(errMsg) ? "This user does not exist!" : errMsg;
            m_CloseButton.GetComponent<BoxCollider>().enabled = true;
            m_AddusernameButton.GetComponent<BoxCollider>().enabled = true;
            m_UsernameInput.enabled = true;
            m_Loader.SetActive(false);
            m_UsernameInput.selected = true;
        }
    }

    /// <summary>
    /// Also called with null from the Facebook flows and the account-linked OK button. m_Target
    /// must accept the AddFriendPopupOnClose message sent here.
    /// </summary>
    public void CloseButtonOnTap(GameObject go)
    {
        if (null != m_Target)
        {
            m_Target.SetActive(true);
            m_Target.SendMessage("AddFriendPopupOnClose");
        }

        m_UsernameInput.selected = false;
        gameObject.SetActive(false);
    }

    void FacebookButtonOnTap(GameObject go)
    {
        // Does nothing when already logged in.
        if (!GameHubManager.Facebook.IsLoggedIn)
        {
            bool isShown = false;
            if (null != m_Target)
            {
                // Goes from m_Target's FriendsEditPopupScript to that script's own m_Target and
                // looks for a MainMenu there. If one is found, MainMenu handles the login and this
                // popup stays open.
                FriendsEditPopupScript fe = m_Target.GetComponent<FriendsEditPopupScript>();
                if (null != fe && null != fe.m_Target)
                {
                    MainMenu mm = fe.m_Target.GetComponent<MainMenu>();
                    if (null != mm)
                    {
                        isShown = true;
                        mm.FacebookButtonOnTap(go);
                    }
                }
            }

            if (!isShown)
            {
                // This fallback login closes the popup for every handled state except Unlinked.
                // Unlinked shows the linked popup instead, whose OK button closes it.
                GameHubManager.Facebook.Login((GameHubState state) =>
                {
                    if (state == GameHubState.Success)
                    {
                        CloseButtonOnTap(null);

                        GameEvents.LogEvent("Facebook-Connected-Successfully", new System.Collections.Generic.Dictionary<string, string>()
                        {
                                { "VIA", SceneManager.CurrentScene }
                        }, false);

                    }
                    else if (state == GameHubState.Found)
                    {
                        PlayerProfile.SetUserDetails(GameHubManager.Facebook.AssociatedPlayer.Name);

                        // Closing waits for NinjumpAPI.Init to report back, whatever status it
                        // reports.
                        NinjumpAPI.Init((bool status) =>
                        {
                            CloseButtonOnTap(null);
                        });
                    }
                    else if (state == GameHubState.Unlinked)
                    {
                        // The linked popup is shown whether or not the update succeeded; only a
                        // success moves the state to Success.
                        NinjumpAPI.UpdateFacebook(delegate(bool status, string error)
                        {
                            if (status)
                            {
                                GameHubManager.Facebook.UpdateState(GameHubState.Success);
                            }
                            ShowAccountLinkedPopup();
                        });
                    }
                    else if (state == GameHubState.LoggedOut)
                    {
                        CloseButtonOnTap(null);
                    }
                    else if (state == GameHubState.Mismatch)
                    {
                        Etcetera.ShowAlert("Facebook", "This Facebook Id is already associated with another account. Please login from Settings.", "OK");
                        // Clears the stored mismatch data and logs out before closing.
                        PlayerProfile.IsFacebookMismatchAvailable = false;
                        PlayerProfile.MismatchName = string.Empty;
                        GameHubManager.Facebook.Logout();
                        CloseButtonOnTap(null);
                    }
                    else if (state == GameHubState.Failed)
                    {
                        Etcetera.ShowAlert("Facebook", "Facebook Login failed!", "OK");
                        CloseButtonOnTap(null);
                    }
                });
            }
        }
    }

    void ShowAccountLinkedPopup()
    {
        m_AddFriendPopupContent.SetActive(false);
        m_AccountLinkedPopup.SetActive(true);
    }

    void AccountLinkedOkButtonOnTap(GameObject go)
    {
        m_AddFriendPopupContent.SetActive(true);
        m_AccountLinkedPopup.SetActive(false);
        CloseButtonOnTap(null);
    }
}
