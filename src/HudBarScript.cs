/*
 * Lays out the top HUD bar and keeps its coin count, player name and avatar in step with
 * PlayerProfile. Start subscribes to the "REFRESH_HUD" message, routes taps on the player panel
 * and the add button to one handler, and positions the widgets once. AdjustHudAlignment places the
 * player, gems, trophy and coin widgets one after another, each further left than the one before,
 * with even gaps in the width left over after the back button. LoadMyCharactersScene acts
 * differently once ShowMapIcon has been called, and DisableHud switches it off.
 */
using UnityEngine;
using System.Collections.Generic;

public class HudBarScript : MonoBehaviour {
	public GameObject m_BackgroundTexture = null;
	public GameObject m_PlayerHud = null;
	public GameObject m_GemsHud = null;
	public GameObject m_TropyHud =  null;
	public GameObject m_CoindHud = null;
	/// <summary>
	/// The widths of all entries are summed to work out the padding between widgets.
	/// </summary>
	public List<GameObject> m_HudWidgets = null;
	public UILabel m_CoinsCount = null;
	public UILabel m_TrophiesCount = null;
	public UILabel m_GemsCount = null;
	public GameObject m_PlayerHudBG = null;
	public GameObject m_PlayerAvatar = null;
	public GameObject m_PlayerName = null;
	public GameObject m_BackButton = null;
	public GameObject m_AddButton = null;
	public bool m_IncludeBackButton = true;
	
	/// <summary>
	/// Once DisableHud sets this, nothing in this class clears it.
	/// </summary>
	private bool m_bIsDisabled = false;
	/// <summary>
	/// Switches the tap handler from pushing the lobby on top of the map to replacing the top scene
	/// with the lobby.
	/// </summary>
	private bool m_bIsShowingMap = false;
	
	// Use this for initialization
	private void Start () {
		Messenger.AddListener<string>("REFRESH_HUD",RefreshHud);
		UIEventListener.Get(m_PlayerHudBG).onClick += LoadMyCharactersScene;
		UIEventListener.Get(m_AddButton).onClick += LoadMyCharactersScene;
		AdjustHudAlignment();
	}
	
	private void AdjustHudAlignment(){
		Vector3 hudSize = new Vector3(m_BackgroundTexture.transform.localScale.x,m_BackgroundTexture.transform.localScale.y,1);
		
		UISprite avatarSprite = m_PlayerAvatar.GetComponent<UISprite>();
		avatarSprite.MakePixelPerfect();
		Vector3 scale = avatarSprite.cachedTransform.localScale;
		// Shrinks the avatar to 60% of its pixel-perfect size; Refresh repeats the same two steps
		// when the sprite changes.
		avatarSprite.cachedTransform.localScale = new Vector3(scale.x * .6f,scale.y*.6f,scale.z);
		
		// Width available for widgets is the background's x scale minus twice the back button
		// sprite's x scale.
		float leftX =  hudSize.x - (m_BackButton.GetComponentInChildren<UISprite>().cachedTransform.localScale.x*2f);
		float hudWidgetsWidth = 0;
		for(int count = 0; count < m_HudWidgets.Count; ++count){
			GameObject obj = m_HudWidgets[count];
			hudWidgetsWidth += (NGUIMath.CalculateRelativeWidgetBounds(obj.transform).extents.x * 2f);
		}
		
		// The gap between widgets is a sixth of the leftover width; for example, leftX 900 and
		// widgets totalling 600 give a padding of 50.
		float paddingX = (leftX - hudWidgetsWidth)/6f;
		
		// Starts at minus the combined width of the player panel and the add button; for example,
		// widths of 200 and 40 put the player panel at x = -240.
		float power = -1 * ( (NGUIMath.CalculateRelativeWidgetBounds(m_PlayerHud.transform).extents.x * 2f) 
							+ (NGUIMath.CalculateRelativeWidgetBounds(m_AddButton.transform).extents.x * 2f));
		
		//PlayerHud alignment
		m_PlayerHud.transform.localPosition = new Vector3(power,m_PlayerHud.transform.localPosition.y,m_PlayerHud.transform.localPosition.z);
		
		//GemsHud Alignment
		power = power - paddingX - (NGUIMath.CalculateRelativeWidgetBounds(m_GemsHud.transform).extents.x * 2f);
		// Each widget's x is the previous x minus the padding minus its own width; from -240 with
		// padding 50, a 120-wide gems widget lands at -410.
		m_GemsHud.transform.localPosition = new Vector3(power,m_GemsHud.transform.localPosition.y,m_GemsHud.transform.localPosition.z);
		
		//TrophyHud alignment
		power = power  - paddingX - (NGUIMath.CalculateRelativeWidgetBounds(m_TropyHud.transform).extents.x * 2f);
		m_TropyHud.transform.localPosition = new Vector3(power,m_TropyHud.transform.localPosition.y,m_TropyHud.transform.localPosition.z);
		
		//CoindHud alignment
		power = power - paddingX - (NGUIMath.CalculateRelativeWidgetBounds(m_CoindHud.transform).extents.x * 2f);
		m_CoindHud.transform.localPosition = new Vector3(power,m_CoindHud.transform.localPosition.y,m_CoindHud.transform.localPosition.z);
	}
	
