/*
 * A single friend-request notification with Accept and Decline buttons. It shows the sender's head
 * or downloaded picture, and when answered it slides its child TweenPosition back and destroys
 * itself. Accept waits for the reply, showing "Processing..." and then "Accepted!". Decline sends
 * the answer without a callback and animates away at once. Both broadcast "RequestAnswered"
 * through Messenger.
 */
using UnityEngine;
using GameHubObjectModel;
using GameHubObjectModel.Internal;

public class FriendRequestPrefab : MonoBehaviour 
{
	public UISprite CharacterIconSprite;
	public UITexture m_FacebookTexture;
	private Texture2D m_DownloadedTexture;
	public UILabel m_PlayerName;
	public GameObject m_AcceptButton, m_DeclineButton;

	public Request RequestObject;
	public GameObject ProcessingMessage;
	
	// Use this for initialization
	void Start ()
	{
		UIEventListener.Get(m_AcceptButton).onClick+=AcceptButtonOnTap;
		UIEventListener.Get(m_DeclineButton).onClick+=DeclineButtonOnTap;
	}
	
	void OnDestroy()
	{
		if( null != RequestObject )
		{
		}
	}
	
	public void PopulateItem( Request request )
	{
		// A new request invalidates the cached picture, so a different sender's texture is never
		// shown.
		if( RequestObject != request ) { m_DownloadedTexture = null; }
		RequestObject = request;

		// A texture already downloaded for the same request is reused instead of being downloaded again.
		if( null != m_DownloadedTexture )
        {
            OnImageLoaded(m_DownloadedTexture);
        }
        else
        {
            //Disable Facebook picture and enable Avatar picture
            m_FacebookTexture.enabled = false;
            CharacterIconSprite.enabled = true;
            Character _CurrentCharacter = CharacterManager.GetCharacterById(request.SenderCurrentCharacter);
			if( null == _CurrentCharacter ){ _CurrentCharacter = CharacterManager.GetCharacterByName("Classic"); }
            // The head uses the local player's colour from PlayerProfile, and unknown character
            // ids fall back to "Classic".
            Util.SetHeadIcon(CharacterIconSprite, _CurrentCharacter.GetHeadIconForColorValue(PlayerProfile.CurrentCharacterColor), 0.8f);
            m_PlayerName.text = !string.IsNullOrEmpty(request.SenderName) ? request.SenderName : request.SenderUsername;

			if( null != request && !string.IsNullOrEmpty(request.SenderAvatarURL) )
        	{
            	FacebookPictureDownloader.DownloadPictureFromURL (request.SenderAvatarURL, OnImageLoaded);
        	}
        }
	}
	
	//UI events
	void AcceptButtonOnTap(GameObject go)
	{
		ProcessingMessage.GetComponent<UILabel>().text = "Processing...";
		ProcessingMessage.SetActive(true);
		m_AcceptButton.SetActive(false);
		m_DeclineButton.SetActive(false);
		
		RequestObject.RespondToFriendRequest(true, (bool status) => {
			
			if(status)
			{
				ProcessingMessage.GetComponent<UILabel>().text = "Accepted!";
				
				TweenPosition _TweenPosition = this.gameObject.GetComponentInChildren<TweenPosition>();
				// Without a child TweenPosition, the accepted notification stays on screen showing
				// "Accepted!".
				if(null != _TweenPosition)
				{
					_TweenPosition.PlayReverse();
					_TweenPosition.AddOnFinished(() =>
					                            {
						Destroy(this.gameObject);
					});
				}
			}
			else
			{
				ProcessingMessage.SetActive(false);
				m_AcceptButton.SetActive(true);
				m_DeclineButton.SetActive(true);
			}
			
			// This is broadcast on success and on failure alike.
			Messenger.Broadcast("RequestAnswered");
		});
	}
	
	void DeclineButtonOnTap( GameObject go )
	{
		// With a null callback the result is never observed, and the notification leaves whatever
		// the outcome.
		RequestObject.RespondToFriendRequest(false, null);
		
		TweenPosition _TweenPosition = this.gameObject.GetComponentInChildren<TweenPosition>();
		// Unlike Accept, there is no null check here, so a child TweenPosition must exist.
		_TweenPosition.PlayReverse();
		_TweenPosition.AddOnFinished(() =>
		                            {
			Destroy(this.gameObject);
		});
		
		Messenger.Broadcast("RequestAnswered");
	}
	
	void OnImageLoaded( Texture2D texture )
	{
		m_DownloadedTexture = texture;
		// A null texture leaves the character head visible.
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
