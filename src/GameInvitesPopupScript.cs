/*
 * Popup listing pending race invites. It is rebuilt from RequestManagerInstance.RaceInviteRequests
 * when shown, and again when a new invite arrives while it is active. PopulateGameInvites reuses
 * existing rows by index, destroys extra rows, instantiates any shortfall under the grid, and
 * binds each row to its Request. Rows call back RemoveGameInviteFromList once they are answered.
 * Start subscribes to new invites and OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameInvitesPopupScript : MonoBehaviour
{
    public GameObject m_Target;

    public GameObject   m_CloseButton;

    public UILabel      m_GameInvitesMessage;

    public UIScrollView m_GameInvitesDragablePanel;
    public UIPanel      m_GameInvitesClippedPanel;
    public UIGrid       m_GameInvitesItemsGrid;
    public List<GameObject> m_GameInvitesItemsList;

    public GameObject   m_GameInviteItemPrefab;

    // Use this for initialization
    void Start ()
    {
        GameManager.Instance.RequestManagerInstance.OnNewRaceInviteRequest += OnNewRaceInviteRequest;
        UIEventListener.Get(m_CloseButton).onClick += OnCloseButtonTap;
    }

    void OnDestroy()
    {
        GameManager.Instance.RequestManagerInstance.OnNewRaceInviteRequest -= OnNewRaceInviteRequest;
    }

    public void ShowGameInvitesScreen()
    {
        gameObject.SetActive(true);
        m_GameInvitesMessage.text = "Loading...";
        m_GameInvitesMessage.gameObject.SetActive(true);
        PopulateGameInvites(GameManager.Instance.RequestManagerInstance.RaceInviteRequests);
    }

    void OnCloseButtonTap(GameObject go)
    {
        if (m_Target != null && m_Target.activeInHierarchy)
        {
            // Notifies the target by message name, but only when it is active in the hierarchy.
            m_Target.SendMessage("GameInvitePopupOnClose");
        }
        gameObject.SetActive(false);
    }

    void AlignGameInvitesDragpanel()
    {
        Vector3 position = m_GameInvitesDragablePanel.gameObject.transform.localPosition;
        // The panel moves up by two cell heights while the clip center moves down by the same
        // amount, so the visible window stays in place. For example, cellHeight 100 gives panel y
        // 200 and clip y -200.
        position = new Vector3(position.x, m_GameInvitesItemsGrid.cellHeight * 2, position.z);
        m_GameInvitesDragablePanel.gameObject.transform.localPosition = position;

        Vector4 clipRange = m_GameInvitesClippedPanel.clipRange;
        clipRange.y = position.y * -1;
        m_GameInvitesClippedPanel.clipRange = clipRange;
    }

    public void PopulateGameInvites(List<Request> requests)
    {
        GameInvitePrefab[] gameRequestItems = GameObject.FindObjectsOfType<GameInvitePrefab>();
        foreach (GameInvitePrefab item in gameRequestItems)
        {
            // Objects tagged "MainPrefab" are deactivated, and their GameInvitePrefab component,
            // not the GameObject, is destroyed.
            if (null != item && item.tag == "MainPrefab")
            {
                item.gameObject.SetActive(false);
                Destroy(item);
            }
        }

        if (null == requests || requests.Count == 0)
        {
            m_GameInvitesMessage.text = "No Game Invites.";
            m_GameInvitesMessage.gameObject.SetActive(true);
            return;
        }

        m_GameInvitesMessage.gameObject.SetActive(false);

        if (m_GameInvitesItemsList == null)
        {
            m_GameInvitesItemsList = new List<GameObject>();
        }
        
        int count = 0;
        count = requests.Count;
        // Remove shifts later rows down, so the same index keeps pointing at the next extra row.
        // With 2 requests and 5 rows, index 2 is removed three times.
        while (count < m_GameInvitesItemsList.Count)
        {
            GameObject go = m_GameInvitesItemsList[count];
            // Unparenting takes the row out of the grid at once; Unity only destroys it at the end
            // of the frame.
            go.transform.parent = null;
            m_GameInvitesItemsList.Remove(go);
            Destroy(go);
        }

        m_GameInvitesMessage.gameObject.SetActive(false);
        count = 0;
        foreach (Request request in requests)
        {
            GameObject gameRequestUIObject = null;
            // Existing rows are reused in list order; only the shortfall is instantiated.
            if (count < m_GameInvitesItemsList.Count)
            {
                gameRequestUIObject = m_GameInvitesItemsList[count];
            }
            else
            {
                gameRequestUIObject = Instantiate(m_GameInviteItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                gameRequestUIObject.transform.parent = m_GameInvitesItemsGrid.transform;
                gameRequestUIObject.transform.localPosition = Vector3.zero;
                gameRequestUIObject.transform.localScale = Vector3.one;

                if (m_GameInvitesItemsList != null)
                {
                    m_GameInvitesItemsList.Add(gameRequestUIObject);
                }
            }

            gameRequestUIObject.GetComponent<GameInvitePrefab>().PopulateItem(request, this);
            count++;

            m_GameInvitesItemsGrid.GetComponent<UIGrid>().Reposition();
        }
    }

    public void RemoveGameInviteFromList(GameObject go)
    {
        Util.Log("RemoveGameInviteFromList");
        if (m_GameInvitesItemsList != null && m_GameInvitesItemsList.Contains(go))
        {
            m_GameInvitesItemsList.Remove(go);
            // Moving the row to the grid's parent keeps the grid from laying it out while its exit
            // tween plays.
            go.transform.parent = m_GameInvitesItemsGrid.transform.parent;
        }

        // Once the last row is gone, the empty message is shown again.
        if (m_GameInvitesItemsList.Count == 0)
        {
            m_GameInvitesMessage.text = "No Game Invites.";
            m_GameInvitesMessage.gameObject.SetActive(true);
        }

        m_GameInvitesItemsGrid.GetComponent<UIGrid>().Reposition();
    }

    void OnNewRaceInviteRequest(Request request)
    {
        if (gameObject.activeInHierarchy)
        {
            PopulateGameInvites(GameManager.Instance.RequestManagerInstance.RaceInviteRequests);
        }
    }
}
