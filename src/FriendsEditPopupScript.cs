/*
 * Shows the player's friend list and, in editable mode, pending friend requests, as rows in one
 * shared NGUI grid, and keeps those rows in step with the friend, request and presence events it
 * subscribes to in Start. PopulateList drives each rebuild: PopulateFriendRequests and
 * PopulateFriends reuse rows whose user is still present, destroy the others and create rows for
 * new entries. RefreshFriendsList asks the server for a fresh list, and its callback rebuilds the
 * rows once the reply arrives. m_Deactivated turns later rebuilds into no-ops once the popup is
 * closed or destroyed. Non-editable popups can also be minimized, and a resize requested
 * mid-animation is retried later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendsEditPopupScript : MonoBehaviour
{
    public GameObject m_Target;

    /// <summary>
    /// Chosen in the Inspector; true shows friend requests, the background shadow and the close
    /// button, while false sets up the minimizable layout without requests.
    /// </summary>
    public bool m_IsEditable;

    public GameObject m_AddFriendsButton;
    public GameObject m_MinimizeButton;
    public GameObject m_CloseButton;
    public GameObject m_RefreshButton;
    public GameObject m_BGShadow;

    public GameObject m_AddFriendPopupPrefab;
    private GameObject m_AddFriendPopup;

    /// <summary>
    /// Set while a server refresh is pending; it blocks a second refresh and keeps the loading text
    /// from being replaced with "No friend available".
    /// </summary>
    private bool m_IsRefreshingFriendsList;
    
    /// <summary>
    /// The Invited and Joined lists are created in SetupNonEditableFriendsList; the base list
    /// prevents duplicates and each name also goes into exactly one of its Online or Offline lists.
    /// </summary>
    public List<string> m_InvitedUserNames;
    public List<string> m_InvitedUserNames_Offline;
    public List<string> m_InvitedUserNames_Online;

    public List<string> m_JoinedUserNames;
    public List<string> m_JoinedUserNames_Offline;
    public List<string> m_JoinedUserNames_Online;

    public UIScrollView m_FriendRequestsScrollView;
    public UIGrid m_FriendRequestsGrid;
    public UIPanel m_FriendRequestsClippedPanel;

    public List<GameObject> m_FriendRequestsItemList;
    public List<GameObject> m_FriendsItemList;
    public GameObject m_FriendRequestItemPrefab;
    public GameObject m_FriendItemPrefab;

    public UILabel m_StatusMessage;

    /// <summary>
    /// PopulateFriends tests this after counting a row, so with 60 friends it fills 51 rows before
    /// it stops.
    /// </summary>
    private int MAX_FRIENDS_DISPLAYED = 50;
    /// <summary>
    /// Once set by closing or destruction, PopulateList, PopulateFriends and the refresh callback
    /// return without touching the rows.
    /// </summary>
    public bool m_Deactivated;

    public TweenPosition m_FooterMoveAnim;
    public TweenPosition m_MidSectionMoveAnim;
    public TweenScale m_MidSectionScaleAnim;
    public TweenRotation m_ArrowRotationAnim;

    private bool m_IsMinimized;
    /// <summary>
    /// Set when a minimize or maximize starts and cleared by the footer tween's finished callback;
    /// while set, resize requests are deferred.
    /// </summary>
    private bool m_IsPopupAnimating;
    /// <summary>
    /// Stays false until PopulateFriends has run with a non-null collection; until then,
    /// list-updated and presence events are ignored.
    /// </summary>
    private bool m_IsListInitialized;

    public GameObject m_FBConnectMessage;
    /// <summary>
    /// Holds the most recent resize requested during an animation; CheckAndRunLastresizingAction
    /// runs it later, and a completed resize clears it.
    /// </summary>
    private Action LastResizingAction;

    void Start()
    {
        // Each subscription here is removed in OnDestroy, so a destroyed popup gets no more static
        // events.
        GameManager.Instance.RequestManagerInstance.OnNewFriendRequest += OnNewFriendRequest;
        NinjumpAPI.OnFriendsUpdated += OnFrinedsListUpdated;
        NinjumpAPI.OnFriendsStatusUpdated += OnFriendsStatusUpdated;
        PhotonChatManager.OnStatusUpdated += OnFriendsPresenceStatusUpdated;

        UIEventListener.Get(m_AddFriendsButton).onClick += OnAddFriendButtonTap;
        UIEventListener.Get(m_CloseButton).onClick += this.OnCloseButtonTap;
        UIEventListener.Get(m_RefreshButton).onClick += this.OnRefreshButtonTap;

        // The editable layout keeps the close button and hides refresh; the other layout goes
        // through SetupNonEditableFriendsList.
        if (m_IsEditable)
        {
            m_BGShadow.SetActive(true);
            m_RefreshButton.SetActive(false);
        }
        else
        {
            SetupNonEditableFriendsList();
        }
    }

    //  hide all these controlls for all the friend popup which are not editable as of now.
    private void SetupNonEditableFriendsList()
    {
        // Only this layout wires the minimize button and the tween finished callback that clears
        // m_IsPopupAnimating; the name lists are created here too, so AddGameRequestSentUsername
        // and AddJoinedUsername depend on this setup having run.
        UIEventListener.Get(m_MinimizeButton).onClick += this.OnMinimizeButtonTap;

        m_BGShadow.SetActive(false);
        m_CloseButton.SetActive(false);
        m_RefreshButton.SetActive(true);

        m_InvitedUserNames = new List<string>();
        m_InvitedUserNames_Offline = new List<string>();
        m_InvitedUserNames_Online = new List<string>();

        m_JoinedUserNames = new List<string>();
        m_JoinedUserNames_Offline = new List<string>();
        m_JoinedUserNames_Online = new List<string>();

        m_FooterMoveAnim.method = UITweener.Method.EaseIn;
        m_MidSectionMoveAnim.method = UITweener.Method.EaseIn;
        m_MidSectionScaleAnim.method = UITweener.Method.EaseIn;
        m_FooterMoveAnim.AddOnFinished(() => m_IsPopupAnimating = false);
    }

    void OnDestroy()
    {
        // Set before unsubscribing so that a callback already queued finds the popup deactivated.
        m_Deactivated = true;
        GameManager.Instance.RequestManagerInstance.OnNewFriendRequest -= OnNewFriendRequest;
        NinjumpAPI.OnFriendsUpdated -= OnFrinedsListUpdated;
        NinjumpAPI.OnFriendsStatusUpdated -= OnFriendsStatusUpdated;
        PhotonChatManager.OnStatusUpdated -= OnFriendsPresenceStatusUpdated;
    }

    public void OnCloseButtonTap(GameObject go)
    {
        // Sets the flag even when no target is notified, so a pending refresh reply or delayed
        // PopulateList still does nothing.
        m_Deactivated = true;

        if (m_Target != null && m_Target.activeInHierarchy)
        {
            // Uses Unity's name-based message dispatch, so the target needs a method with this
            // exact name; an inactive target is skipped.
            m_Target.SendMessage("FriendsPopupOnClose");
        }
    }

    private void AlignDraggablePanel()
    {

    }



    public void PopulateList()
    {
        // Drops any delayed PopulateList scheduled by name so that it does not run a second time
        // right after this call.
        this.CancelInvoke("PopulateList");

        if (m_Deactivated) return;

        m_FriendRequestsGrid.gameObject.SetActive(true);

        if (m_FriendRequestsItemList == null)
            m_FriendRequestsItemList = new List<GameObject>();

        if (m_FriendsItemList == null)
            m_FriendsItemList = new List<GameObject>();

        // Only editable popups show friend requests; in the other layout the request rows are
        // never built, so that list stays empty.
        if (m_IsEditable)
            PopulateFriendRequests();

        PopulateFriends(NinjumpAPI.Friends);

        AlignDraggablePanel();

        // While a refresh is pending, the "Loading..." or "Refreshing..." text stays visible;
        // otherwise the message is hidden unless both lists are empty.
        if (!m_IsRefreshingFriendsList)
        {
            m_StatusMessage.gameObject.SetActive(false);

            if (m_FriendRequestsItemList.Count == 0 && m_FriendsItemList.Count == 0)
            {
                m_StatusMessage.text = "No friend available";
                m_StatusMessage.gameObject.SetActive(true);
            }
        }
    }

    public void RefreshFriendsList()
    {
        // One refresh at a time; the flag is cleared by RefreshFriendsListCallBack or
        // OnFrinedsListUpdated.
        if (m_IsRefreshingFriendsList)
            return;

        m_IsRefreshingFriendsList = true;

        // The refresh button stays unclickable until PopulateFriends turns its collider back on.
        m_RefreshButton.GetComponent<BoxCollider>().enabled = false;
        m_StatusMessage.gameObject.SetActive(true);

        Vector3 newStatusMessagePos = m_StatusMessage.cachedTransform.localPosition;
        // With no rows yet, "Loading..." is moved to one height; otherwise "Refreshing..." goes to
        // a height that depends on the layout.
        if (m_FriendsItemList.Count == 0)
        {
            m_StatusMessage.text = "Loading...";
            newStatusMessagePos.y = 148;
        }
        else
        {
            m_StatusMessage.text = "Refreshing...";
            newStatusMessagePos.y = m_IsEditable ? -222 : -224;
        }
        m_StatusMessage.cachedTransform.localPosition = newStatusMessagePos;

        NinjumpAPI.GetPlayerFriends(RefreshFriendsListCallBack);
        AlignDraggablePanel();
    }

    /// <summary>
    /// Friend rows whose user is in userNames are marked as joined and recorded in the joined
    /// lists; rows that were marked joined but are absent now go back to None.
    /// </summary>
    public void UpdateJoinedUsersStatus(List<string> userNames)
    {
        if (userNames == null || m_FriendsItemList == null || m_FriendsItemList.Count == 0)
            return;

        foreach (GameObject go in m_FriendsItemList)
        {
            FriendsPlayItemPrefab script = go.GetComponent<FriendsPlayItemPrefab>();
            if (script.FriendObject != null && userNames.Contains(script.FriendObject.FriendsUsername))
            {
                script.UpdateInviteStatus(JuneFriendStatus.JoinedRoom);
                AddJoinedUsername(script.FriendObject.FriendsUsername);
            }
            else if (script.m_CurrentInviteStatus == JuneFriendStatus.JoinedRoom)
            {
                script.UpdateInviteStatus(JuneFriendStatus.None);
            }
        }
    }

    // This function is called from the friends screen when we send out the game requests
    public void AddGameRequestSentUsername(string userName)
    {
        // Skips names already recorded, and sorts each new name into the online or offline list by
        // the friend's status at the moment the request is sent.
        if (!m_InvitedUserNames.Contains(userName))
        {
            m_InvitedUserNames.Add(userName);
            if (NinjumpAPI.Friends != null && NinjumpAPI.Friends.IsFriendOnline(userName))
            {
                m_InvitedUserNames_Online.Add(userName);
            }
            else
            {
                m_InvitedUserNames_Offline.Add(userName);
            }
        }
    }
    
    public void AddJoinedUsername(string userName)
    {
        if (!m_JoinedUserNames.Contains(userName))
        {
            m_JoinedUserNames.Add(userName);
            // A joining user counts as online only if they were in the invited-online list; any
            // other joiner, including one never invited, goes into the offline list.
            if (m_InvitedUserNames_Online != null && m_InvitedUserNames_Online.Contains(userName))
            {
                m_JoinedUserNames_Online.Add(userName);
            }
            else
            {
                m_JoinedUserNames_Offline.Add(userName);
            }
        }
    }

    private void PopulateFriendRequests()
    {
        // Destroys only the first FriendRequestPrefab tagged "MainPrefab" that the scene search
        // returns, then stops looking.
        FriendRequestPrefab[] friendPrefabs = FindObjectsOfType<FriendRequestPrefab>();
        foreach (FriendRequestPrefab prefab in friendPrefabs)
        {
            if (prefab != null && prefab.tag == "MainPrefab")
            {
                prefab.gameObject.SetActive(false);
                Destroy(prefab.gameObject);
                break;
            }
        }

        var requests = GameManager.Instance.RequestManagerInstance.FriendRequests;

        // With no requests, every request row is destroyed, walking from the end so that removal
        // does not shift the rows still to be visited; the grid is repositioned only if a row was
        // removed.
        if (requests == null || requests.Count == 0)
        {
            bool hasChanges = false;
            for (int index = m_FriendRequestsItemList.Count - 1; index >= 0; index--)
            {
                GameObject obj = m_FriendRequestsItemList[index];
                obj.transform.parent = null;    // NGUI's grid will NOT reposition children that are waiting to be destroyed on next frame
                m_FriendRequestsItemList.Remove(obj);
                Destroy(obj);
                hasChanges = true;
            }

            if (hasChanges)
            {
                m_FriendRequestsGrid.GetComponent<UIGrid>().Reposition();
            }
            return;
        }

        int i = 0;
        // remove the unwanted items from the list
        i = 0;
        // Removes rows whose sender no longer appears among the requests, comparing names
        // case-insensitively; after a removal i is decremented so the row that moved into slot i
        // is checked next. For example, with rows [a,b,c] where b is gone, b is removed and c, now
        // at index 1, is checked next.
        for (; i < m_FriendRequestsItemList.Count; i++)
        {
            GameObject obj = m_FriendRequestsItemList[i];
            foreach (var friend in requests)
            {
                if (obj.GetComponent<FriendRequestItemPrefab>().RequestObject.SenderUsername.ToLower() == friend.SenderUsername.ToLower())
                {
                    obj = null;
                    break;
                }
            }

            if (null != obj)
            {
                obj.transform.parent = null;    // NGUI's grid will NOT reposition children that are waiting to be destroyed on next frame
                m_FriendRequestsItemList.Remove(obj);
                Destroy(obj);
                i--;
            }
        }

        // if some new has been added create it
        i = 0;
        foreach (var friend in requests)
        {
            GameObject currentInst = null;

            // Existing rows are searched only while i is below the row count; past that point a
            // new row is always created.
            if (i < m_FriendRequestsItemList.Count)
            {
                foreach (GameObject currGO in m_FriendRequestsItemList)
                {
                    if (currGO.GetComponent<FriendRequestItemPrefab>().RequestObject.SenderUsername.ToLower() == friend.SenderUsername.ToLower())
                    {
                        currentInst = currGO;
                    }

                }
            }

            if (null == currentInst)
            {
                // A new row is parented to the grid with local position zero and unit scale, so
                // the grid's Reposition decides where it appears.
                currentInst = Instantiate(m_FriendRequestItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                currentInst.transform.parent = m_FriendRequestsGrid.transform;
                currentInst.transform.localPosition = Vector3.zero;
                currentInst.transform.localScale = Vector3.one;
                m_FriendRequestsItemList.Add(currentInst);
            }


            // Add to the name so that sorting will make it in correct order
            currentInst.name = string.Format("0_0_{0}", friend.SenderUsername);

            FriendRequestItemPrefab currentFriendItemScript = currentInst.GetComponent<FriendRequestItemPrefab>();
            
            currentFriendItemScript.PopulateItem(friend, this);

            i++;
            // Repositions after every request, so the layout is updated row by row, not once at
            // the end.
            m_FriendRequestsGrid.GetComponent<UIGrid>().Reposition();
        }
    }

    private void PopulateFriends(FriendsCollection friends)
    {
        // Also skips work when the popup's object is inactive, so friend lists that arrive while
        // the add-friend popup is showing do not rebuild the rows.
        if (m_Deactivated || null == this.gameObject || !this.gameObject.activeInHierarchy)
        {
            return;
        }

        // An empty collection still counts as initialized, while a null one leaves the flag
        // unchanged and builds nothing.
        if (friends != null && friends.Count == 0)
        {
            m_IsListInitialized = true;
        }
        if (friends != null && friends.Count > 0)
        {
            // Sort the list
            friends.Sort();

            // remove the unwanted items from the list
            int i = 0;
            i = 0;
            // Removes each row whose user the collection no longer lists as a friend; the i--
            // after removal works as it does in PopulateFriendRequests.
            for (; i < m_FriendsItemList.Count; i++)
            {
                GameObject obj = m_FriendsItemList[i];
                string fKey = obj.GetComponent<FriendsPlayItemPrefab>().FriendObject.FriendsUsername;
                if (friends.IsFriendsWith(fKey))
                {
                    obj = null;
                }

                if (null != obj)
                {
                    obj.transform.parent = null;    // NGUI's grid will NOT reposition children that are waiting to be destroyed on next frame
                    m_FriendsItemList.Remove(obj);
                    Destroy(obj);
                    i--;
                }
            }

            // if some new has been added create it
            int friendCount = 0;
            i = 0;
            foreach (var friend in friends)
            {
                // Existing friend rows are matched by exact, case-sensitive username, unlike
                // request rows.
                GameObject currentInst = Util.FirstOrDefault<GameObject>(m_FriendsItemList,
                    friendGo => friendGo.GetComponent<FriendsPlayItemPrefab>().FriendObject.FriendsUsername == friend.FriendsUsername);

                if (null == currentInst)
                {
                    currentInst = Instantiate(m_FriendItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    // Friend rows go into the same grid as request rows, so both kinds share one
                    // scrolling layout.
                    currentInst.transform.parent = m_FriendRequestsGrid.transform;
                    currentInst.transform.localPosition = Vector3.zero;
                    currentInst.transform.localScale = Vector3.one;
                    m_FriendsItemList.Add(currentInst);
                }
                
                // Add to the name so that sorting will make it in correct order
                currentInst.name = string.Format("{0}_{1}", friend.IsOnline ? 0 : 1, friend.FriendsUsername);
                FriendsPlayItemPrefab currentFriendItemScript = currentInst.GetComponent<FriendsPlayItemPrefab>();

                currentFriendItemScript.PopulateItem(friend, this, m_IsEditable);
                friendCount++;
                m_FriendRequestsGrid.GetComponent<UIGrid>().Reposition();

                if (friendCount > MAX_FRIENDS_DISPLAYED)
                {
                    break;
                }
            }
            m_IsListInitialized = true;
        }

        // This re-enables the button that RefreshFriendsList disabled, but only if the button is
        // active in the hierarchy.
        if (m_RefreshButton.activeInHierarchy)
        {
            m_RefreshButton.GetComponent<BoxCollider>().enabled = true;
        }

        // When a refresh is pending or rows exist, the text is only cleared and the message
        // object's active state is left as it was.
        if (!m_IsRefreshingFriendsList && m_FriendRequestsItemList.Count == 0 && m_FriendsItemList.Count == 0)
        {
            m_StatusMessage.text = "No friend available";
            m_StatusMessage.gameObject.SetActive(true);
        }
        else
        {
            m_StatusMessage.text = string.Empty;
        }
    }

    /// <summary>
    /// Removed rows are moved out of the grid to the grid's parent instead of being destroyed, so
    /// Reposition closes the gap they leave.
    /// </summary>
    public void RemoveItemFromList(GameObject go)
    {
        if (m_FriendRequestsItemList != null && m_FriendRequestsItemList.Contains(go))
        {
            m_FriendRequestsItemList.Remove(go);
            go.transform.parent = m_FriendRequestsGrid.transform.parent;
        }

        if (m_FriendsItemList != null && m_FriendsItemList.Contains(go))
        {
            m_FriendsItemList.Remove(go);
            go.transform.parent = m_FriendRequestsGrid.transform.parent;
        }
        m_FriendRequestsGrid.GetComponent<UIGrid>().Reposition();
        if (m_FriendRequestsItemList.Count == 0 && m_FriendsItemList.Count == 0)
        {
            m_StatusMessage.text = "No friend available";
            m_StatusMessage.gameObject.SetActive(true);
        }
    }
    
    // Opens institial page for add a friend
    private void OnAddFriendButtonTap(GameObject go)
    {
        Util.Log("OnAddFriendButtonTap");


        // The add-friend popup is created once, placed beside this one under the same parent, and
        // reused on later taps.
        if (m_AddFriendPopup == null)
        {
            m_AddFriendPopup = (GameObject)Instantiate(m_AddFriendPopupPrefab, Vector3.zero, Quaternion.identity);
            m_AddFriendPopup.transform.parent = this.gameObject.transform.parent;
            m_AddFriendPopup.transform.localScale = Vector3.one;
            m_AddFriendPopup.name = "AddFriendPopup";
        }

        // Hides this popup while the add-friend popup is shown; setting m_Target lets the
        // add-friend popup report back to this object.
        this.gameObject.SetActive(false);

        m_AddFriendPopup.GetComponent<AddFriendPopupScript>().m_Target = this.gameObject;
        m_AddFriendPopup.GetComponent<AddFriendPopupScript>().Show();

    }

    public bool IsAddFriendPopupShown()
    {
        return (m_AddFriendPopup != null && m_AddFriendPopup.activeInHierarchy == true);
    }

    public void CloseAddFriendPopup()
    {
        // Assumes the add-friend popup exists; call it after IsAddFriendPopupShown returns true.
        m_AddFriendPopup.GetComponent<AddFriendPopupScript>().CloseButtonOnTap(null);
    }

    /// <summary>
    /// Reached by name through Unity's message dispatch; it shows this popup again and reloads
    /// friends so that new friends appear.
    /// </summary>
    void AddFriendPopupOnClose()
    {
        this.gameObject.SetActive(true);
        RefreshFriendsList();
    }

    #region Callbacks

    private void OnNewFriendRequest(Request request)
    {
        // Only editable popups show requests, and an inactive popup ignores the event.
        if (m_IsEditable && this.gameObject.activeInHierarchy)
        {
            PopulateList();
        }
    }

    void OnFrinedsListUpdated(FriendsCollection friends)
    {

        // Ignored until the first population has finished, and ignored when the shared friend list
        // is missing or empty; the rebuild reads NinjumpAPI.Friends, not the argument.
        if (!m_IsListInitialized || NinjumpAPI.Friends == null || NinjumpAPI.Friends.Count == 0)
            return;

        if (this.gameObject.activeInHierarchy)
        {
            // Clears the refresh flag first so that PopulateList can hide the loading text or show
            // the empty message.
            m_IsRefreshingFriendsList = false;
            PopulateList();
        }
    }

    void OnFriendsStatusUpdated(string userName)
    {
    }

    private void OnFriendsPresenceStatusUpdated(string user, Schema.PlayerFriendStatus status)
    {
        if (string.IsNullOrEmpty(user) || !m_IsListInitialized || m_FriendsItemList == null)
            return;

        // Updates the matching row in place when one exists; if there is none and the friend has
        // just come online or started racing, the whole list is rebuilt so that a row can be
        // added.
        GameObject currentInst = Util.FirstOrDefault<GameObject>(m_FriendsItemList, friendGo => friendGo.GetComponent<FriendsPlayItemPrefab>().FriendObject.FriendsUsername == user);

        if (currentInst != null)
        {
            FriendsPlayItemPrefab currentFriendItemScript = currentInst.GetComponent<FriendsPlayItemPrefab>();
            currentFriendItemScript.UpdateOnlineStatus(status);
            m_FriendRequestsGrid.Reposition();
        }
        else if (status == Schema.PlayerFriendStatus.Online ||  status == Schema.PlayerFriendStatus.Racing)
        {
            PopulateFriends(NinjumpAPI.Friends);
        }
    }

    void OnRefreshButtonTap(GameObject go)
    {
        RefreshFriendsList();
    }
    
    private void RefreshFriendsListCallBack(FriendsCollection friends)
    {
        Util.Log("[FriendsPopup] RefreshFriendsListCallBack : Isdeactivated " + m_Deactivated);
        // Cleared before the guard so that a reply for a popup that was closed or hidden does not
        // leave refresh blocked when the popup is used again.
        m_IsRefreshingFriendsList = false;

        //Added this line to avoid processing resulting from non-previously sent request.     
        if (m_Deactivated
            || !this.gameObject
            || !this.gameObject.activeInHierarchy
            || !this.enabled)
        {
            return;
        }

        PopulateFriends(friends);
    }
    #endregion

    #region Minimize, maximize and move popup to top
    private void OnMinimizeButtonTap(GameObject go)
    {
        // return if panel is already animating
        if (m_IsPopupAnimating)
        {
            return;
        }

        if (m_IsMinimized)
        {
            MaximizePopup();
        }
        else
        {
            MinimizePopup();
        }
    }

    public void MinimizePopup()
    {
        // A request made mid-animation replaces any earlier deferred one and is retried after half
        // a second; the CancelInvoke keeps only one retry pending.
        if (m_IsPopupAnimating)
        {
            LastResizingAction = this.MinimizePopup;
            this.CancelInvoke("CheckAndRunLastresizingAction");
            this.Invoke("CheckAndRunLastresizingAction", 0.5f);
            return;
        }

        // Ignored when already minimized; the scroll view is hidden as the tweens play forward.
        if (!m_IsMinimized)
        {
            m_IsPopupAnimating = true;
            m_FooterMoveAnim.PlayForward();
            m_MidSectionScaleAnim.PlayForward();
            m_MidSectionMoveAnim.PlayForward();
            m_ArrowRotationAnim.PlayForward();
            m_FriendRequestsScrollView.gameObject.SetActive(false);

            m_IsMinimized = true;

            LastResizingAction = null;
        }
    }

    public void MaximizePopup()
    {
        if (m_IsPopupAnimating)
        {
            LastResizingAction = this.MaximizePopup;
            this.CancelInvoke("CheckAndRunLastresizingAction");
            this.Invoke("CheckAndRunLastresizingAction", 0.5f);
            return;
        }

        // Ignored unless minimized; it plays the same tweens in reverse and shows the scroll view
        // again.
        if (m_IsMinimized)
        {
            m_IsPopupAnimating = true;
            m_FooterMoveAnim.PlayReverse();
            m_MidSectionScaleAnim.PlayReverse();
            m_MidSectionMoveAnim.PlayReverse();
            m_ArrowRotationAnim.PlayReverse();
            m_FriendRequestsScrollView.gameObject.SetActive(true);

            m_IsMinimized = false;

            LastResizingAction = null;
        }
    }

    private void CheckAndRunLastresizingAction()
    {
        // If the animation is still running, the deferred action calls itself again, which
        // schedules another half-second retry.
        this.CancelInvoke("CheckAndRunLastresizingAction");
        if (LastResizingAction == null)
            return;
        LastResizingAction();
    }
    #endregion
}
