/*
 * Shows one incoming race invite in one of two forms: a row with Yes/No buttons in the invites
 * popup, or, when no Yes button is assigned, a notification that slides away after four seconds
 * and accepts when its collider child is tapped. PopulateItem binds a Request, subscribes to its
 * dismissal, and fills in the sender name, head icon and avatar download. Accepting stores the
 * request as the "GameInvite" scene attribute, switches to multiplayer, unwinds the scene stack
 * and pushes Lobby, leaving the current Photon room when needed. Declining, or a dismissal raised
 * by the request, removes the item through DestroyGameRequestUIObject.
 */
using UnityEngine;

public class GameInvitePrefab : MonoBehaviour
{
    public UISprite m_CharacterIcon;
    public UITexture m_FacebookTexture;
    public UILabel m_Message;
    public GameObject m_YesButton;
    public GameObject m_NoButton;

    public Request RequestObject;
    public GameInvitesPopupScript m_GameInviteList;

    /// <summary>
    /// Cached avatar for the bound request; it is cleared when PopulateItem receives a different
    /// request.
    /// </summary>
    Texture2D m_DownloadedTexture;

    TweenPosition m_PositionTween;

    // Use this for initialization
    void Start ()
    {
        if (null != m_YesButton)
        {
            UIEventListener.Get(m_YesButton).onClick += YesButtonOnTap;
            UIEventListener.Get(m_NoButton).onClick += NoButtonOnTap;
        }
        else
        {
            // The notification form has no buttons, so the first child with a BoxCollider becomes
            // the accept target.
            GameObject yesButton = GetComponentInChildren<BoxCollider>().gameObject;
            UIEventListener.Get(yesButton).onClick += YesButtonOnTap;
        }
	}

    void OnDestroy()
    {
        if (RequestObject != null)
        {
            // Unsubscribes so a later dismissal does not reach a destroyed object.
            RequestObject.OnRequestDismissed -= HandleOnRequestDismissed;
        }
        if (RequestObject != null && !string.IsNullOrEmpty(RequestObject.SenderAvatarURL))
        {
            FacebookPictureDownloader.RemoveCallbackForKey(RequestObject.SenderAvatarURL);
        }
    }

    public void PopulateItem(Request request, GameInvitesPopupScript target)
    {
        m_GameInviteList = target;
        if (RequestObject != request)
        {
            m_DownloadedTexture = null;
        }
        RequestObject = request;
        RequestObject.OnRequestDismissed += HandleOnRequestDismissed;
            
        if (null == m_YesButton)
        {
            m_PositionTween = GetComponentInChildren<TweenPosition>();
            m_Message.text = string.Format("{0} wants to race", request.SenderName);
            // The notification hides itself four seconds after each populate.
            Invoke("HideNotification", 4f);
        }
        else
        {
            m_Message.text = request.SenderName;
        }

        if (null != m_DownloadedTexture)
        {
            OnImageLoaded(m_DownloadedTexture);
        }
        else
        {
            m_FacebookTexture.enabled = false;
            m_CharacterIcon.enabled = true;
            Character playerCharacter = CharacterManager.GetCharacterById(request.SenderCurrentCharacter);
            if (playerCharacter == null)
            {
                playerCharacter = CharacterManager.GetCharacterByName("Classic");
            }

            CharacterColor playerCharacterColor = playerCharacter.GetCharacterColourById(request.SenderCurrentCharacterColor);
            // When the sender's color id matches nothing on the character, the hex value "D60A0A"
            // is used for the head icon.
            string playerCharacterColorValue = (playerCharacterColor == null) ? "D60A0A" : playerCharacterColor.ColorValue;
            Util.SetHeadIcon(m_CharacterIcon, playerCharacter.GetHeadIconForColorValue(playerCharacterColorValue));

            if (RequestObject != null && !string.IsNullOrEmpty(RequestObject.SenderAvatarURL))
            {
                FacebookPictureDownloader.DownloadPictureFromURL(RequestObject.SenderAvatarURL, OnImageLoaded);
            }
        }
    }

