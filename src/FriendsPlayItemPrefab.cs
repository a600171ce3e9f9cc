/*
 * A single friend row in a friends list, built as either a race-invite entry or, when editable, a
 * removable entry. PopulateItem fills the row from a PlayerFriend: the name, a character head icon
 * that OnImageLoaded swaps for a downloaded avatar, and a hook on the friend's OnStatusUpdated.
 * Through that hook, online changes pass through GetOnlineStatusFromBool into UpdateOnlineStatus
 * and UpdateButtons. Tapping the row sends a race invite and moves UpdateInviteStatus through
 * Sending, then Sent or back to None. The delete buttons form a two-step confirm that calls
 * RemoveFriend and shrinks the row away. m_CurrentOnlineStatus and m_CurrentInviteStatus are
 * shared by all these paths, and ProcessingMessage shows whatever the last of them wrote.
 */
using UnityEngine;
using Schema;

public class FriendsPlayItemPrefab : MonoBehaviour
{
    public UISprite Character;
    public UITexture m_FacebookTexture;
    public UILabel Name;

    public GameObject DeleteButton;
    public GameObject DeleteConfirmButton;
    public GameObject DeleteCancelButton;

    public UILabel ProcessingMessage;

    public PlayerFriend FriendObject;
    public UISprite OnlineStatus;
    public UISprite InviteStatusBG;
    public UISprite InviteStatus;
    public UISprite InviteSendingStatus;

    public FriendsEditPopupScript m_FriendsPanel;
    public JuneFriendStatus m_CurrentInviteStatus;

    public AudioSource m_AudioSource;
    public AudioClip m_InviteSound;

    /// <summary>
    /// Avatar from the last finished download, or null. PopulateItem reuses it instead of starting
    /// another download.
    /// </summary>
    Texture2D m_DownloadedTexture;

    TweenPosition m_MessageSendingTweenPosAnim;
    TweenAlpha  m_MessageSendingTweenAlphaAnim;
    /// <summary>
    /// Last status applied by UpdateOnlineStatus. GetOnlineStatusFromBool reads it so that a Racing
    /// friend who is still online stays Racing.
    /// </summary>
    public PlayerFriendStatus m_CurrentOnlineStatus;

    /// <summary>
    /// Set by PopulateItem. Editable rows hide the invite UI, get no row tap handler, and are
    /// skipped by UpdateButtons.
    /// </summary>
    bool m_IsEditable;

    // Use this for initialization
    void Start ()
    {
        UIEventListener.Get(DeleteButton).onClick += DeleteButtonOnTap;
        UIEventListener.Get(DeleteConfirmButton).onClick += DeleteConfirmButtonOnTap;
        UIEventListener.Get(DeleteCancelButton).onClick += DeleteCancelButtonOnTap;
        // This reads m_IsEditable, so whether the row tap sends invites depends on PopulateItem
        // having set the flag before Start runs.
        if (!m_IsEditable)
        {
            UIEventListener.Get(gameObject).onClick += PlayButtonOnTap;
        }
        // Clears any invite state to None whenever Start runs, including state set earlier by
        // PopulateItem.
        m_CurrentInviteStatus = JuneFriendStatus.None;

        m_MessageSendingTweenPosAnim = InviteSendingStatus.GetComponent<TweenPosition>();
        m_MessageSendingTweenAlphaAnim = InviteSendingStatus.GetComponent<TweenAlpha>();
    }

