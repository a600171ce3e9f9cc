/*
 * Drives the race-selection menu: Start wires the buttons and the character carousel, taps lead to
 * a quick race, a friends race, practice map picking or costume purchases, and OnDestroy unwires
 * the carousel and friend-status handlers. Purchases pass through three PurchaseItem overloads: by
 * id, then by game element, which works out any coin or jade shortfall, then by store item, which
 * either runs a platform purchase or goes straight to MakePurchaseFromServer. CharacterToPurchase
 * and CharacterColorToPurchase are set before a purchase, read by the success callbacks and
 * cleared once the server replies. MapsPopupShown and NoConnectionPopupShown let the back key
 * close the topmost popup before leaving the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RaceSelectionSceneScript : MonoBehaviour
{
	public GameObject		m_BackButton;
	public AlertPopupScript m_Popup;
	public CoinsTradePopupScript	m_CoinsTradePopup;

	public CoinsHudScript	m_CoinsHud;
	public PlayerInfoWidget m_PlayerInfoWidget; 
    public UITexture m_BackgroundTexture;

	public GameObject		PurchaseLoading;
	public UILabel			PurchaseLoadingLabel;
	public AudioSource		m_AudioSource;

	public GameObject m_QuickRaceButton;
	public UILabel m_QuickRaceFee;
	public GameObject m_PracticeButton;
	public GameObject m_FBRaceButton;
	public UILabel m_FBRaceFee;
	public UISprite m_QuickRaceBG;

	public GameObject m_OnlineFriendsSection;
	public UILabel m_OnlineFriendsCount;

	public GameObject m_MapCloseButton;
	public GameObject m_MapSelection;
	public GameObject m_MapSelectionContent;
	public GameObject m_Map1;
	public GameObject m_Map2;
	public GameObject m_Map3;
	public GameObject m_Map4;
	public GameObject m_Map5;
	public GameObject m_Map6;
	public GameObject m_Map7;
	public GameObject m_Map8;

	public CharacterSelectCarouselControl	m_CharacterSelectionControl;

	/// <summary>
	/// Set by OnCharacterBuyTap and read by both purchase callbacks; CleanUpPurchaseItems clears it
	/// after every server reply, so it only holds a value during one purchase.
	/// </summary>
	private Character		CharacterToPurchase;
	/// <summary>
	/// Set only on the color-purchase path of OnCharacterBuyTap, where PurchaseColorSuccessfull
	/// reads its ColorValue.
	/// </summary>
	private CharacterColor	CharacterColorToPurchase;
	
	public AudioClip 		m_CharacterPurchaseSound;

	/// <summary>
	/// Searched by Name against a character's atlas in ShowCharacterParticleAnimation;
	/// m_CharacterAppearDefault is used when no entry matches or the match has no animation.
	/// </summary>
	public List<CharacterAppearParticle>	m_CharacterAppearParticles;
	public GameObject 						m_CharacterAppearDefault;		
	public GameObject 						m_PlayerHudParticle;
	
	// Use this for initialization
	void Start() 
	{	
		GameManager.SetBackButtonPressedCallback(BackButtonPressed);
		
		PlayerProfile.StartSessionConflictCheck = true;

		GameManager.Instance.m_GameState = GameState.Menu;
		
		AddEventListeners();
		
		RefreshHud();
		
		AdjustButtons();

	    m_CharacterSelectionControl.OnCharacterBuyTap += OnCharacterBuyTap;
		m_CharacterSelectionControl.OnCharacterSelectTap += OnCharacterSelectTap;
	    m_CharacterSelectionControl.OnCharacterScrollEnd += OnCharacterScrollEnd;

		m_CharacterSelectionControl.RefreshHud += RefreshHud;
        // Each carousel cell is 30% of the background width, e.g. a 1280-wide background gives
        // 384-wide cells.
        m_CharacterSelectionControl.cellWidth = m_BackgroundTexture.width * 0.30f;

		m_CharacterSelectionControl.gameObject.SetActive(true);

		ShowOnlineFriendsCount();
	}

	void OnDestroy() 
	{
		// The friends event is reached through the type name, so it outlives this scene and must
		// be unsubscribed here.
		NinjumpAPI.OnFriendsStatusUpdated -= OnFriendsStatusUpdated;

		m_CharacterSelectionControl.OnCharacterBuyTap -= OnCharacterBuyTap;
		m_CharacterSelectionControl.OnCharacterSelectTap -= OnCharacterSelectTap;
	    m_CharacterSelectionControl.OnCharacterScrollEnd -= OnCharacterScrollEnd;
	}
	
	void RefreshHud() 
	{
		m_CoinsHud.Refresh();
	}

	void BackButtonPressed() 
	{
		// Closes the topmost layer first: the map picker, then the no-connection popup if it is
		// still active, then the carousel's connect popup, and only otherwise leaves the scene.
		if (MapsPopupShown)
		{
			MapCloseButtonClicked(null);
		}
		else if (NoConnectionPopupShown && m_Popup.gameObject.activeInHierarchy)
		{
			NoConnectionPopupShown = false;
			m_Popup.ClosePopup();
		}
		else if (m_CharacterSelectionControl.FBConnectPopupShown)
		{
			m_CharacterSelectionControl.m_FBConnect.BackButtonPressed();
		}
		else
		{
			BackButtonClicked(null);
		}
	}

	void AddEventListeners() 
	{
		UIEventListener.Get(m_BackButton).onClick += BackButtonClicked;
		UIEventListener.Get(m_QuickRaceButton).onClick += QuickRaceButtonOnTap;
		UIEventListener.Get(m_FBRaceButton).onClick += FriendsRaceButtonOnTap;
		UIEventListener.Get(m_PracticeButton).onClick += PracticeButtonOnTap;

		UIEventListener.Get(m_MapCloseButton).onClick += MapCloseButtonClicked;
		UIEventListener.Get(m_Map1).onClick += MapButtonClicked;
		UIEventListener.Get(m_Map2).onClick += MapButtonClicked;
		UIEventListener.Get(m_Map3).onClick += MapButtonClicked;
		UIEventListener.Get(m_Map4).onClick += MapButtonClicked;
		UIEventListener.Get(m_Map5).onClick += MapButtonClicked;
		UIEventListener.Get(m_Map6).onClick += MapButtonClicked;
		UIEventListener.Get(m_Map7).onClick += MapButtonClicked;
		UIEventListener.Get(m_Map8).onClick += MapButtonClicked;

		NinjumpAPI.OnFriendsStatusUpdated += OnFriendsStatusUpdated;

		// Setup target for the coin indicator
		m_CoinsHud.m_Target = gameObject;
	}

	/// <summary>
	/// Scales the three race buttons so the quick-race background spans a quarter of the screen
	/// background, then places practice and friends buttons symmetrically around the quick race
	/// button, which keeps its position.
	/// </summary>
	void AdjustButtons()
	{
        int bgWidth = m_BackgroundTexture.width;
		int quickRaceBGWidth = m_QuickRaceBG.width;
		// E.g. background 1280 and quick-race background 400 give (1280 / 4) / 400 = 0.8.
		float multiplier = (bgWidth / 4f) / quickRaceBGWidth;

        // Change scales
		Vector3 buttonScale = m_PracticeButton.transform.localScale;
		// Only x and y are scaled; z keeps the practice button's value, and all three buttons get
		// the same scale.
		buttonScale.x = buttonScale.y = multiplier;
		m_PracticeButton.transform.localScale = buttonScale;
		m_QuickRaceButton.transform.localScale = buttonScale;
		m_FBRaceButton.transform.localScale = buttonScale;

		// With a 1280 background the offset is about 345.9, so practice sits at x = -345.9 and
		// friends at x = +345.9.
		float quickRaceOffsetMultiplier = bgWidth / 3.7f;
		
		//Change positions		
		Vector3 practiceButtonPos = m_PracticeButton.transform.localPosition;
		practiceButtonPos.x = quickRaceOffsetMultiplier * -1;
		m_PracticeButton.transform.localPosition = practiceButtonPos;
		
		practiceButtonPos = m_FBRaceButton.transform.localPosition;
		practiceButtonPos.x = quickRaceOffsetMultiplier;
		m_FBRaceButton.transform.localPosition = practiceButtonPos;
	}
	
	/// <summary>
	/// An unowned character buys the character itself; an owned one buys the color that matches
	/// selectedColor, and each path hands its own success callback to PurchaseItem.
	/// </summary>
	void OnCharacterBuyTap(Character character, string selectedColor) 
	{
		if (!NinjumpAPI.IsSessionValid)
		{
			ShowNoConnectionPopup();
			return;
		}
		CharacterToPurchase = character;
		if (!character.IsPurchased) 
		{
			GameEvents.ViaScreen = "RaceScreen";
			// Lowercased so it matches the "coin", "jade" and "usd" strings compared in
			// PurchaseItem.
			PurchaseItem(character.Id, character.CurrencyTypeStr.ToLower(), false, PurchaseCharacterSuccessfull);
		}
		else 
		{
			CharacterColor characterColor = character.GetCharacterColorByValue(selectedColor);
			CharacterColorToPurchase = characterColor;
			PurchaseItem(characterColor.Id, characterColor.CurrencyTypeStr.ToLower(), false, PurchaseColorSuccessfull);
		}
	}
	
	void OnCharacterSelectTap(Character character, string selectedColor) {

		if (!NinjumpAPI.IsSessionValid)
		{
			ShowNoConnectionPopup();
		    return;
		}

		// Re-tapping the character and color already equipped does nothing, so no server update is
		// sent.
		if (character.Name == PlayerProfile.CurrentCharacter.Name &&
			selectedColor == PlayerProfile.CurrentCharacterColor) 
		{
			return;
		}	
		SetCurrentCharacterAndColor(character, selectedColor);
	}

    /// <summary>
    /// Called when the carousel stops on a character, to play the spawn sound and that character's
    /// appear effect.
    /// </summary>
    void OnCharacterScrollEnd(Character character)
    {
        PlaySound(m_PlayerSpawnSound);
        ShowCharacterParticleAnimation(character.CharacterAtlas);
    }
	
	void SetCurrentCharacterAndColor(Character character, string colorCode) {

		// Stays empty when colorCode is empty or matches no color of the character, so the server
		// is sent an empty color id.
		string colorId = string.Empty;
		if (!string.IsNullOrEmpty(colorCode)) 
		{
			CharacterColor selectedCharacterColor = character.GetCharacterColorByValue(colorCode);
			if (selectedCharacterColor != null) 
			{
				colorId = selectedCharacterColor.Id;
			}	
		}	
		
		ShowLoading("Updating Costume...");
		// The overlay is hidden on either outcome; on failure nothing else changes, so the HUD
		// keeps the previous character.
		NinjumpAPI.UpdateCharacter(character.Id, colorId, (bool status) =>
		{
			if (status)
			{
				m_CoinsHud.Refresh();
				m_PlayerInfoWidget.Refresh();
				m_PlayerHudParticle.renderer.sortingOrder = 10;
				m_PlayerHudParticle.particleSystem.Play();
				ShowCharacterParticleAnimation(character.CharacterAtlas);
				GameEvents.LogEvent("Store-AvatarEquipped", new Dictionary<string, string>() {{"Type", character.ShortName}});
				m_CharacterSelectionControl.SetPosition(true, true);
                LocalStorage.Instance.SetBool(string.Format("purchased_color_{0}", colorId), character.IsPurchased);
			}
			HideLoading();
		});
	}

	/// <summary>
	/// Blocks navigation while a newer version is reported, handing the prompt to GameManager.
	/// </summary>
	bool CanProceedToGame()
	{
		if (NinjumpAPI.IsNewVersionAvailable)
		{
			GameManager.Instance.OnNewVersionAvailable();
			return false;
		}

		return true;
	}
	
	void CostumeButtonOnTap(GameObject go) 
	{

        if (!CanProceedToGame())
        {
            return;
        }


		if (!NinjumpAPI.IsSessionValid)
		{
			ShowNoConnectionPopup();
			return;
		}

		// Leaves any network room and destroys the NetManager object before going to the store, so
		// no room or network manager carries over into it.
		JuneNetworkingManager.LeaveRoom();
		GameEvents.LogEvent("RaceType-AvatarStore");
		GameObject netManagerObj = GameObject.Find("NetManager");
		if (netManagerObj != null) 
		{
			Destroy(netManagerObj);
		}

		if (SceneManager.SceneAttributes.ContainsKey("GameInvite")) {
			SceneManager.SceneAttributes.Remove("GameInvite");
		}
		
		// Marks this scene as the origin and opens the store on its costume section.
		SceneManager.VIA_SCENE = "RaceSelection";
		GameManager.StoreType = "Costumes";
		SceneManager.PushScene("Store");
	}
	
	void BackButtonClicked(GameObject go) 
	{
		// Leaving the room and dropping the pending invite keep the previous scene from seeing a
		// stale room or invite.
		JuneNetworkingManager.LeaveRoom();
		if (SceneManager.SceneAttributes.ContainsKey("GameInvite")) {
			SceneManager.SceneAttributes.Remove("GameInvite");
		}
		SceneManager.PopScene();
	}
	
	void QuickRaceButtonOnTap(GameObject go) 
	{
        if (!CanProceedToGame())
        {
            return;
        }

		if (!NinjumpAPI.IsSessionValid)
		{
			ShowNoConnectionPopup();
			return;
		}
		
		// "q" marks a quick race; friends races use "f" and practice uses "p".
		GameManager.Instance.m_RaceType = "q";
		GameManager.Instance.m_GameMode = GameMode.Multiplayer;
		// Reconnects to the best region only when the current one differs.
		if (JuneNetworking.IsRegionMismatch(JuneNetworkUtil.BestRegionCode))
		{
		    JuneNetworking.ConnectToPhotonRegion(JuneNetworkUtil.BestRegionCode);
		}

		bool waitForRoomExit = false;
		// Still being in a room, or mid join or leave, raises both the Loading flag and the
		// PushScene argument together.
		if (PhotonNetwork.inRoom || 
            PhotonNetwork.connectionStateDetailed == PeerState.Joining ||
            PhotonNetwork.connectionStateDetailed == PeerState.Leaving)
		{
			waitForRoomExit = true;
			Loading.m_WaitForRoomExit = true;
		}
		SceneManager.PushScene("Lobby", waitForRoomExit);
	}
	
	void FriendsRaceButtonOnTap(GameObject go) 
	{
        if (!CanProceedToGame())
        {
            return;
        }

		if (!NinjumpAPI.IsSessionValid)
		{
			ShowNoConnectionPopup();
			return;
		}

		// Same flow as a quick race, only with race type "f".
		GameManager.Instance.m_RaceType = "f";
		GameManager.Instance.m_GameMode = GameMode.Multiplayer;
		if (JuneNetworking.IsRegionMismatch(JuneNetworkUtil.BestRegionCode))
		{
		    JuneNetworking.ConnectToPhotonRegion(JuneNetworkUtil.BestRegionCode);
		}

		bool waitForRoomExit = false;
		if (PhotonNetwork.inRoom || 
            PhotonNetwork.connectionStateDetailed == PeerState.Joining ||
            PhotonNetwork.connectionStateDetailed == PeerState.Leaving)
		{
			waitForRoomExit = true;
			Loading.m_WaitForRoomExit = true;
		}	
		
		SceneManager.PushScene("Lobby", waitForRoomExit);
	}
	
	void PracticeButtonOnTap(GameObject go) 
	{
		GameEvents.LogEvent("RaceType-PracticeTap");
		// Practice needs no session check; it only opens the map picker.
		m_MapSelection.SetActive(true);
		MapsPopupShown = true;
	}

	void MapCloseButtonClicked(GameObject go)
	{
		m_MapSelection.SetActive(false);
		MapsPopupShown = false;		
	}

	void MapButtonClicked(GameObject go)
	{
		// The map number comes from the button's child label text, e.g. a label "3" loads level 3;
		// int.Parse throws if the text is not an integer.
		int map = int.Parse(go.GetComponentInChildren<UILabel>().text);
		
		GameManager.Instance.m_RaceType = "p";
		GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
		GameManager.Instance.ChangeGameState(GameState.GamePlay);
		GameManager.Instance.ChangeLevel(map);

        DFPAdHandler.CreateAndroidAdService();
	}
	
	/// <summary>
	/// Takes the answer of a yes/no popup; only a yes opens the coin HUD's add-currency flow, and
	/// the version check runs first.
	/// </summary>
	void GetMoreCoinsOnTap(bool response) 
	{
        if (!CanProceedToGame())
        {
            return;
        }
		
		if (response) 
		{
		    m_CoinsHud.AddCurrencyButtonOnTap(null);
		}
	}
	
	void ShowNoConnectionPopup() 
	{
		m_Popup.Show("No Connection", "DisconnectedIcon", "Please check your internet connection and try again later.", "OK", string.Empty, SessionInValidPopupCallback);
		// The popup callback is empty, so this flag is cleared only by BackButtonPressed, which
		// also checks that the popup is still active.
		NoConnectionPopupShown = true;
	}
	
	void SessionInValidPopupCallback(bool status) 
	{
	}
	

	bool MapsPopupShown;
	bool NoConnectionPopupShown;
	
	#region Action Callbacks
	void PurchaseCoinsPackSuccessfull(bool status, string[] coinIds, string id) 
	{	
		// Failures are ignored here; success logs the purchase and refreshes the coin display.
		if (!status) 
		{
			return;
		}
		
		AppEvents.LogEvent("CoinPurchase", id);
		m_CoinsHud.Refresh();		
	}
	
	void PurchaseCharacterSuccessfull(bool status, string[] cardIds, string message) 
	{	
		// Copied before the calls below, which can change the shared field.
		var character = CharacterToPurchase;

		// HUD and player widget refresh on both outcomes, since currencies may have changed either
		// way.
		HideLoading();
		m_CoinsHud.Refresh();
		m_PlayerInfoWidget.Refresh();
		if (status) 
		{
			if (Settings.IsSoundFxOn) 
			{
				m_AudioSource.PlayOneShot(m_CharacterPurchaseSound);	
			}			
			// Equips the new character with its default color, which sends a further server
			// update.
			SetCurrentCharacterAndColor(character, character.DefaultCharacterColorValue);	
			m_CharacterSelectionControl.SetPosition(true, true);
			GameEvents.LogEvent("AvatarPurchaseSuccess");
		}
		else 
		{
			ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
		}	

		// A new character clears the store badge whether or not the purchase succeeded.
		if (character != null && character.IsNew)
		{
			LocalStorage.Instance.SetBool("dont_show_store_badge", true);
		}
	}
	
	void PurchaseColorSuccessfull(bool status, string[] cardIds, string message) 
	{		
		var character = CharacterToPurchase;

		HideLoading();
		m_CoinsHud.Refresh();
		m_PlayerInfoWidget.Refresh();
		if (status) 
		{
			if (Settings.IsSoundFxOn) 
			{
				m_AudioSource.PlayOneShot(m_CharacterPurchaseSound);		
			}			
			// Equips the color just bought on the already-owned character.
			SetCurrentCharacterAndColor(CharacterToPurchase, CharacterColorToPurchase.ColorValue);		
			m_CharacterSelectionControl.SetPosition(true, true);
		} 
		else
		{
			ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
		}
	}	

	#endregion
	#region CharacterAppearAnim
	
	public AudioClip	m_PlayerSpawnSound;
	
	void PlaySound(AudioClip clip)
	{
		// Plays only when sound effects are on and an audio source is assigned.
		if (Settings.IsSoundFxOn && null != m_AudioSource) 
		{
			m_AudioSource.PlayOneShot(clip);	
		}
	}
	
	void ShowCharacterParticleAnimation(string characterAtlas) 
	{
		GameObject particleAnimation = null;		
		var appearParticle = m_CharacterAppearParticles.FirstOrDefault(c => c.Name == characterAtlas);
		if (appearParticle == null || null == appearParticle.ParticleAnimation) 
		{
			particleAnimation = m_CharacterAppearDefault;
		}
		else 
		{
			particleAnimation = appearParticle.ParticleAnimation;
		}
		
		particleAnimation.SetActive(true);
		// Sorting order 10 is set on the root and every child particle so the whole effect draws
		// over lower orders.
		particleAnimation.renderer.sortingOrder = 10;
		
		var particleSystems = particleAnimation.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem particle in particleSystems) 
		{
			particle.renderer.sortingOrder = 10;
		}
		// Play(true) also starts the child particle systems.
		particleAnimation.particleSystem.Play(true);
	}
	
	#endregion
	
	void BuyCoinsFirstPack() 
	{
		// Shortfall for the race fee, e.g. fee 100 and 30 coins gives 70.
		int coinAmount = PlayerLevelManager.CurrentPlayerLevel.RaceFee - PlayerProfile.Coins;
		string SKU = CurrencyConvertor.GetCoinConversionUsingJade(coinAmount);
		// A jade-to-coin item for the shortfall is confirmed with the trade popup first; without
		// one the coin pile is bought directly.
		if (!string.IsNullOrEmpty(SKU)) 
		{
			StoreItem item = Store.GetStoreItemById(SKU);
			
			string message = string.Format("Trade jade for {0} coins?", item.Quantity);	
			m_CoinsTradePopup.Show("Not Enough Coins", message, item._DefaultPrice, (bool status) =>
			{
                if (status)
                {
                    PurchaseItem(Store.PileOfCoins, "jade", false, PurchaseCoinsPackSuccessfull);
                }
			});
		}
		else 
		{
            PurchaseItem(Store.PileOfCoins, "jade", false, PurchaseCoinsPackSuccessfull);
		}
	}
	
	#region Purchase Methods
	void PurchaseItem(string itemId, string currency, bool isOffer, Action<bool, string[], string> callback) 
	{
        Util.Log("PurchaseItem: Getting element by id: " + itemId);
		// Resolves the id to a game element before the element overload does the currency work.
		var gameElement = GameElementManager.GetGameElementById(itemId);			
		PurchaseItem(gameElement, currency, isOffer, callback);
	}	
	
	void PurchaseItem(GameElement gameElement, string currency, bool isOffer, Action<bool, string[], string> callback) 
	{
		// Builds the list of items for a single server call, adds the default color for characters
		// and a coin trade or store purchase to cover any shortfall, then asks the player to
		// confirm where needed.
		var gameElementId = gameElement.Id;
	    Util.Log("Purchasing Item Id: " + gameElement.Id + " using " + currency);
		if (!string.IsNullOrEmpty(currency)) 
		{
			GameElementCurrency elementCurrency = gameElement.Currency.GetCurrencyByCurrencyType(currency);
			if (elementCurrency != null) 
			{
				var inGameElementsToPurchase = new List<Tuple<string, string, bool>>(); 
				// Each tuple is (element id, currency, offer flag).
				inGameElementsToPurchase.Add(new Tuple<string, string, bool>(gameElementId, currency, isOffer));

				// Runs after the first tuple is built, so it only changes the flag later passed on
				// as inAppIsOffer.
				if("offer" == gameElement.Type && "usd" != gameElement.Currency[0].Type)
				{
					isOffer = false;
				}
				
				if (gameElement.Type == "character") 
				{
					Character character = CharacterManager.GetCharacterById(gameElementId);
					// Characters with colors get their default color added to the same purchase.
					if (character.HasColors) {
						inGameElementsToPurchase.Add(
							new Tuple<string, string, bool>(character.DefaultCharacterColor.Id,
							                                character.DefaultCharacterColor.CurrencyTypeStr.ToLower(), false));					
					}					
				}
				
				if (elementCurrency.Type == "coin") 
				{
					// Coin shortfall, e.g. cost 500 with 200 coins gives 300; the store item and
					// the jade trade are both looked up from it.
					int coinAmount = Convert.ToInt32(elementCurrency.Value) - PlayerProfile.Coins;
					
					var inAppItem = CurrencyConvertor.GetCoinConversionUsingInAppItem(coinAmount);
					
					var SKU = CurrencyConvertor.GetCoinConversionUsingJade(coinAmount);
					if (!string.IsNullOrEmpty(SKU)) 
					{
						StoreItem item = Store.GetStoreItemById(SKU);
						// The jade-to-coin trade goes first in the list, ahead of the item it pays
						// for.
						inGameElementsToPurchase.Insert(0, new Tuple<string, string, bool>(item.Id, "jade", false));
						Util.Log("Purchasing Item Id: " + gameElement.Id + " using " + currency);

						// Event for Not Enough Coins popup shown
						GameEvents.LogEvent("Insufficient-CoinsPopup-Shown",
							new Dictionary<string, string>() {
							{ "Type", gameElement.Id },
							{ "Cost", string.Format("{0}Jade", item._DefaultPrice.ToString())}
						});

						string message = string.Format("Trade jade for {0} coins?", item.Quantity);
						m_CoinsTradePopup.Show("Not Enough Coins", message, item._DefaultPrice, (bool status) => 
						{
							if (status) 
							{
								// With no store item to buy, the list goes straight to the server
								// after the trade is confirmed.
								if (inAppItem == null)
								{
									PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
								}
								else
								{
									message = string.Format("Buy {0} jade for {1}{2}?",inAppItem.Quantity,inAppItem.CurrencySymbol,inAppItem.CurrentPrice);

									// Event for Not Enough Jade popup shown
									GameEvents.LogEvent("Insufficient-JadePopup-Shown",
											new Dictionary<string, string>() {
											{ "Type", gameElement.Id },
											{ "Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
									});

									//check if Google account is present or not
									if (!Etcetera.CheckIfAccountPresent())
									{
										// Without a signed-in account the purchase stops with an
										// alert and the callback is not called.
										HideLoading();
										Etcetera.ShowAlert("Not Signed In","Please login to your Google Account to make the purchase", "Ok");
									}
									else
									{
										ShowConversionPopup("NOT ENOUGH JADE", "Coin", message, (bool nativePopupStatus)=> {

											if (nativePopupStatus)
											{
												GameEvents.LogEvent("Insufficient-JadePopup-Ok-Tapped",
													new Dictionary<string, string>() {
													{ "Type", gameElement.Id },
													{ "Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
												});
												PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
										    }
											else
											{
												GameEvents.LogEvent("Insufficient-JadePopup-Cancel-Tapped",
													new Dictionary<string, string>() {
													{ "Type", gameElement.Id },
													{ "Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
												});
												HideLoading();
											}
										});
									}
								}
							}
							else 
							{
								HideLoading();
							}
						});
					}
					else 
					{
						// No trade item: the list goes on to the store-item overload, which calls
						// the server directly when inAppItem is null.
						PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
					}
				} 
                else if (elementCurrency.Type == "jade") 
                {
					// Jade shortfall, e.g. cost 50 with 20 jade gives 30.
					int jadeAmount = Convert.ToInt32(elementCurrency.Value) - PlayerProfile.Jades;
					var inAppItem = CurrencyConvertor.GetJadeConversionUsingInAppItem(jadeAmount);
					if (inAppItem != null) 
					{
						// Event for Not Enough Jade popup shown
						GameEvents.LogEvent("Insufficient-JadePopup-Shown",
								new Dictionary<string, string>() {
								{ "Type", gameElement.Id },
								{ "Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
						});

						ShowConversionPopup("NOT ENOUGH JADE", "Jade", string.Format("Buy {0} jade for {1}{2}?",
							inAppItem.Quantity, inAppItem.CurrencySymbol, inAppItem.CurrentPrice), (bool status) => 
						{
							if (status) 
							{
								GameEvents.LogEvent("Insufficient-JadePopup-Ok-Tapped",
									new Dictionary<string, string>() {
									{ "Type", gameElement.Id },
									{ "Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
								});
								PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);	
							}
							else 
							{
								GameEvents.LogEvent("Insufficient-JadePopup-Cancel-Tapped",
									new Dictionary<string, string>() {
									{ "Type", gameElement.Id },
									{ "Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
								});

								HideLoading();
							}
						});
					}
					else 
                    {
						PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
					}
				} 
                else if (elementCurrency.Type == "usd") 
                {
					// A usd element is bought as the store item with the same id, with no in-game
					// list.
					var inAppItem = Store.GetStoreItemById(gameElementId);
					PurchaseItem(inAppItem, null, isOffer, callback);
				}
			}
			else 
			{
				// Reached when the element has no price in the requested currency.
				callback(false, null, "Unknown Id");
			}
		}
		else 
		{
			// Reached when no currency was given.
			callback(false, null, "Unknown Id");
		}
	}	
	
	void PurchaseItem(StoreItem inAppItem, List<Tuple<string, string, bool>> inGameElements, bool inAppIsOffer, Action<bool, string[], string> callback) 
	{
		// With a store item, the platform purchase runs first and its receipt goes to the server;
		// without one the server call is made directly.
		if (inAppItem != null) 
		{
			ShowLoading("Connecting to Google Play...");
			GameManager.Instance.m_IsDoingInAppPurchase = true;
			PurchaseManager.Instance.PurchaseProduct(inAppItem.ProductId, (PurchaseStatus purchaseStatus, string receipt) => 
			{
                Util.Log("[RaceSelectionScene] PurchaseItem: " + purchaseStatus);
                // Cleared as soon as the platform answers, before the result is checked.
                GameManager.Instance.m_IsDoingInAppPurchase = false;
				// Cancelled, failed or receipt-less purchases show the error popup; the original
				// callback is not called on this path.
				if (purchaseStatus == PurchaseStatus.Cancelled || purchaseStatus == PurchaseStatus.Failure || string.IsNullOrEmpty(receipt)) 
				{
					HideLoading();
					ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
				}
				else 
				{
					MakePurchaseFromServer(inAppItem.Id, inAppItem.ProductId, "usd",  inAppItem._DefaultPrice, receipt, inAppIsOffer, inGameElements, callback);	
				}
			});
		}
		else 
		{
			// This branch only runs with inAppItem null, so both ids are null and the cost is 0.
			string inAppGameElementId = (inAppItem == null) ? null : inAppItem.Id;
			string inAppProductId 	  = (inAppItem == null) ? null : inAppItem.ProductId;
			string inAppCurrency	  = "usd";
			float inAppCost 		  = (inAppItem == null) ? 0f : inAppItem._DefaultPrice;
			string inAppReceipt       = "SKIP_INAPP_VERIFICATION_PUHLEESE!!!";
			MakePurchaseFromServer(inAppGameElementId, inAppProductId, inAppCurrency, inAppCost, inAppReceipt, inAppIsOffer, inGameElements, callback);
		}
	}
	
	void MakePurchaseFromServer(string inAppGameElementId, string inAppProductId, string inAppCurrency, float inAppCost, 
		string inAppReceipt, bool inAppIsOffer, List<Tuple<string, string, bool>> inGameElements, Action<bool, string[], string> callback) 
	{
		ShowLoading();
		// Success, error and partial purchase each hide the loader, report through callback and
		// then clear the purchase fields.
		NinjumpAPI.Purchase(inAppGameElementId, inAppProductId, inAppCurrency, inAppCost, inAppReceipt, inAppIsOffer, inGameElements, (ids, cardIds) => 
		{
			HideLoading();
			if (null != callback) {
				// The callback runs before CleanUpPurchaseItems, so the success handlers still see
				// CharacterToPurchase.
				callback(true, cardIds, "Success");
			}	
			
			CleanUpPurchaseItems();
		}, (errorMessage) => 
		{
			HideLoading();
			if (null != callback) {
				callback(false, null, errorMessage);
			}	
			
			CleanUpPurchaseItems();
		}, (ids) => 
		{
			HideLoading();
			if (null != callback) {
				callback(false, null, "Partial Purchase");
			}		
			
			CleanUpPurchaseItems();
		});
	}
	
	void CleanUpPurchaseItems() 
	{
		CharacterToPurchase = null;
		CharacterColorToPurchase = null;
	}
	
	void ShowLoading(string message = null) 
	{
		// A null or empty message falls back to the default, so the call above replaces the
		// "Connecting" label.
		if (string.IsNullOrEmpty(message))
		{
			message = "Verifying Purchase...";	
		}
		
		PurchaseLoadingLabel.text = message;
		PurchaseLoading.SetActive(true);
	}
	
	void HideLoading() 
	{
		PurchaseLoading.SetActive(false);
	}

	void ShowConversionPopup(string title, string icon, string message, Action<bool> action) 
	{
		// Maps the icon-last signature onto ShowNativePopup with YES/NO buttons.
		ShowNativePopup(icon, title, message, "YES", "NO", action);
	}
	
	void ShowNativePopup(string icon, string title, string message, string positiveButtonText, string negativeButtonText, System.Action<bool> callback)
	{
		GameManager.Instance.ShowNativePopup(icon, title, message, positiveButtonText, negativeButtonText, callback);	
	}
	
	#endregion

	void OnFriendsStatusUpdated(string userName) 
	{
		ShowOnlineFriendsCount();
	}
	
	void ShowOnlineFriendsCount()
	{
		// Without a valid session or friends data the label and section are left as they were.
		if (NinjumpAPI.IsSessionValid && NinjumpAPI.Friends != null)
		{
			int onlineCount = NinjumpAPI.Friends.OnlineCount;
			m_OnlineFriendsCount.text = string.Format("{0}", onlineCount);
			// The section is hidden when no friends are online.
			m_OnlineFriendsSection.SetActive(onlineCount > 0);
		}
	}	
}