    void HideNotification()
    {
        // Cancels any other queued HideNotification calls so the slide-out runs only once.
        CancelInvoke("HideNotification");  
        m_PositionTween.AddOnFinished(delegate()
        {
            Destroy(gameObject);
        });
        // Playing the slide-in tween in reverse moves the notification out; the object is
        // destroyed when the tween finishes.
        m_PositionTween.PlayReverse();
    }

    void HandleOnRequestDismissed()
    {
        DestroyGameRequestUIObject();
    }

    void YesButtonOnTap(GameObject go)
    {
        GameObject requestManager = GameObject.Find("NetManager");
        if (null != requestManager)
        {
            Destroy(requestManager);
        }

        // Marks the request answered before leaving the scene.
        RequestObject.IsDismissed = true;

        // The old entry is removed first so the Add below never meets an existing key.
        if (SceneManager.SceneAttributes.ContainsKey("GameInvite"))
        {   
            SceneManager.SceneAttributes.Remove("GameInvite");
        }

        SceneManager.SceneAttributes.Add("GameInvite", RequestObject);

        GameManager.Instance.m_GameMode = GameMode.Multiplayer;
        GameManager.Instance.ChangeGameState(GameState.Menu);
        // Unwinds to RaceSelection if it is on the stack, otherwise to MainMenu, before Lobby is
        // pushed on top.
        if (SceneManager.ContainsScene("RaceSelection"))
        {
            SceneManager.PopScenesTill("RaceSelection");
        }
        else
        {
            SceneManager.PopScenesTill("MainMenu");
        }

        Debug.Log("[GameInvitePrefab] PhotonNetwork.connectionStateDetailed: " + PhotonNetwork.connectionStateDetailed);

        Loading.m_IsJoiningInvitedRegion = RequestObject.Region;
        // Being in a room, or connected but not sitting in the lobby, means the current room must
        // be left first. Loading is told to wait for that exit before joining the invited region.
        if (PhotonNetwork.inRoom || (PhotonNetwork.connected && PhotonNetwork.connectionStateDetailed != PeerState.JoinedLobby))
        {
            PhotonNetwork.LeaveRoom();
            Loading.m_WaitForRoomExit = true;
            SceneManager.PushScene("Lobby", true);
        }
        else
        {
            Loading.m_WaitForRoomExit = false;
            SceneManager.PushScene("Lobby", false);
        }

        Messenger.Broadcast("RequestAnswered");
    }

    void NoButtonOnTap(GameObject go)
    {
        RequestObject.IsDismissed = true;
        Messenger.Broadcast("RequestAnswered");
        DestroyGameRequestUIObject();
    }

    void DestroyGameRequestUIObject()
    {
        if (m_GameInviteList != null)
        {
            // In the popup the row leaves the list and shrinks away. A notification instead slides
            // back out. Either one is destroyed at once if it has no tween.
            m_GameInviteList.RemoveGameInviteFromList(gameObject);

            TweenScale ts = gameObject.GetComponentInChildren<TweenScale>();
            if (null != ts)
            {
                ts.Play();
                ts.AddOnFinished(delegate()
                {
                    Destroy(gameObject);
                });
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            TweenPosition tp = gameObject.GetComponentInChildren<TweenPosition>();
            if (null != tp)
            {
                tp.PlayReverse();
                tp.AddOnFinished(delegate()
                {
                    Destroy(gameObject);
                });
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    void OnImageLoaded(Texture2D texture)
    {
        m_DownloadedTexture = texture;

        if (null == texture)
        {
            m_FacebookTexture.enabled = false;
            m_CharacterIcon.enabled = true;
            return;
        }

        m_FacebookTexture.enabled = true;
        m_FacebookTexture.mainTexture = texture;
        m_CharacterIcon.enabled = false;
    }
}