	public void Refresh(){
		m_CoinsCount.text = PlayerProfile.Coins.ToString();
		//Avoid habing to call the jabberwerxResult to load the latest avatar.
		if(m_PlayerName.GetComponent<UILabel>().text != PlayerProfile.Username || 
				m_PlayerAvatar.GetComponent<UISprite>().spriteName != PlayerProfile.CurrentCharacterAtlas){
			m_PlayerName.GetComponent<UILabel>().text = PlayerProfile.Username;
			// An empty atlas name hides the avatar object.
			if(!string.IsNullOrEmpty(PlayerProfile.CurrentCharacterAtlas)){
				m_PlayerAvatar.SetActive(true);
				m_PlayerAvatar.GetComponent<UISprite>().spriteName = PlayerProfile.CurrentCharacterAtlas;
				UISprite avatarSprite = m_PlayerAvatar.GetComponent<UISprite>();
				avatarSprite.MakePixelPerfect();
				Vector3 scale = avatarSprite.cachedTransform.localScale;
				avatarSprite.cachedTransform.localScale = new Vector3(scale.x * .6f,scale.y*.6f,scale.z);
			}else{
				m_PlayerAvatar.SetActive(false);
			}
			
		}
	}
	
	/// <summary>
	/// Matches the Messenger "REFRESH_HUD" signature; the string argument is ignored.
	/// </summary>
	private void RefreshHud(string arg1){
		Refresh();
	}
	
	
	private void LoadMyCharactersScene(GameObject go){
		if(m_bIsDisabled){
			return;
		}
		if(m_bIsShowingMap){
			// In map mode the tap does nothing until a current character exists.
			if(string.IsNullOrEmpty(PlayerProfile.CurrentCharacterAtlas)){
				return;
			}
			
			GameManager.Instance.ChangeGameState(GameState.Menu);
			// Removing the top scene before pushing the lobby makes the lobby take its place on
			// the stack.
			SceneManager.RemoveTopSceneFromStack();
			SceneManager.PushScene("Lobby",true);
		}else{
			// Clears any earlier "viaScene" entry before setting it to "Map".
			SceneManager.SceneAttributes.Remove("viaScene");
			SceneManager.SceneAttributes.Add("viaScene","Map");
			SceneManager.PushScene("Lobby",false);
		}
	}
	
	public void DisableHud(){
		m_bIsDisabled = true;
	}
	
	public void ShowMapIcon(){
		m_bIsShowingMap = true;
		// All four button states use the map icon, so the icon stays the same on hover, press and
		// disable; the child sprite is also set so the change shows immediately.
		m_AddButton.GetComponent<UIImageButton>().normalSprite = "hud_map_icon";
		m_AddButton.GetComponent<UIImageButton>().hoverSprite = "hud_map_icon";
		m_AddButton.GetComponent<UIImageButton>().pressedSprite = "hud_map_icon";
		m_AddButton.GetComponent<UIImageButton>().disabledSprite = "hud_map_icon";
		
		m_AddButton.GetComponentInChildren<UISprite>().spriteName = "hud_map_icon";
	}
}