    void OnDestroy ()
    {
        if (FriendObject != null)
        {
            // Drops this row's handler so the friend object no longer calls into a destroyed
            // component.
            FriendObject.OnStatusUpdated = null;
            // Cancels the pending picture callback using the same key PopulateItem downloaded
            // with: the avatar URL first, otherwise the Facebook id.
            if (!string.IsNullOrEmpty(FriendObject.AvatarURL))
            {
                FacebookPictureDownloader.RemoveCallbackForKey(FriendObject.AvatarURL);
            }
            else if (!string.IsNullOrEmpty(FriendObject.FacebookId))
            {
                FacebookPictureDownloader.RemoveCallbackForKey(FriendObject.FacebookId);
            }
        }
    }
    public void PopulateItem(PlayerFriend friend, FriendsEditPopupScript target, bool isEditable)
    {
        m_FriendsPanel = target;
        m_IsEditable = isEditable;
        // Re-enables the row collider because the delete confirm step turns it off.
        GetComponent<BoxCollider>().enabled = true;

        if (isEditable)
        {
            // Editable rows must not send invites, so the tap handler and the row's own
            // UIEventListener component are removed. The delete buttons keep their own listeners.
            UIEventListener.Get(gameObject).onClick -= PlayButtonOnTap;
            UIEventListener listener = gameObject.GetComponent<UIEventListener>();
            if (null != listener)
            {
                Destroy(listener);
            }
            DeleteButton.SetActive(true);
            InviteSendingStatus.gameObject.SetActive(false);
            InviteStatus.gameObject.SetActive(false);
            InviteStatusBG.gameObject.SetActive(false);
            Name.overflowMethod = UILabel.Overflow.ResizeFreely;
            GetComponent<UIButtonColor>().enabled = false;
        }
        else
        {
            DeleteButton.SetActive(false);
        }
        // Confirm and cancel always start hidden; only DeleteButtonOnTap shows them.
        DeleteConfirmButton.SetActive(false);
        DeleteCancelButton.SetActive(false);

        // A cached avatar is reapplied directly. Otherwise the head icon is shown until a download
        // completes.
        if (null != m_DownloadedTexture)
        {
            OnImageLoaded(m_DownloadedTexture);
        }
        else
        {
            m_FacebookTexture.enabled = false;
            Character.enabled = true;
            Character playerCharacter = friend.CurrentCharacter;
            if (playerCharacter == null)
            {
                // Friends with no current character are drawn with the character named "Classic".
                playerCharacter = CharacterManager.GetCharacterByName("Classic");
            }
            Util.SetHeadIcon(Character, playerCharacter.GetHeadIconForColorValue(friend.CurrentCharacterColour.ColorValue));

            if (friend != null)
            {
                string avatarURL = friend.AvatarURL;
                if (!string.IsNullOrEmpty(avatarURL))
                {
                    // An avatar URL takes precedence; the Facebook id is only used when no URL is
                    // set. Both report back through OnImageLoaded.
                    FacebookPictureDownloader.DownloadPictureFromURL(avatarURL, OnImageLoaded);
                }
                else if (!string.IsNullOrEmpty(friend.FacebookId))
                {
                    FacebookPictureDownloader.DownloadPicture(friend.FacebookId, OnImageLoaded);
                }
            }
        }

        Name.text = friend.Name;

        FriendObject = friend;
        // Assignment, not +=, so this row replaces any handler the friend had before.
        FriendObject.OnStatusUpdated = HandleOnStatusUpdated;

        UpdateOnlineStatus(GetOnlineStatusFromBool(friend.IsOnline));

        // A None status is redrawn only for invite rows; a Sending, Sent or JoinedRoom status is
        // left untouched.
        if (!isEditable && m_CurrentInviteStatus == JuneFriendStatus.None)
        {
            UpdateInviteStatus(JuneFriendStatus.None);
        }
    }

    void PlayButtonOnTap(GameObject go)
    {
        // Taps are ignored while the friend is already in the room or a request is in flight. A
        // quick double tap therefore sends only one invite, because the first tap sets
        // PlayRequestSending.
        if (m_CurrentInviteStatus == JuneFriendStatus.JoinedRoom ||
            m_CurrentInviteStatus == JuneFriendStatus.PlayRequestSending)
            return;

        if (null != m_AudioSource && Settings.IsSoundFxOn)
        {
            m_AudioSource.PlayOneShot(m_InviteSound);
        }

        UpdateInviteStatus(JuneFriendStatus.PlayRequestSending);
        // The invite carries the displayed name, the current room name and Photon's preferred
        // region as a string. The callback gets true on success.
        NinjumpAPI.InviteFriendToRace(Name.text, JuneNetworkingManager.RoomName, PhotonNetwork.PhotonServerSettings.PreferredRegion.ToString(), (status) =>
        {
            if (status == true)
            {
                // If the friend joined the room before the reply arrived, the row keeps showing
                // JoinedRoom rather than falling back to Sent.
                if (m_CurrentInviteStatus != JuneFriendStatus.JoinedRoom)
                {
                    UpdateInviteStatus(JuneFriendStatus.PlayRequestSent);
                    if (null != m_FriendsPanel)
                    {
                        m_FriendsPanel.AddGameRequestSentUsername(FriendObject.FriendsUsername);
                    }
                }
            }
            else
            {
                // On failure the row returns to None so it can be tapped again.
                UpdateInviteStatus(JuneFriendStatus.None);
            }
        });
    }

