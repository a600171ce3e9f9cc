/*
 * One row in a friends edit list for an incoming friend request. PopulateItem shows the sender's
 * name and character head, then swaps in their avatar picture when a download arrives. Accept and
 * Reject hide both buttons, show a processing message and send the response. On success the row
 * leaves the owning FriendsEditPopupScript list and is destroyed. On failure the buttons come back
 * so the player can try again.
 */
using UnityEngine;
using GameHubObjectModel;
using GameHubObjectModel.Internal;

public class FriendRequestItemPrefab : MonoBehaviour 
{
	public UISprite CharacterIconSprite;
	public UITexture m_FacebookTexture;
	private Texture2D m_DownloadedTexture;
	public UILabel Name;
	public GameObject m_AcceptButton, m_RejectButton;

	public Request RequestObject;
	public GameObject ProcessingMessage;

    public FriendsEditPopupScript m_FriendsPanel;

	// Use this for initialization
	void Start () 
	{
		UIEventListener.Get(m_AcceptButton).onClick+=AcceptButtonOnTap;
		UIEventListener.Get(m_RejectButton).onClick+=RejectButtonOnTap;
	}
	
	void OnDestroy()
	{
		if( null != RequestObject )
		{
		}
	}
	
	public void PopulateItem( Request request, FriendsEditPopupScript target )
	{
		// Dropping the cached texture when the request changes stops a reused row from showing the
		// previous sender's picture. Repopulating with the same request reuses the picture without
		// downloading it again.
		if( request != RequestObject ){ m_DownloadedTexture = null; }
		RequestObject = request;
		m_FriendsPanel = target;

		if( null != m_DownloadedTexture )
        {
            OnImageLoaded(m_DownloadedTexture);
        }
        else
        {
            //Disable Facebook picture and enable Avatar picture
            m_FacebookTexture.enabled = false;
            CharacterIconSprite.enabled = true;
            // SenderCurrentCharacter is looked up as an id, and an unknown id falls back to
            // "Classic". The head colour comes from the local player's
            // PlayerProfile.CurrentCharacterColor, not from the sender.
            Character _CurrentCharacter = CharacterManager.GetCharacterById(request.SenderCurrentCharacter);
			if( null == _CurrentCharacter ){ _CurrentCharacter = CharacterManager.GetCharacterByName("Classic"); }
            Util.SetHeadIcon(CharacterIconSprite, _CurrentCharacter.GetHeadIconForColorValue(PlayerProfile.CurrentCharacterColor), 0.8f);
            // The name is set only on this path. The cached-texture path is taken only for the
            // same request, whose name is already shown. An empty SenderName falls back to
            // SenderUsername.
            Name.text = !string.IsNullOrEmpty(request.SenderName) ? request.SenderName : request.SenderUsername;

			if( null != request && !string.IsNullOrEmpty(request.SenderAvatarURL) )
        	{
            	FacebookPictureDownloader.DownloadPictureFromURL (request.SenderAvatarURL, OnImageLoaded);
        	}
        }
	}
	
	//UI events
	void AcceptButtonOnTap(GameObject go)
	{
		ProcessingMessage.SetActive(true);
		m_AcceptButton.SetActive(false);
		m_RejectButton.SetActive(false);

		RequestObject.RespondToFriendRequest(true, (bool status) => {
			
			if(status)
			{
                if (null != m_FriendsPanel)
                {
                    // The panel is told first, because the row is destroyed either right away or
                    // when its tween finishes.
                    m_FriendsPanel.RemoveItemFromList(this.gameObject);
                }

                // Low-end devices skip the shrink animation and destroy the row at once. Other
                // devices scale the row with its TweenScale and destroy it when the tween
                // finishes.
                if (Settings.IsLowEndDevice)
                {
                    Debug.Log("RAM: " + SystemInfo.systemMemorySize);
                    Destroy(gameObject);
                }
                else
                {
                    TweenScale _TweenScale = this.gameObject.GetComponent<TweenScale>();
                    _TweenScale.PlayForward();
                    _TweenScale.AddOnFinished(() =>
                    {
                        Destroy(this.gameObject);
                    });
                }
			}
			else
			{
				// On failure the request is still pending, so the buttons are restored for another
				// try.
				ProcessingMessage.SetActive(false);
				m_AcceptButton.SetActive(true);
				m_RejectButton.SetActive(true);
			}
		});
	}
	
	void RejectButtonOnTap( GameObject go )
	{
		ProcessingMessage.SetActive(true);
		m_AcceptButton.SetActive(false);
		m_RejectButton.SetActive(false);

		RequestObject.RespondToFriendRequest(false, (bool status) => {
			if(status)
			{
                if (null != m_FriendsPanel)
                {
                    m_FriendsPanel.RemoveItemFromList(this.gameObject);
                }

                // Unlike Accept, Reject always animates, so the row needs a TweenScale component.
                TweenScale _TweenScale = this.gameObject.GetComponent<TweenScale>();
                _TweenScale.PlayForward();
                _TweenScale.AddOnFinished(() =>
                {
                    Destroy(this.gameObject);
                });
			}
			else
			{
				ProcessingMessage.SetActive(false);
				m_AcceptButton.SetActive(true);
				m_RejectButton.SetActive(true);
			}
		});
	}
	
	void OnImageLoaded( Texture2D texture )
	{
		m_DownloadedTexture = texture;
		// A null texture means no picture, so the head sprite remains the visible image.
		if( null == texture )
		{
			m_FacebookTexture.enabled = false;
	        CharacterIconSprite.enabled = true;
			return;
		}
		m_FacebookTexture.enabled = true;
		m_FacebookTexture.mainTexture = (Texture) texture;
		
		CharacterIconSprite.enabled = false;
	}
}
