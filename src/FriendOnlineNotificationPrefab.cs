/*
 * Shows a short "X is online" toast for a friend. PopulateNotification shows the friend's
 * character head or downloaded picture, slides the content in, and schedules HideNotification
 * after four seconds, which slides it back and then destroys the object. Tapping the content once
 * switches the game to multiplayer, unwinds the scene stack and pushes the Lobby. OnDestroy
 * unregisters the pending picture callback.
 */
using System.Collections.Generic;
using UnityEngine;
using GameHubObjectModel;
using GameHubObjectModel.Internal;

public class FriendOnlineNotificationPrefab : MonoBehaviour 
{
	public UISprite CharacterIconSprite;
	public UITexture m_FacebookTexture;
	private Texture2D m_DownloadedTexture;

	public UILabel m_Message;
	public GameObject m_Content;

	private TweenPosition m_PositionTween;

	private PlayerFriend FriendObject;
	private bool m_TappedOnNotification = false;
	
	// Use this for initialization
	void Start () 
	{
		UIEventListener.Get(m_Content).onClick+=HandleTapEvent;
	}

	void OnDestroy()
	{
		if( null != FriendObject )
		{
			// The key order matches PopulateNotification's download choice, AvatarURL before
			// FacebookId, so the callback removed is the one that was registered.
			if( !string.IsNullOrEmpty(FriendObject.AvatarURL) )
        	{
            	FacebookPictureDownloader.RemoveCallbackForKey ( FriendObject.AvatarURL );
        	}
			else if( !string.IsNullOrEmpty(FriendObject.FacebookId) )
			{
				FacebookPictureDownloader.RemoveCallbackForKey ( FriendObject.FacebookId );
			}
		}
	}
	
	public void PopulateNotification( PlayerFriend friend )
	{
		FriendObject = friend;
		m_PositionTween = m_Content.GetComponent<TweenPosition>();

		// A texture kept from an earlier OnImageLoaded is shown straight away. Otherwise the
		// character head stays visible until a download finishes.
		if( null != m_DownloadedTexture )
        {
            OnImageLoaded(m_DownloadedTexture);
        }
        else
        {
            //Disable Facebook picture and enable Avatar picture
            m_FacebookTexture.enabled = false;
            CharacterIconSprite.enabled = true;
            Character _CurrentCharacter = friend.CurrentCharacter;
			// A friend with no current character is shown with the "Classic" head instead.
			if( null == _CurrentCharacter ){ _CurrentCharacter = CharacterManager.GetCharacterByName("Classic"); }
            Util.SetHeadIcon(CharacterIconSprite, _CurrentCharacter.GetHeadIconForColorValue(friend.CurrentCharacterColour.ColorValue), 0.8f);

			if( null != friend )
        	{
				string _URL = friend.AvatarURL;
				if( !string.IsNullOrEmpty(_URL) )
				{
		            FacebookPictureDownloader.DownloadPictureFromURL (_URL, OnImageLoaded);
				}
				else if( !string.IsNullOrEmpty(friend.FacebookId) )
				{
					FacebookPictureDownloader.DownloadPicture(friend.FacebookId, OnImageLoaded);
				}
        	}
        }

		m_Message.text = string.Format("{0} is online", friend.Name);

		m_PositionTween.PlayForward();
		// The string must match the HideNotification method name. The toast stays visible for four
		// seconds before it slides back.
		Invoke( "HideNotification", 4 );
	}
	
	void HideNotification()
	{
		// Clears any still-pending scheduled call, so the reverse slide and the Destroy are queued
		// only once.
		CancelInvoke ("HideNotification");
		m_PositionTween.AddOnFinished (() =>
		                               {
											Destroy (gameObject);
		                               });
		m_PositionTween.PlayReverse ();
	}
	
	void HandleTapEvent(GameObject go)
	{
		// Later taps return here, so the scene and network changes run only once for each
		// notification.
		if( m_TappedOnNotification )
		{
			return;
		}
		m_TappedOnNotification = true;

		//Reset Network here to make sure the network messages are reflected when changing account
		GameObject netManager = GameObject.Find("NetManager");
		if (netManager != null)
		{
			GameObject.Destroy(netManager);
		}

		//Remove Friends Game Notification Data from memory
		if (SceneManager.SceneAttributes.ContainsKey("GameInvite"))
		{
			SceneManager.SceneAttributes.Remove("GameInvite");
		}
		
		GameManager.Instance.m_GameMode = GameMode.Multiplayer;
        GameManager.Instance.m_RaceType = "f";
        GameManager.Instance.ChangeGameState(GameState.Menu);
		
		// Unwinds to RaceSelection if it is on the stack, otherwise to MainMenu, before the Lobby
		// is pushed on top.
		if( SceneManager.ContainsScene( "RaceSelection" ) )
		{
			SceneManager.PopScenesTill("RaceSelection");
		}
		else
		{
			SceneManager.PopScenesTill("MainMenu");
		}
		
		// If the player is already in a lobby, then we must disconnect/leave that.
		if(PhotonNetwork.inRoom || (PhotonNetwork.connected && PhotonNetwork.connectionStateDetailed != PeerState.JoinedLobby))
        {
			// When the player is still in a room, or is connected but not sitting in the lobby,
			// the room is left and Loading is told to wait for that exit.
			JuneNetworkingManager.LeaveRoom();
            Loading.m_WaitForRoomExit = true;
			
			// Push the lobby scene.
            SceneManager.PushScene("Lobby", true);
        }
        else
        {
			// Nothing needs to be left here, so Loading does not wait.
			Loading.m_WaitForRoomExit = false;
            SceneManager.PushScene("Lobby", false);
        }
	}
	
	void OnImageLoaded( Texture2D texture )
	{
		m_DownloadedTexture = texture;
		// A null texture is still stored. The head sprite stays visible, and a later
		// PopulateNotification also falls back to the head.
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