    void DeleteButtonOnTap(GameObject go)
    {
        DeleteButton.SetActive(false);
        DeleteConfirmButton.SetActive(true);
        DeleteCancelButton.SetActive(true);
        // Turning off the row collider keeps taps on the row from doing anything while the confirm
        // choice is open.
        GetComponent<BoxCollider>().enabled = false;
    }

    void DeleteConfirmButtonOnTap(GameObject go)
    {
        ProcessingMessage.text = "Processing...";
        DeleteConfirmButton.SetActive(false);
        DeleteCancelButton.SetActive(false);
        // Confirm and cancel are hidden while the request runs, so it cannot be sent twice from
        // this row.
        NinjumpAPI.RemoveFriend(FriendObject.FriendsUsername, (status) =>
        {
            if (status == true)
            {
                // The row is taken out of the panel's list at once; the GameObject itself is only
                // destroyed after the shrink tween finishes.
                if (m_FriendsPanel != null)
                    m_FriendsPanel.RemoveItemFromList(gameObject);

                TweenScale tweenScale = gameObject.GetComponent<TweenScale>();
                tweenScale.PlayForward();
                tweenScale.AddOnFinished(delegate() {
                    if (FriendObject != null)
                    {
                        FriendObject.OnStatusUpdated = null;
                    }
                    Destroy(gameObject);
                });
            }
            else
            {
                // On failure the row is put back exactly as DeleteCancelButtonOnTap leaves it.
                ProcessingMessage.text = string.Empty;
                DeleteButton.SetActive(true);
                DeleteConfirmButton.SetActive(false);
                DeleteCancelButton.SetActive(false);
                GetComponent<BoxCollider>().enabled = true;
            }
        });
    }

