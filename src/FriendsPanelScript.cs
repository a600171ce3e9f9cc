/*
 * Shows incoming friend requests as rows in a scrollable grid and sends new friend requests by
 * username. A tap on the add button checks the typed name with the server; if the check passes, it
 * sends the request and shows the result, which hides after two seconds. PopulateFriendsScreen
 * rebuilds the request rows whenever a new request arrives while the panel is active.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FriendsPanelScript : MonoBehaviour
{
    public UIScrollView m_FriendsDragablePanel;
    public UIGrid m_FriendsItemsGrid;
    public UIPanel m_FriendsClippedPanel;

    public bool IsFriendsPopulated = false;

    public List<GameObject> m_FriendsItemsList;
    public GameObject m_FriendRequestItemPrefab;

    public UIInput m_UsernameInput;
    public GameObject m_AddByUsernameButton;
    public UILabel m_AddUserMessage;
    public UILabel m_NoRequestsMessage;

    void Start()
    {
        GameManager.Instance.RequestManagerInstance.OnNewFriendRequest += OnNewFriendRequest;
        UIEventListener.Get(m_AddByUsernameButton).onClick += AddByUsernameButtonOnTap;
    }

    void OnDestroy()
    {
        GameManager.Instance.RequestManagerInstance.OnNewFriendRequest -= OnNewFriendRequest;
    }

    private void AddByUsernameButtonOnTap(GameObject go)
    {
        Util.Log("Checking username for friend request");
        m_AddUserMessage.text = "Checking!";
        m_AddUserMessage.gameObject.SetActive(true);
        // The lambda turns the boolean result into the typed username or null, so the callback
        // only checks for null; the input text is read when the reply arrives, not when the button
        // is tapped.
        NinjumpAPI.CheckUsernameForFriendRequest(m_UsernameInput.text, (status, errMsg) => CheckUsernameForFriendRequestCallback((status) ? m_UsernameInput.text : null, errMsg));
    }

    private void CheckUsernameForFriendRequestCallback(string friendUsername, string errMsg)
    {
        Util.Log("CheckUsernameForFriendRequestCallback: " + (null == friendUsername));
        if (friendUsername != null)
        {
            // Only the send result is auto-hidden after two seconds; the "Checking!" text and
            // failure messages stay visible until something replaces them.
            NinjumpAPI.AddFriendRequest(friendUsername, (status, errorMessage) => 
            {
                Util.Log("AddFriendRequest: " + status);
                m_UsernameInput.text = string.Empty;
                m_AddUserMessage.text = (status) ? "Request sent!" : errorMessage;
                m_AddUserMessage.gameObject.SetActive(true);
                Invoke("HideAddUserMessage", 2.0f);
            });
        }
        else
        {
            // A failed check with no server message falls back to a generic "does not exist" text.
            m_AddUserMessage.text = string.IsNullOrEmpty(errMsg) ? "User does not exist!" : errMsg;
            m_AddUserMessage.gameObject.SetActive(true);
        }
    }

    private void HideAddUserMessage()
    {
        m_AddUserMessage.gameObject.SetActive(false);
    }

    private void AlignFriendsDragpanel()
	{
        Vector3 panelPosition = m_FriendsDragablePanel.gameObject.transform.localPosition;
        // The panel is moved up by two grid cells, and the clip range's y is set to the negative
        // of that offset so the visible area stays in place; for example, a cell height of 80
        // gives a panel y of 160 and a clip y of -160.
        panelPosition = new Vector3(panelPosition.x, m_FriendsItemsGrid.cellHeight * 2, panelPosition.z);
        m_FriendsDragablePanel.gameObject.transform.localPosition = panelPosition;

        Vector4 pos = m_FriendsClippedPanel.clipRange;
        pos.y = panelPosition.y * -1.0f;
        m_FriendsClippedPanel.clipRange = pos;
	}
	
	public void PopulateFriendsScreen()
	{
        // Drops any delayed call of this method that is still pending so it does not rebuild again
        // right after.
        this.CancelInvoke("PopulateFriendsScreen");

        m_FriendsItemsGrid.gameObject.SetActive(true);
        IsFriendsPopulated = true;
    

		// Destroys only the first FriendRequestPrefab tagged "MainPrefab" that the scene search
		// returns.
		FriendRequestPrefab[] friendPrefabs = FindObjectsOfType<FriendRequestPrefab>();
	    foreach(FriendRequestPrefab prefab in friendPrefabs)
		{
			if(prefab != null && prefab.tag == "MainPrefab")
			{
				prefab.gameObject.SetActive(false);
				Destroy(prefab.gameObject);
				break;
			}
		}
		

		if(m_FriendsItemsList == null)
			m_FriendsItemsList = new List<GameObject>();
			
		PopulateFriendsPanel();
	
		AlignFriendsDragpanel();
	}
	
	private void PopulateFriendsPanel()
	{
		var requests = GameManager.Instance.RequestManagerInstance.FriendRequests;

		// With no requests, the message is shown and the rows are left unchanged.
		if(requests == null || requests.Count == 0)
		{
			m_NoRequestsMessage.gameObject.SetActive(true);
			return;
		}
		else
		{
			m_NoRequestsMessage.gameObject.SetActive(false);
		}

        int i = 0;
        // Starting at the request count, the loop destroys every surplus row: each removal is
        // followed by i--, so slot i is checked again. For example, 3 requests and 5 rows remove
        // the row at index 3 twice.
        i = requests.Count;
		for(; i < m_FriendsItemsList.Count; i++)
		{
			GameObject obj = m_FriendsItemsList[i];
			obj.transform.parent = null;
			m_FriendsItemsList.Remove(obj);
			Destroy(obj);
			i--;
		}

		i = 0;
		// Rows are reused by position rather than by sender, and extra rows are created once the
		// existing ones run out.
		foreach(var request in requests)
		{
			GameObject currentInst = null;
			if(i < m_FriendsItemsList.Count)
			{
				currentInst = m_FriendsItemsList[i];
			}
			else
			{
				currentInst = Instantiate(m_FriendRequestItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				currentInst.transform.parent = m_FriendsItemsGrid.transform;
				currentInst.transform.localPosition = Vector3.zero;
				currentInst.transform.localScale = Vector3.one;

				if(m_FriendsItemsList != null)
				{
					m_FriendsItemsList.Add(currentInst);
				}
			}

			PopulateFriendsItems(request, currentInst);
			
			m_FriendsItemsGrid.GetComponent<UIGrid>().Reposition();
		    
		}
	}
	
	private void PopulateFriendsItems(Request request, GameObject go)
	{
		FriendRequestItemPrefab script = go.GetComponent<FriendRequestItemPrefab>();
		Character c = CharacterManager.GetCharacterByNameOrAtlas(request.SenderCurrentCharacter);
		if(c == null)
		{
		    c = CharacterManager.GetCharacterByName("Classic");
		}
        // The owner passed to the row is null, unlike in the friends popup.
        script.PopulateItem(request, null);
	}
	
	public void RemoveItemFromList(GameObject go)
	{
		// The row is taken out of the list, but it is not destroyed or reparented here.
		if(m_FriendsItemsList != null && m_FriendsItemsList.Count > 0)
			m_FriendsItemsList.Remove(go);

        if (m_FriendsItemsList.Count == 0)
        {
            m_NoRequestsMessage.gameObject.SetActive(true);
        }
		m_FriendsItemsGrid.GetComponent<UIGrid>().Reposition();

		AlignFriendsDragpanel();
	}
	
	#region Callbacks
    
    void OnNewFriendRequest(Request request)
    {
        if (this.gameObject.activeInHierarchy)
        {
            PopulateFriendsScreen();
        }
    }

    #endregion
}
