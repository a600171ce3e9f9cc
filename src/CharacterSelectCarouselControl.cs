/*
 * Drives a horizontal character-select carousel. It builds one CharacterSelectCarouselItem per
 * character in CharacterManager.AllCharacters under a UIGrid, then slides this container so the
 * selected item sits at the resting position captured in Awake. Input reaches SetPosition in two
 * ways: OnPress, OnDrag, Drop and SetSequence turn a drag into an index, while the prev/next
 * buttons step m_SelectedItemIndex directly. SetPosition then animates the container, switches
 * which item animates, and calls UpdateActionButton, which uses SetSelectButton to choose between
 * a price, SELECT or SELECTED. m_SelectedItemIndex is the state all of these share, and
 * subscribers learn of buys, selections and scroll stops through the three Action fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSelectCarouselControl : MonoBehaviour
{
    /// <summary>
    /// Subscribers receive the character at m_SelectedItemIndex and the selected item's color code.
    /// OnDestroy nulls this callback and the other two below it.
    /// </summary>
    public System.Action<Character, string> OnCharacterBuyTap;
	public System.Action<Character, string> OnCharacterSelectTap;
	public System.Action<Character> OnCharacterScrollEnd;
	/// <summary>
	/// UpdateJadeAndActionButton calls this without a null check, so it needs a subscriber before
	/// that method runs.
	/// </summary>
	public System.Action RefreshHud;
	public Color m_EquippedTextColor;
	public Color m_EquipTextColor;
	
	Transform m_ThisTransform;
	/// <summary>
	/// Reset on every press. The first OnDrag after a press only sets it and does not move the
	/// container.
	/// </summary>
	bool mIsDragging = false;
	Vector3 mPosition;
	/// <summary>
	/// Local position at index 0. Every index-to-position conversion measures from this value, so
	/// it must be captured in Awake before Start moves the container.
	/// </summary>
	Vector3 mLocalPosition;
	/// <summary>
	/// Touch world point and container world position recorded in OnPress. OnDrag offsets the
	/// container by how far the touch has moved from this point.
	/// </summary>
	Vector3 mDragStartPosition;
	Vector3 mDragPosition;
	Vector3 mStartPosition;
	
	public List<CharacterSelectCarouselItem> m_CharacterItems = new List<CharacterSelectCarouselItem>();
	List<Character> m_Characters;

	public GameObject m_CharacterSelectPrefab;
	UIGrid m_CharacterItemsGrid;
	public CharacterSelectCarouselItem m_SelectedItem;
	/// <summary>
	/// Starts as the index of PlayerProfile.CurrentCharacter in the character list. It is later
	/// rewritten by SetSequence and by the prev/next buttons.
	/// </summary>
	[System.NonSerialized] public int m_SelectedItemIndex;
	/// <summary>
	/// Spacing between grid cells and the unit SetSequence uses to turn a container offset into an
	/// index. For example, an offset of 650 with a width of 300 rounds 2.17 to index 2.
	/// </summary>
	public float cellWidth = 300f;
	public float cellHeight = 300f;
	public float downScale = 0.5f;
	/// <summary>
	/// Overwritten with the real item count in Start and again in PopulateCharacters.
	/// </summary>
	public int cellTotal = 6;
	
	//UI Objects
	public GameObject m_PrevCharacterButton;
	public GameObject m_NextCharacterButton;
	
	public GameObject m_ColorSelection;
	public List<GameObject> m_ColorPickers;
	
	public GameObject m_BuyButton;
	public UILabel m_ActionLabel;
	public UILabel m_PriceLabel;
	public UISprite m_CurrencySymbol;
	public GameObject m_FBText;
	
	public UISprite m_ButtonBackground;
	public UISprite m_ButtonBase;
	public UILabel m_WarningLabel;
	public UILabel m_ButtonMessage;
	public Color m_BuyButtonDisabledBGColor;
	public TweenAlpha m_PurchaseButtonAlphaTween;
	TweenPosition m_PurchaseButtonMessageTween;
	/// <summary>
	/// Set only by SetSelectButton, in the case of an unpurchased character with a non-default
	/// color selected. While it is set, BuyButtonOnTap ignores taps.
	/// </summary>
	public bool CharacterPurchaseLocked = false;
	
	TweenPosition m_BuyButtonTween;
	
	//Popup
	public FBConnectScript m_FBConnect;
	public bool FBConnectPopupShown = false;
	
	void Awake()
	{
		m_ThisTransform = transform;
		mPosition = m_ThisTransform.position;
		mLocalPosition = m_ThisTransform.localPosition;
	}
	
	// Use this for initialization
	void Start () {
		m_Characters = CharacterManager.AllCharacters;
		m_CharacterItemsGrid = GetComponent<UIGrid> ();
		m_CharacterItemsGrid.cellWidth = cellWidth;
		m_CharacterItemsGrid.cellHeight = cellHeight;
		cellTotal = m_Characters.Count;
		
		m_SelectedItemIndex = m_Characters.IndexOf(PlayerProfile.CurrentCharacter);
		m_PurchaseButtonMessageTween = m_ButtonMessage.GetComponent<TweenPosition>();
		// UpdateActionButton reads this tween's from/to positions, and PopulateCharacters reaches
		// it through SetPosition, so this lookup has to happen before PopulateCharacters.
		m_BuyButtonTween = m_BuyButton.GetComponent<TweenPosition>();
		
		AddEventListeners();
		
		PopulateCharacters();
	}

	void AddEventListeners()
	{	
		// Handlers are added with +=, so calling AddEventListeners again would register them
		// twice.
		UIEventListener.Get (m_BuyButton).onClick += BuyButtonOnTap;
		UIEventListener.Get(m_PrevCharacterButton).onClick += PreviousCharacterOnTap;
		UIEventListener.Get(m_NextCharacterButton).onClick += NextCharacterOnTap;
		
		foreach (GameObject item in m_ColorPickers) {
			UIEventListener.Get(item).onClick += OnColorPickerTap;
		}
	}
	
	/// <summary>
	/// Ignores taps while a purchase is locked or while the action label reads "selected" (the
	/// character is already equipped). Otherwise it checks the branches in order: a visible
	/// Facebook text goes to the Facebook connect flow, a visible price label raises
	/// OnCharacterBuyTap, and a visible action label raises OnCharacterSelectTap.
	/// </summary>
	void BuyButtonOnTap (GameObject go)
	{
		if(CharacterPurchaseLocked)
			return;
		
		if (m_ActionLabel.gameObject.activeInHierarchy && m_ActionLabel.text.ToLower ().Contains ("selected")) {
			return;
		}
		
		if(m_FBText.activeInHierarchy && OnCharacterBuyTap != null && m_SelectedItemIndex < m_Characters.Count)
		{
			OnFBConnectTap(m_Characters[m_SelectedItemIndex], m_SelectedItem.m_SelectedColor);
		}
		else if (m_PriceLabel.gameObject.activeInHierarchy && OnCharacterBuyTap != null && m_SelectedItemIndex < m_Characters.Count) {
			OnCharacterBuyTap (m_Characters[m_SelectedItemIndex], m_SelectedItem.m_SelectedColor);
		} else if (m_ActionLabel.gameObject.activeInHierarchy && OnCharacterSelectTap != null && m_SelectedItemIndex < m_Characters.Count) {
			OnCharacterSelectTap (m_Characters[m_SelectedItemIndex], m_SelectedItem.m_SelectedColor);
		}
	}
	
	/// <summary>
	/// Opens the Facebook connect popup only when the player is not logged in to Facebook and has
	/// no stored FacebookId. It does not read its character or color arguments.
	/// </summary>
	void OnFBConnectTap(Character character, string characterColor)
	{
		if(!GameHubManager.Facebook.IsLoggedIn && string.IsNullOrEmpty(NinjumpAPI.Player.FacebookId))
		{
			m_FBConnect.m_Parent = gameObject;
			m_FBConnect.Show();
			FBConnectPopupShown = true;
		}
	}
	
	void OnDestroy()
	{
		OnCharacterBuyTap = null;
		OnCharacterSelectTap = null;
		OnCharacterScrollEnd = null;
	}
	
	//Populate Characters
	void PopulateCharacters()
	{
		int index = 0;
		foreach (Character item in m_Characters) {
			// After assigning the parent, local position and scale are reset so each item starts
			// at the grid origin at unit scale; the grid's Reposition then spaces the items.
			var characterItem = (GameObject) GameObject.Instantiate(m_CharacterSelectPrefab, Vector3.zero, Quaternion.identity);
			characterItem.transform.parent = m_CharacterItemsGrid.transform;
			characterItem.transform.localPosition = Vector3.zero;
			characterItem.transform.localScale = Vector3.one;
			
			var carouselItem = characterItem.GetComponent<CharacterSelectCarouselItem>();
			// downScale must be set before PopulateCharacter, and the index is assigned in list
			// order, so m_CharacterItems[i] matches m_Characters[i].
			carouselItem.downScale = downScale;
			carouselItem.PopulateCharacter(item);
			carouselItem.m_ItemIndex = index++;
			m_CharacterItems.Add(carouselItem);
			
			m_CharacterItemsGrid.GetComponent<UIGrid>().Reposition();
		}
		
		// Snaps to the selected index without animation. Because m_SelectedItem is still null
		// here, no OnCharacterScrollEnd is raised on this first call.
		SetPosition (false);
		cellTotal = m_CharacterItems.Count;
		
		
		BoxCollider sctCollider = gameObject.GetComponent<BoxCollider>();
        // The width adds one extra cell on each side. The center x sits midway between x 0 and the
        // last cell's x: with 6 cells of 300, the size is 2400 and the center is 750.
        sctCollider.size = new Vector3(cellWidth * cellTotal + cellWidth * 2f, cellHeight, 1f);
        sctCollider.center = new Vector3(cellWidth * (cellTotal -1) * 0.5f, 8f, 0f);
		
		m_CharacterItemsGrid.Reposition();
	}
	
	/// <summary>
	/// Converts the container's displacement from its index-0 position into the nearest index,
	/// ignoring isRight. For example, a container at local x -460 with cellWidth 300 gives 1.53,
	/// which rounds to 2. The result is clamped to the top first and then to 0, so an empty list
	/// ends at 0 rather than -1.
	/// </summary>
	void SetSequence(bool isRight)
	{
		Vector3 transformPos = mLocalPosition - m_ThisTransform.localPosition;
		float nowPositionIndex = Mathf.Round(transformPos.x / cellWidth);

		m_SelectedItemIndex = (int)nowPositionIndex;

		if (m_SelectedItemIndex >= cellTotal) {
			m_SelectedItemIndex = cellTotal -1;
		}

		if (m_SelectedItemIndex <= 0) {
			m_SelectedItemIndex = 0;
		}
	}
	
	/// <summary>
	/// The target x is mLocalPosition.x - index * cellWidth. An animated move is a 0.2 s linear
	/// local iTween. When immediateButtonAppearAnimation is false, iTween calls
	/// PlayButtonsAppearAnimation by name when the move completes, so renaming that method breaks
	/// the fade-in.
	/// </summary>
	public void SetPosition(bool animated, bool immediateButtonAppearAnimation = true)
	{
		var localPosition = mLocalPosition;
		localPosition -= new Vector3(m_SelectedItemIndex * cellWidth, 0, 0);
		if(animated)
		{
			if(immediateButtonAppearAnimation)
			{
				iTween.MoveTo(m_ThisTransform.gameObject, iTween.Hash("x", localPosition.x, "y", localPosition.y, "easetype", "linear", "islocal", true, "time", 0.2f));
			}
			else
			{
				iTween.MoveTo(m_ThisTransform.gameObject, iTween.Hash("x", localPosition.x, "y", localPosition.y, "easetype", "linear", "islocal",true, "time", 0.2f,  "onComplete", "PlayButtonsAppearAnimation"));
			}
		}
		else
		{
			m_ThisTransform.localPosition = localPosition;
		}
		
		if(m_SelectedItemIndex < m_CharacterItems.Count)
		{	
			// Only fires when the index actually changes. It stops the old item's animation and
			// reports the newly centred character.
			if(null != m_SelectedItem && m_SelectedItemIndex != m_SelectedItem.m_ItemIndex)
			{
				//Stop animAnimation
				m_SelectedItem.StopAnimation();
				if(OnCharacterScrollEnd != null)
					OnCharacterScrollEnd(m_Characters[m_SelectedItemIndex]);
			}
			
			
			m_SelectedItem = m_CharacterItems[m_SelectedItemIndex];
			m_SelectedItem.StartAnimation();
			
			//based current selected character update the actions
			UpdateActionButton();
			//fade in purchase button
			if(immediateButtonAppearAnimation)
				PlayButtonsAppearAnimation();
		}
	}
	
	/// <summary>
	/// Reversing the alpha tween fades the buttons back in. PlayForward, called on press and on
	/// prev/next, fades them out.
	/// </summary>
	void PlayButtonsAppearAnimation()
	{
		m_PurchaseButtonAlphaTween.PlayReverse();
	}
	
	void Drop()
	{
		// Both branches snap to the nearest index, because SetSequence does not use its direction
		// argument.
		if ((mDragPosition - mDragStartPosition).x > 0) {
			SetSequence(true);
		}
		else {
			SetSequence(false);
		}
		
		SetPosition(true);
	}
	
	void OnDrag (Vector2 delta)
	{
		// GetPoint(0) is the ray's origin, the touch's point in world space on the camera's near
		// plane.
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.lastTouchPosition);
		
		float	d = 0f;
		Vector3	pos = ray.GetPoint(d);
		
		// Only the mouse (-1) and the first two touch IDs move the carousel. Other touches are
		// ignored.
		if (UICamera.currentTouchID == -1 ||			// Mouse
            UICamera.currentTouchID == 0 ||			// Touch
			UICamera.currentTouchID == 1) {			// Touch
			
			if (!mIsDragging) {
				mIsDragging = true;
				mDragPosition = pos;
			}
			else {
				// The container follows the touch: its start position shifted by the touch's
				// movement since the press. y and z keep their current values.
				var position = mStartPosition - (mDragStartPosition - pos);
				var targetPos = new Vector3(position.x, m_ThisTransform.position.y, m_ThisTransform.position.z);
				
				// Stops dragging past the ends. At the last index it refuses moves to the left,
				// and at index 0 it refuses moves to the right.
				if((m_SelectedItemIndex == cellTotal - 1 && targetPos.x < m_ThisTransform.position.x)
				   || (m_SelectedItemIndex == 0 && targetPos.x > m_ThisTransform.position.x))
				{
					//ignore
				}
				else
				{
				    m_ThisTransform.position = targetPos;
				}
			}			
		}
	}

	void OnPress(bool isPressed)
	{
		mIsDragging = false;
		
		// The collider is disabled while pressed and re-enabled on release. The start points are
		// recorded on both press and release.
		var col = collider;
		if (col != null)
		{
			Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.lastTouchPosition);
			
			float	d = 0f;
			mDragStartPosition = ray.GetPoint(d);
			mStartPosition = m_ThisTransform.position;
			// Releasing triggers Drop to snap to the nearest item. Pressing starts hiding the
			// purchase button.
			col.enabled = !isPressed;
		}

		if (!isPressed) {
			Drop();
		}
		else {
			//animate button to disappear
			m_PurchaseButtonAlphaTween.PlayForward();
		}
	}
	
	void PreviousCharacterOnTap(GameObject go)
	{
		// Does nothing at the first item. Otherwise it hides the buttons and moves with animation,
		// and the buttons reappear only after the move ends.
		if (m_SelectedItemIndex <=0)
			return;
			
		m_SelectedItemIndex--;
		m_PurchaseButtonAlphaTween.PlayForward();
		SetPosition(true, false);
	}
	
	void NextCharacterOnTap(GameObject go)
	{
		// Same as the previous-button handler but bounded by the last index, cellTotal - 1.
		if (m_SelectedItemIndex >= cellTotal - 1)
			return;
		
		m_SelectedItemIndex ++;
		m_PurchaseButtonAlphaTween.PlayForward();
		SetPosition(true, false);
	}
	
	public void UpdateJadeAndActionButton()
	{
		UpdateActionButton();
		RefreshHud();
	}
	
	public void UpdateActionButton()
	{
		//HIDE LEFT / RIGHT BUTTONS if its last/first character
		if (m_SelectedItemIndex >= m_Characters.Count-1) {
			m_NextCharacterButton.SetActive(false);
		} else {
			m_NextCharacterButton.SetActive(true);
		}
		
		if (m_SelectedItemIndex <= 0) {
			m_PrevCharacterButton.SetActive(false);
		} else {
			m_PrevCharacterButton.SetActive(true);
		}
		
		//UPDATE BUY / SELECT Button
		if (m_Characters == null || m_SelectedItemIndex >=  m_Characters.Count)
			return;
		
		var character = m_Characters[m_SelectedItemIndex];
		m_ButtonMessage.text = character.Name;
		//ACTION LABEL
        if (character.ColorableAttachments != null){
			// color selection
			m_ColorSelection.SetActive(true);
			m_BuyButton.transform.localPosition = m_BuyButtonTween.from;
			
			SetColorPickers(character);
		}else{
			m_ColorSelection.SetActive(false);
			m_BuyButton.transform.localPosition = m_BuyButtonTween.to;
		}
		
		SetSelectButton(character);
	}
	
	void OnColorPickerTap(GameObject go)
	{
		var colorPicker = go.GetComponent<ColorPickerScript>();
        string colorCode = colorPicker.ColorCode;
		Color baseColor = Util.GetColorByCode(colorCode);
		
		Character character = m_Characters[m_SelectedItemIndex];
		
		// CharacterColorConstants is indexed directly, so a color code missing from it throws
		// KeyNotFoundException before the color is applied.
		GameEvents.LogEvent("Store-AvatarColorTap", 
							new Dictionary<string, string>{
								{"Type", character.ShortName},
								{"AC", CharacterColor.CharacterColorConstants[colorCode]}
							}, false);
		
		// Applies the color to the selected item first, so SetSelectButton and SetColorPickers
		// read the new m_SelectedColor.
		m_SelectedItem.SetSkeletonColor(colorCode);
		SetSelectButton(character);
		SetColorPickers(character);
	}
	
	/// <summary>
	/// Fills the i-th picker with the character's i-th available color, with the sprite "Color_"
	/// plus the uppercased code, and ticks only the picker that matches the selected color.
	/// m_ColorPickers needs at least as many entries as AvailableColors, and pickers beyond that
	/// count keep their previous contents.
	/// </summary>
	void SetColorPickers(Character character)
	{
		List<string> availableColors = character.AvailableColors;
		
		int index = 0;
		foreach(string codeKey in availableColors)
		{
			ColorPickerScript colorItem = m_ColorPickers[index].GetComponent<ColorPickerScript>();

            colorItem.ColorCode = codeKey;
			colorItem.ColorImageIcon.spriteName = string.Format("Color_{0}", codeKey.ToUpper());
			
			if(colorItem.ColorCode == m_SelectedItem.m_SelectedColor)
			{
				colorItem.TickImage.gameObject.SetActive(true);
			}
			else
			{
				colorItem.TickImage.gameObject.SetActive(false);
			}
			
			++index;
		}
	}
	
	void SetSelectButton(Character character)
	{
		// The warning and the lock are cleared on every call and then set again only in the
		// unpurchased, non-default-color branch.
		m_WarningLabel.gameObject.SetActive(false);
		CharacterPurchaseLocked = false;
		
		string actionLabel = "SELECT";
		Color btnBg = Color.white;
		string currency = null;
		
		// hide buy and show select how
		bool showPriceLabel = false;
		
		bool characterPurchaseLocked = false;
		bool charPurchased = character.IsPurchased;
		// special case where selected color is no default and character is purchased, you don't have required balance but you have character color purchased
		bool selectedCharColorPurchased = character.IsPurchased && character.HasColors && character.GetCharacterColorByValue(m_SelectedItem.m_SelectedColor).IsPurchased; 
		bool bothCharacterEqualed = character.Id == PlayerProfile.CurrentCharacter.Id;
		bool bothColorEqualed = selectedCharColorPurchased && PlayerProfile.CurrentCharacterColor == m_SelectedItem.m_SelectedColor;
		// set color by default
		bool defaultCharColor = true;
		
		//left this if statement here for clarity and maintainablity
		//if selected character is already purchased and is currently equipped, no color variant, show selected
		//if selected character is purchased and is not currently equipped, no color variant, show select
		//if selected character is purchased and is currently equipped, has color variant and matching selected attachment, show selected
		//if selected character is purchased and is currently equipped, has color variant and mismatched selected attachment, show select
		//if selected character is purchased, has color variant and color variant color is not purchased, select has enough balance, show purchase amount
		//if selected character is purchased, has color variant and color variant color is not purchased, select has not enough balance, show purchase amount and shop with selected character default attachment color

		//if selected character is not purchased, no color variant, unpurchasedCharacter price
		//if selected character is not purchased, has color variant, and selected color code is default value, unpurchasedCharacter price
		//if selected character is not purchased, has color variant, but selected color code is not default, lock buy character but allow buy color attachment, character and color attachment price
		
		m_FBText.SetActive(false);
		// If no color is selected, or the lookup returns null, the color counts as default.
		if(!string.IsNullOrEmpty(m_SelectedItem.m_SelectedColor))
		{
			CharacterColor characterColor = character.GetCharacterColorByValue(m_SelectedItem.m_SelectedColor);
			if(characterColor != null)
				defaultCharColor = characterColor.IsDefault;
		}
		
		// Example: the character is owned and equipped, has colors, and a non-default color is
		// selected that is not purchased. That reaches the fifth branch, so the price shows that
		// color's value and currency.
		if(charPurchased && bothCharacterEqualed && character.HasColors && defaultCharColor && bothColorEqualed){
			actionLabel = "SELECTED";
		} else if (charPurchased && bothCharacterEqualed && character.HasColors && defaultCharColor && !bothColorEqualed) {
			actionLabel = "SELECT";
		} else if (charPurchased && bothCharacterEqualed && character.HasColors && !defaultCharColor && selectedCharColorPurchased && bothColorEqualed) {
			actionLabel = "SELECTED";
		} else if (charPurchased && bothCharacterEqualed && character.HasColors && !defaultCharColor && selectedCharColorPurchased && !bothColorEqualed) {
			actionLabel = "SELECT";
		} else if (charPurchased && bothCharacterEqualed && character.HasColors && !defaultCharColor && !selectedCharColorPurchased) {
			showPriceLabel = true;
			CharacterColor selectedColor = character.GetCharacterColorByValue(m_SelectedItem.m_SelectedColor);
			actionLabel = selectedColor.CurrencyValue.ToString();
			currency = selectedColor.CurrencyTypeStr.ToLower();
		} else if (charPurchased && bothCharacterEqualed && !character.HasColors){
			actionLabel = "SELECTED";
		} else if (charPurchased && !bothCharacterEqualed && character.HasColors && defaultCharColor) {
			actionLabel = "SELECT";
		} else if (charPurchased && !bothCharacterEqualed && character.HasColors && !defaultCharColor && selectedCharColorPurchased) {
			actionLabel = "SELECT";
		} else if (charPurchased && !bothCharacterEqualed && character.HasColors && !defaultCharColor && !selectedCharColorPurchased) {
			showPriceLabel = true;
			CharacterColor selectedColor = character.GetCharacterColorByValue(m_SelectedItem.m_SelectedColor);
			actionLabel = selectedColor.CurrencyValue.ToString();
			currency = selectedColor.CurrencyTypeStr.ToLower();
		} else if (charPurchased && !bothCharacterEqualed && !character.HasColors) {
			actionLabel = "SELECT";
		} else if (!charPurchased && character.HasColors && defaultCharColor) {
			int currencyVal = character.CurrencyValue;
			actionLabel = currencyVal.ToString();
			currency = character.CurrencyTypeStr.ToLower();
			showPriceLabel = true;
		} else if (!charPurchased && character.HasColors && !defaultCharColor) {
			// An unpurchased character with a non-default color selected shows "Unlock <name>
			// First" and the color's price on the disabled background, and sets the lock that
			// makes BuyButtonOnTap ignore taps.
			m_WarningLabel.text = string.Format("Unlock {0} First", character.Name);
			m_WarningLabel.gameObject.SetActive(true);
			CharacterColor selectedColor = character.GetCharacterColorByValue(m_SelectedItem.m_SelectedColor);
			actionLabel = selectedColor.CurrencyValue.ToString();
			currency = selectedColor.CurrencyTypeStr.ToLower();
			btnBg = m_BuyButtonDisabledBGColor;
			showPriceLabel = true;
			characterPurchaseLocked = true;
			CharacterPurchaseLocked = true;
		} else if (!charPurchased && !character.HasColors) {
			int currencyVal = character.CurrencyValue;
			actionLabel = currencyVal.ToString();
			currency = character.CurrencyTypeStr.ToLower();
			showPriceLabel = true;
		}
		
		//show Label
		if (showPriceLabel) {
			// The price path names the currency sprite by the lowercased currency type, sizes it
			// pixel-perfect and then sets its x and y scale to 0.7.
			m_PriceLabel.gameObject.SetActive(true);
			m_CurrencySymbol.gameObject.SetActive(true);
			m_ActionLabel.gameObject.SetActive(false);
			
			
			m_PriceLabel.text = actionLabel;
			m_CurrencySymbol.spriteName = currency;
			m_CurrencySymbol.MakePixelPerfect();
			var localScale = m_CurrencySymbol.transform.localScale;
			localScale.x = localScale.y = 0.7f;
			m_CurrencySymbol.transform.localScale = localScale;
		} else {
			m_PriceLabel.gameObject.SetActive(false);
			m_CurrencySymbol.gameObject.SetActive(false);
			m_ActionLabel.gameObject.SetActive(true);
			m_ActionLabel.text = actionLabel;
			
			// This "selected" test decides the text colors. BuyButtonOnTap uses the same test to
			// ignore taps on an equipped character.
			if (actionLabel.ToLower().Contains("selected")) {
				m_ActionLabel.color = m_EquippedTextColor;
				m_ActionLabel.effectColor = Color.white;
			} else {
				m_ActionLabel.color = m_EquipTextColor;
				m_ActionLabel.effectColor = Color.black;
			}
		}
		if(m_WarningLabel.gameObject.activeInHierarchy)
		{
			// With the warning visible, the button's NGUI press/hover tint is turned off and any
			// TweenColor on the background is destroyed. The disabled color assigned below then
			// stays in place.
			m_BuyButton.GetComponent<UIButtonColor>().enabled = false;
			var tweenColor = m_ButtonBackground.GetComponent<TweenColor>();
			if(null != tweenColor)
			{
				NGUITools.Destroy(tweenColor);
			}
		}
		else
		{
			m_BuyButton.GetComponent<UIButtonColor>().enabled = true;
		}
			
		m_ButtonBackground.color = btnBg;
		
		float offset = 0;
		if (m_PriceLabel.gameObject.activeInHierarchy) {
			// Shifts the price left by 10 for each character beyond two. For example, "150" gives
			// offset 10, so the label sits at x -10 and the symbol at -31.
			offset = (m_PriceLabel.text.Length - 2) * 10;
			SetButtonCurrencyPosition(offset);
		}
		
		// An unpurchased character named exactly "Panda" swaps its price for the Facebook text,
		// which makes BuyButtonOnTap open the Facebook connect flow instead of buying.
		if(character.Name == "Panda" && !character.IsPurchased)
		{
			m_PriceLabel.gameObject.SetActive(false);
			m_CurrencySymbol.gameObject.SetActive(false);
			m_FBText.SetActive(true);
		}
	}
	
	/// <summary>
	/// Puts the price label at x = -offset and the currency symbol 21 units to its left. The y and
	/// z of both keep their values.
	/// </summary>
	void SetButtonCurrencyPosition (float offset)
	{
		var localPos = m_PriceLabel.transform.localPosition;
		m_PriceLabel.transform.localPosition = new Vector3(-offset,localPos.y, localPos.z);
		
		localPos = m_CurrencySymbol.transform.localPosition;
		m_CurrencySymbol.transform.localPosition = new Vector3(m_PriceLabel.transform.localPosition.x - 21f,localPos.y, localPos.z);
	}
}