    void DeleteCancelButtonOnTap(GameObject go)
    {
        DeleteButton.SetActive(true);
        DeleteConfirmButton.SetActive(false);
        DeleteCancelButton.SetActive(false);
        GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Sets the status icon and message, and renames the GameObject so that rows sorted by name
    /// order Online ("0_"), then Racing ("1_"), then Offline and any other status ("2_"), each
    /// followed by the friend's username.
    /// </summary>
    public void UpdateOnlineStatus(PlayerFriendStatus onlineStatus)
    {
        UpdateButtons(onlineStatus);
        switch (onlineStatus)
        {
            case PlayerFriendStatus.Online :
                OnlineStatus.spriteName = "online_icon";
                gameObject.name = string.Format("0_{0}", FriendObject.FriendsUsername);
                ProcessingMessage.text = "Available";
                break;

            case PlayerFriendStatus.Racing :
                OnlineStatus.spriteName = "busy_icon";
                gameObject.name = string.Format("1_{0}", FriendObject.FriendsUsername);
                ProcessingMessage.text = "In Race";
                break;

            case PlayerFriendStatus.Offline:
                OnlineStatus.spriteName = "offline_icon";
                gameObject.name = string.Format("2_{0}", FriendObject.FriendsUsername);
                ProcessingMessage.text = string.Empty;
                break;

            default :
                OnlineStatus.spriteName = "offline_icon";
                gameObject.name = string.Format("2_{0}", FriendObject.FriendsUsername);
                ProcessingMessage.text = string.Empty;
                break;
        }
        OnlineStatus.MakePixelPerfect();
        m_CurrentOnlineStatus = onlineStatus;

        // The switch above overwrote ProcessingMessage, so a JoinedRoom friend is redrawn to bring
        // back "In Lobby".
        if (m_CurrentInviteStatus == JuneFriendStatus.JoinedRoom)
        {
            UpdateInviteStatus(m_CurrentInviteStatus);
        }
    }

    public void UpdateInviteStatus(JuneFriendStatus status)
    {
        // Stored before the switch, so anything the cases below trigger already sees the new
        // status.
        m_CurrentInviteStatus = status;

        switch (status)
        {
            case JuneFriendStatus.PlayRequestSending:
            {
                InviteStatusBG.enabled = true;
                InviteStatus.spriteName = "game_invite";
                ProcessingMessage.text = "Sending...";
                break;
            }
            case JuneFriendStatus.PlayRequestSent:
            {
                InviteStatusBG.enabled = true;
                InviteStatus.spriteName = "game_reinvite";
                ProcessingMessage.text = "Invite Sent";
                break;
            }
            case JuneFriendStatus.JoinedRoom:
            {
                InviteStatusBG.enabled = false;
                InviteStatus.enabled = true;
                InviteStatus.spriteName = "selected_icon";
                ProcessingMessage.text = "In Lobby";
                // A friend in the room is marked online on the friend object itself.
                if (!FriendObject.IsOnline)
                {
                    FriendObject.SetStatus(true);
                }
                break;
            }
            case JuneFriendStatus.None:
            {
                InviteStatusBG.enabled = true;
                InviteStatus.spriteName = "game_invite";
                // The idle state only reads "Available" when the friend is online; otherwise the
                // message is blank.
                ProcessingMessage.text = (FriendObject.IsOnline) ? "Available" : string.Empty;
                break;
            }
        }
    }

    void HandleOnStatusUpdated(bool isOnline)
    {
        Util.Log("[FriendPlayItem] HandleOnStatusUpdated " + m_CurrentOnlineStatus);
        UpdateOnlineStatus(GetOnlineStatusFromBool(isOnline));
        if (m_CurrentOnlineStatus == PlayerFriendStatus.None && 
            null != m_FriendsPanel &&
            null != m_FriendsPanel.m_FriendRequestsGrid)
        {
            m_CurrentOnlineStatus = PlayerFriendStatus.Online;
            m_FriendsPanel.m_FriendRequestsGrid.Reposition();
        }

        // Going offline clears the message and asks the panel's grid to lay out again, since the
        // row's name prefix changed to "2_".
        if (!isOnline)
        {
            ProcessingMessage.text = string.Empty;
            if (null != m_FriendsPanel && null != m_FriendsPanel.m_FriendRequestsGrid)
            {
                m_FriendsPanel.m_FriendRequestsGrid.Reposition();
            }
        }
    }

    void OnImageLoaded (Texture2D texture)
    {
        // Null is cached too. A null texture leaves the head icon visible instead of the avatar.
        m_DownloadedTexture = texture;
        if (null == texture)
        {
            m_FacebookTexture.enabled = false;
            Character.enabled = true;
            return;
        }
        
        m_FacebookTexture.enabled = true;
        m_FacebookTexture.mainTexture = texture;
        Character.enabled = false;
    }

    /// <summary>
    /// An online friend keeps a stored Racing status; otherwise the flag gives Online or Offline.
    /// </summary>
    PlayerFriendStatus GetOnlineStatusFromBool(bool isOnline)
    {
        // With stored Online or Offline, online gives Online. With stored Racing, online gives
        // Racing. Offline gives Offline whatever is stored.
        if (isOnline && m_CurrentOnlineStatus != PlayerFriendStatus.Racing)
            return PlayerFriendStatus.Online;

        if (isOnline)
            return m_CurrentOnlineStatus;

        return PlayerFriendStatus.Offline;
    }

    void UpdateButtons(PlayerFriendStatus onlineStatus)
    {
        // Editable rows keep the layout PopulateItem gave them.
        if (m_IsEditable)
            return;

        switch (onlineStatus)
        {
            case PlayerFriendStatus.Online :
            {
                InviteStatusBG.enabled = true;
                InviteStatus.enabled = true;
                collider.enabled = true;
                break;
            }
            // Racing leaves the invite icons and collider as they were.
            case PlayerFriendStatus.Racing :
            {
                break;
            }
            case PlayerFriendStatus.Offline:
            {
                InviteStatusBG.enabled = true;
                InviteStatus.enabled = true;
                collider.enabled = true;
                break;
            }
            default:
            {
                // Any status other than Online, Racing or Offline hides the invite icons and
                // disables the row collider, so the row cannot be tapped.
                InviteStatusBG.enabled = false;
                InviteStatus.enabled = false;
                collider.enabled = false;
                break;
            }
        }
    }
}
