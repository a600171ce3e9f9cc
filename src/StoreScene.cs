/*
 * Runs the store scene. A selection screen of bank buttons opens one of several screens: costumes,
 * cards, coins, jade, taunts, special offers and the card collection. Each screen is built on its
 * first visit, guarded by an Is…Populated flag, and only refreshed on later visits. Start lays out
 * buttons from the background width, attaches tap handlers half a second later, and opens a screen
 * at once when GameManager.StoreType names one. Purchases pass through the PurchaseItem overloads,
 * which turn an id into a game element, offer coin trades or in-app jade when the balance falls
 * short, and send the element list plus any receipt to NinjumpAPI.Purchase. The pending fields
 * (CharacterToPurchase, CardPackId, m_CoinItemPrefab) are read by the per-screen callback before
 * CleanUpPurchaseItems clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoreScene : MonoBehaviour
{
    #region Private Constants
    /// <summary>
    /// Sprite names for the character select button background, chosen by SetSelectButton. The
    /// first marks the equipped state, the second the selectable or buyable state, and the third
    /// the locked state that also sets CharacterPurchaseLocked.
    /// </summary>
    private const string SELECTED_BUTTON_IMAGE = "selected_button";
    private const string SELECT_BUTTON_IMAGE = "green_button";
    private const string DISABLED_BUTTON_IMAGE = "disabled_button";
    #endregion

    # region Public Properties

    #region Common
    /// <summary>
    /// Clips played through m_AudioSource. PlaySound only plays them while Settings.IsSoundFxOn is
    /// true, and it replaces the source's clip, so a new sound cuts off the one already playing.
    /// </summary>
    public AudioClip m_SwishSound;
    public AudioClip m_MyCardsEnterSound;
    public AudioClip m_MyCardsSelectCardSound;
    public AudioClip m_MyCardsCollapseSound;
    public AudioClip m_BoostCardPurchaseSound;

    /// <summary>
    /// Balance labels that mirror PlayerProfile.Coins and PlayerProfile.Jades. Every successful
    /// purchase callback rewrites them and then replays their TweenScale components through
    /// AnimateCoinsCount or AnimateJadesCount.
    /// </summary>
    public UILabel m_Coins;
    public UILabel m_Jades;
    public AudioSource m_AudioSource;
    /// <summary>
    /// m_Popup is used for the no-connection message. m_CoinsTradePopup is shown by PurchaseItem
    /// when a coin price exceeds the balance and a jade-for-coins trade item exists.
    /// </summary>
    public AlertPopupScript m_Popup;
    public CoinsTradePopupScript m_CoinsTradePopup;
    #endregion

    #region Header
    /// <summary>
    /// The background texture's width drives almost every layout figure in this scene. The back
    /// button is hidden while a card pack animation plays and shown again by HideCardsAnimation.
    /// </summary>
    public GameObject m_BackButton;
    public UITexture m_BackgroundTexture;
    public UISprite m_Arrow;
    public UILabel m_PlayerName;
    #endregion

    #region Loading
    /// <summary>
    /// Full-screen overlay shown by ShowLoading and hidden by HideLoading around purchases and
    /// server updates. It is separate from m_SpecialOfferLoadingPanel, which is the panel
    /// ShowingLoading reports on.
    /// </summary>
    public GameObject PurchaseLoading;
    public UILabel PurchaseLoadingLabel;
    #endregion

    #region Store Selection 

    public GameObject m_StoreSelection;
    public GameObject m_JadesButton;
    public GameObject m_CoinsButton;
    public GameObject m_CostumesButton;
    public GameObject m_CardsButton;
    public GameObject m_TauntsButton;
    public GameObject m_SpecialOfferButton;
    public GameObject m_CardsLockedButton;
    /// <summary>
    /// Badge on the costumes button. ShowCostumeBadge shows it until the costumes screen has been
    /// opened once, which stores the flag that hides it.
    /// </summary>
    public GameObject m_CostumesButtonBadge;
    public UILabel m_CardsLockedButtonText;
    public GameObject m_OffersLockedButton;
    public UILabel m_OffersLockedButtonText;
    #endregion

    #region Main Screens
    /// <summary>
    /// At most one of these screens is meant to be active at a time. HideAllScreens turns them all
    /// off, together with the selection screen and the character background, and each caller then
    /// turns on the one it needs.
    /// </summary>
    public GameObject m_CharacterScreen;
    public GameObject m_CardsScreen;
    public GameObject m_CoinsScreen;
    public GameObject m_JadesScreen;
    public GameObject m_TauntsScreen;
    public GameObject m_SpecialOffersScreen;
    public GameObject m_MyCardsScreen;
    #endregion

    #region Character
    public UIGrid m_CharacterItemsGrid;

    /// <summary>
    /// Instantiated once per character by PopulateCharacterPanel. Each copy carries a
    /// StoreUIMyCharacter, a click handler and a child TweenScale used to grow the centred tile.
    /// </summary>
    public GameObject m_MyCharacterPrefab;
    /// <summary>
    /// Its clip region width is set in Start to the background width minus two arrow widths.
    /// </summary>
    public UIPanel m_CharacterClippedPanel;
    public UIScrollView m_CharacterDragablePanel;

    public GameObject m_CharacterItemsList;
    /// <summary>
    /// Holds the large animated character, name, quote and the select or price button parts that
    /// SetSelectButton and SetPriceButtonVisible arrange.
    /// </summary>
    public StoreUICharacterDetails m_CharacterDetails;
    public GameObject m_CharacterNameAndButton;
    public GameObject m_CharacterSelectButton;

    public AudioClip m_CharacterPurchaseSound;

    /// <summary>
    /// While true, LoadCharacterDetails ignores every request and CharacterDragFinished plays no
    /// swish sound.
    /// </summary>
    public bool IsCharacterClicked = false;
    /// <summary>
    /// Set by SetSelectButton when an unpurchased character is previewed in a non-default color.
    /// CharacterSelectButtonOnTap returns at once while it is set, so that combination cannot be
    /// bought.
    /// </summary>
    public bool CharacterPurchaseLocked = false;

    /// <summary>
    /// Shown and hidden together with the big character by ShowCharacterBehindPopup and
    /// HideCharacterBehindPopup.
    /// </summary>
    public UISprite m_CharacterGlowAndShadow;
    #endregion Character

    #region Cards
    /// <summary>
    /// Prefab for one tile in the collection grid. Each tile carries a LobbyCardItem holding its
    /// CardInfo and its count label.
    /// </summary>
    public GameObject m_CardsItemPrefab;
    public UIGrid m_CardItemsGrid;
    public UIPanel m_CardClippedPanel;
    public UIScrollView m_CardDragablePanel;
    public GameObject m_CardItemsList;

    /// <summary>
    /// Pack buttons and the collection button are hidden while a pack opens. m_CardsAnimation is
    /// replaced by a fresh instance of m_CardsAnimationPrefab for each purchase and destroyed by
    /// HideCardsAnimation.
    /// </summary>
    public GameObject m_CardPacks;
    public GameObject m_CardsAnimation;
    public GameObject m_CardsAnimationPrefab;
    /// <summary>
    /// Buy packs of three, six and nine cards. Each passes the coin currency to PurchaseCardPack.
    /// </summary>
    public GameObject m_CardPack3CoinsButton;
    public GameObject m_CardPack6CoinsButton;
    public GameObject m_CardPack9CoinsButton;

    /// <summary>
    /// Hidden on the first cards visit when the player's level is below 5.
    /// </summary>
    public GameObject m_CardPack6RareMessage;
    public GameObject m_CardPack9RareMessage;

    /// <summary>
    /// Enlarged card popup. OnCardSelect fills and scales it up, and OnCardDetailsTap reverses the
    /// tween and hides it a second later.
    /// </summary>
    public GameObject m_CardDetails;
    public UITexture m_CardDetailsTexture;

    /// <summary>
    /// Horizontal positions are computed in Start from the background width.
    /// </summary>
    public GameObject m_PackOf3;
    public GameObject m_PackOf6;
    public GameObject m_PackOf9;
    #endregion Cards

    #region Coins
    /// <summary>
    /// Fixed coin buttons. PopulateCoinsScreen sorts them by x and pairs them by index with
    /// Store.LocalItems, and AlignCoinDragpanel then moves index 0 and index 2.
    /// </summary>
    public GameObject m_CoinItemsGrid;
    public List<GameObject> m_CoinItems;
    #endregion

    #region Jades
    /// <summary>
    /// Fixed jade buttons paired by index with Store.ConsumableInAppItems. AlignJadesDragpanel
    /// moves indices 0, 2, 3 and 5, so the layout assumes two rows of three.
    /// </summary>
    public GameObject m_JadeItemsGrid;
    public List<GameObject> m_JadeItems;
    /// <summary>
    /// Holds the tapped jade button from OnJadeSelect until JadePurchaseCallback. Every outcome of
    /// that callback sets it back to null.
    /// </summary>
    private StoreItemPrefab m_SelectedStoreItemPrefab;
    #endregion Jades

    #region ColorPicker
    public GameObject m_ColorSelection;
    /// <summary>
    /// Filled in order by SetColorPickers from the character's AvailableColors. A character
    /// therefore cannot have more colors than there are pickers, and pickers past the color count
    /// keep whatever they showed before.
    /// </summary>
    public List<GameObject> m_ColorPickers;
    #endregion ColorPicker

    #region Player Level
    /// <summary>
    /// Only the head icon sprite is updated here, through Util.SetHeadIcon after details load or a
    /// costume change.
    /// </summary>
    public UISprite m_PlayerLevelCharacter;
    public UILabel m_PlayerLevel;
    public UISprite m_PlayerLevelProgress;
    #endregion

    #region Taunts
    public UIScrollView m_TauntPacksScroll;
    public UIPanel m_TauntPacksPanel;
    public UIGrid m_TauntPacksGrid;

    public UIScrollView m_TauntsScroll;
    public UIPanel m_TauntsPanel;
    public UIGrid m_TauntsGrid;
    /// <summary>
    /// Animated current costume shown beside the taunt list. SetCharacterForTaunts reloads it on
    /// every later visit to the taunts screen.
    /// </summary>
    public SkeletonAnimation m_TauntsCharacter;
    public UILabel m_Speech;
    public GameObject m_TauntPackItemPrefab;
    public GameObject m_TauntItemPrefab;
    /// <summary>
    /// Fixed pack buttons filled index by index from TauntPackManager.ManualPacks and AutoPacks.
    /// Each pack list needs at least as many entries as there are buttons.
    /// </summary>
    public List<GameObject> m_ManualTauntPacks;
    public List<GameObject> m_AutoTauntPacks;
    /// <summary>
    /// The text of m_TauntPrice doubles as state. EquipTauntButtonOnTap reads "SELECTED" and
    /// "SELECT" back from it to decide between doing nothing, equipping and buying.
    /// </summary>
    public GameObject m_EquipTauntButton;
    public UISprite m_TauntPriceIcon;
    public UILabel m_TauntPrice;

    public GameObject m_TauntsScrollContent;
    public GameObject m_CharacterAndTauntContent;
    public GameObject m_CharacterBG;

    public GameObject m_ManualTabButton;
    public GameObject m_AutoTabButton;
    public GameObject m_ManualTauntPacksContent;
    public GameObject m_AutoTauntPacksContent;
    /// <summary>
    /// Moved to the y position of the tapped pack button by TauntPackClicked.
    /// </summary>
    public GameObject m_TauntPackArrow;
    #endregion

    #region MyCards
    public GameObject m_MyCardsButton;

    /// <summary>
    /// Fixed card objects whose texture name is the key passed to CardManager.GetCardByImageName.
    /// </summary>
    public List<GameObject> m_MyCards;
    public UITexture m_MyCard;
    public UILabel m_MyCardLabel;
    public GameObject m_MyCardDetails;
    public GameObject m_MyCardLabelDetails;
    public GameObject m_MyCardsBuyButton;
    #endregion

    #region Special Offers
    public GameObject m_SpecialOfferImageOverlay;
    public UITexture m_SpecialOfferImage;
    public GameObject m_SpecialOfferBuyButton;
    public GameObject m_SpecialOfferCancelButton;
    public UILabel m_SpecialOfferTitle;
    public GameObject m_SpecialOfferTitleBG;
    public UILabel m_SpecialOfferPrice;
    public UISprite m_SpecialOfferPriceIcon;

    public GameObject m_SpecialOfferCharacterPanel;
    public SkeletonAnimation m_SpecialOfferCharacter;

    public GameObject m_SpecialOfferLoadingPanel;
    public UILabel m_SpecialOfferLoading;

    public UIScrollView m_SpecialOffersScrollView;
    public UIGrid m_SpecialOffersGrid;
    public UIPanel m_SpecialOffersScrollPanel;

    public GameObject m_SpecialOfferItemPrefab;

    /// <summary>
    /// Offer tiles instantiated by AddOffersToGrid. A purchased character offer's tile is removed
    /// from this list and destroyed.
    /// </summary>
    public List<GameObject> m_SpecialOfferObjects;

    /// <summary>
    /// Panel shown after an offer purchase. Its button label, "My Cards" or "Race Now", also
    /// decides what SpecialOfferSuccessButtonOnTap does.
    /// </summary>
    public GameObject m_SpecialOfferSuccessPanel;
    public UILabel m_SpecialOfferSuccessMessage;
    public GameObject m_SpecialOfferSuccessCharacter;
    public GameObject m_SpecialOfferSuccessButton;
    public GameObject m_SpecialOfferCard1;
    public GameObject m_SpecialOfferCard2;

    public GameObject m_NoOffersScreen;
    #endregion

    #region Popups
    private Action<bool> _AlertPopupCallback;
    #endregion

    #region Native Popups

    private string _PositiveButtonText = string.Empty;
    private string _NegativeButtonText = string.Empty;
    /// <summary>
    /// True while a coin-trade or jade-conversion prompt raised by PurchaseItem is waiting for an
    /// answer.
    /// </summary>
    private bool NotEnoughPopupShown = false;

    #endregion Native Popups

    public FBConnectScript m_FBConnect;
    /// <summary>
    /// Set when the social connect popup is opened from the select button. While it is true, the
    /// back button is forwarded to m_FBConnect.
    /// </summary>
    public bool FBConnectPopupShown = false;

    /// <summary>
    /// Reports the special-offer loading panel, not the purchase overlay. ShowSpecialOffer's image
    /// callback opens the offer only if this panel is still up when the image arrives.
    /// </summary>
    public bool ShowingLoading { get { return m_SpecialOfferLoadingPanel.activeInHierarchy; } }
    /// <summary>
    /// Kept in step by ToggleSpecialOfferContent. While it is true, the back button closes the
    /// offer details before anything else.
    /// </summary>
    public bool SpecialOfferDetailsShown = false;

    #endregion

    #region Private Properties

    #region common

    /// <summary>
    /// False until AddEventListeners runs, so OnCharacterSelect ignores tile taps during the first
    /// half second.
    /// </summary>
    private bool m_IsTouchEnabled;
    #endregion

    #region Character
    /// <summary>
    /// Tiles in the same order as m_Characters. GetCurrentCharacterIndex finds a tile by character
    /// name, and RePopulateMyCharactersGrid rebuilds both lists together.
    /// </summary>
    private List<GameObject> m_MyCharactersList;
    private List<Character> m_Characters;
    /// <summary>
    /// The tile whose details are on screen. OnCharacterSelect and the color and select handlers
    /// read it, so it must first be set by LoadCharacterDetails during PopulateCharacterScreen.
    /// </summary>
    private GameObject m_SelectedCharacterObj;
    private bool refreshMyCharactersGrid = false;
    private bool isFirstCharacterPurchase = false;

    /// <summary>
    /// Used to shrink the previously centred tile and grow the new one through their scale tweens.
    /// </summary>
    private GameObject m_PreviousCenteredObject;
    private GameObject m_CenteredObject;

    /// <summary>
    /// Set by LoadCharacterDetails. It is null before the first details load, which is why the
    /// popup hide and show helpers check it.
    /// </summary>
    private SkeletonAnimation m_CurrentCharacterSkeletonAnimation;

    private string m_CurrentAnimationState;

    /// <summary>
    /// Computed once on the first costumes visit and applied again to the big character on every
    /// details load.
    /// </summary>
    private Vector3 m_CharacterDefaultPosition;
    #endregion
    #region Current Character

    private bool IsCharactersPopulated = false;
    /// <summary>
    /// Matched by Name against a character's atlas name. m_CharacterAppearDefault is used when no
    /// entry matches or the match has no animation.
    /// </summary>
    public List<CharacterAppearParticle> m_CharacterAppearParticles;
    public GameObject m_CharacterAppearDefault;

    #endregion Current Character

    #region Cards

    /// <summary>
    /// m_CardItems is a copy of CardManager.AllCards. The UI list keeps the same order, and the
    /// dictionary is keyed by card Name, so Dictionary.Add throws if two cards share a name.
    /// </summary>
    private List<CardInfo> m_CardItems;

    private List<GameObject> m_UICardItemsList;
    private Dictionary<string, GameObject> m_UICardItemsDictionary;
    private bool IsCardsPopulated;
    private Vector3 m_ScreenSize;
    #endregion
    #region Coins

    private bool IsCoinsPopulated = false;
    #endregion
    #region Jades

    private bool IsJadesPopulated = false;
    #endregion Jades

    #region ColorPicker
    /// <summary>
    /// Color code previewed on the current character. It is empty when the character has no
    /// colorable attachments, which SetSelectButton treats as the default color.
    /// </summary>
    private string SelectedColor;
    #endregion ColorPicker

    #region Taunts
    private bool IsTauntsPopulated = false;
    /// <summary>
    /// Rows built for the open taunt pack. ClearTaunts destroys them whenever another pack is
    /// opened.
    /// </summary>
    private List<GameObject> m_Taunts;
    private List<TauntInfo> m_TauntObjects;
    private TauntInfoPrefab m_SelectedTaunt;
    #endregion Taunts

    #region MyCards
    private bool IsMyCardsPopulated = false;
    #endregion MyCards

    #region Card Purchase
    /// <summary>
    /// True from the start of a pack animation until HideCardsAnimation. OnCardSelect does nothing
    /// while it is set.
    /// </summary>
    private bool m_CardAnimationInProgress;
    #endregion
    #region Pending Purchase Data
    /// <summary>
    /// Set before a purchase starts and read by its callback. MakePurchaseFromServer runs
    /// CleanUpPurchaseItems only after invoking the callback.
    /// </summary>
    private Character CharacterToPurchase;
    private CharacterColor CharacterColorToPurchase;
    private string CardPackId;
    #endregion
    #region Coin Purchase
    /// <summary>
    /// The tapped coin button. PurchaseCoinsSuccessfull reads its item quantity for the particle
    /// burst before the pending fields are cleared.
    /// </summary>
    private StoreItemPrefab m_CoinItemPrefab;
    #endregion

    #region Special Offers
    /// <summary>
    /// Set only when an offer thumbnail finishes downloading, not when the tiles are created.
    /// </summary>
    private bool IsSpecialOfferPopulated = false;
    /// <summary>
    /// When the tapped tile's offer equals this one, ShowSpecialOffer only reopens the details
    /// without loading again. A successful purchase clears it.
    /// </summary>
    private Offer m_SelectedOffer;
    /// <summary>
    /// Filtered offer list, or null until the offers arrive. Purchased character offers are removed
    /// from it.
    /// </summary>
    private List<Offer> SpecialOffers;
    private GameObject m_SelectedOfferGameObject;
    #endregion
    #endregion

    #region Unity Functions
    #region Common
    /// <summary>
    /// Configures the scene once: balances, screen visibility, layouts computed from the background
    /// width, level locks, a direct jump to a requested screen, and the offer and product fetches.
    /// </summary>
    private void Start()
    {
        GameManager.SetBackButtonPressedCallback(BackButtonPressed);
        PlayerProfile.StartSessionConflictCheck = true;
        // Tap handlers are attached 0.5 s later through Invoke. Until then bank taps do nothing
        // and character tiles ignore touches, though the direct screen jumps below still run.
        m_IsTouchEnabled = false;

        AnimateButtons();

        //Set Player Coins and Jades
        m_Coins.text = PlayerProfile.Coins.ToString();
        m_Jades.text = PlayerProfile.Jades.ToString();

        Invoke("AddEventListeners", 0.5f);

        m_StoreSelection.gameObject.SetActive(true);

        //Hide all Screens
        m_CharacterScreen.gameObject.SetActive(false);
        m_CardsScreen.gameObject.SetActive(false);
        m_CoinsScreen.gameObject.SetActive(false);
        m_JadesScreen.gameObject.SetActive(false);
        m_TauntsScreen.gameObject.SetActive(false);
        m_SpecialOffersScreen.gameObject.SetActive(false);
        m_MyCardsScreen.gameObject.SetActive(false);

        // Worked example: a 1280 wide background with 60 wide arrows gives a 1160 wide clip region
        // for the character strip.
        var backgroundWidth = m_BackgroundTexture.width - m_Arrow.width * 2;
        m_CharacterClippedPanel.baseClipRegion = new Vector4(0, 0, backgroundWidth, m_CharacterClippedPanel.baseClipRegion.w);

        m_CardClippedPanel.baseClipRegion = new Vector4(0, 0, m_BackgroundTexture.width, m_CardClippedPanel.baseClipRegion.w);

        //Bank
        int setWidth = m_BackgroundTexture.width;
        if (setWidth >= 1400)
        {
            setWidth -= 300;
        }

        int buttonWidth = setWidth / 3;
        int leftPos = buttonWidth * -1;
        int rightPos = buttonWidth;



        //Bank Buttons Positions
        m_JadesButton.transform.localPosition = new Vector3(leftPos, m_JadesButton.transform.localPosition.y, m_JadesButton.transform.localPosition.z);
        m_TauntsButton.transform.localPosition = new Vector3(rightPos, m_TauntsButton.transform.localPosition.y, m_TauntsButton.transform.localPosition.z);
        m_CostumesButton.transform.localPosition = new Vector3(leftPos, m_CostumesButton.transform.localPosition.y, m_CostumesButton.transform.localPosition.z);
        m_SpecialOfferButton.transform.localPosition = new Vector3(rightPos, m_SpecialOfferButton.transform.localPosition.y, m_SpecialOfferButton.transform.localPosition.z);
        // The locked offers button takes the y and z of the real offers button so it covers that
        // button exactly.
        m_OffersLockedButton.transform.localPosition = new Vector3(rightPos, m_SpecialOfferButton.transform.localPosition.y, m_SpecialOfferButton.transform.localPosition.z);

        //Cards
        var cardPadding = 200;
        if (m_BackgroundTexture.width < 1400)
        {
            cardPadding = 0;
        }

        int cardButtonWidth = (m_BackgroundTexture.width - cardPadding) / 4;
        int centerWidth =  cardButtonWidth / 2 + cardPadding / 2;
        m_MyCardsButton.transform.localPosition = new Vector3(centerWidth, m_MyCardsButton.transform.localPosition.y, m_MyCardsButton.transform.localPosition.z);
 
        m_PackOf3.transform.localPosition = new Vector3(cardButtonWidth * 1 + centerWidth, m_PackOf3.transform.localPosition.y, m_PackOf3.transform.localPosition.z);
        m_PackOf6.transform.localPosition = new Vector3(cardButtonWidth * 2 + centerWidth, m_PackOf6.transform.localPosition.y, m_PackOf6.transform.localPosition.z);
        m_PackOf9.transform.localPosition = new Vector3((cardButtonWidth * 3 + centerWidth), m_PackOf9.transform.localPosition.y, m_PackOf9.transform.localPosition.z);

        // PopulateCardsPanel later overwrites this with (width - 300) / 6 on the first cards
        // visit.
        m_CardItemsGrid.cellWidth = setWidth / 10;

        int unlockLevel = PlayerLevelManager.GetUnlockLevelForFirstCard();

        if (unlockLevel > PlayerLevelManager.CurrentPlayerLevel.Level)
        {
            m_CardsButton.GetComponent<BoxCollider>().enabled = false;
            m_CardsLockedButton.SetActive(true);
            m_CardsLockedButtonText.text = string.Format("Lv {0}", unlockLevel);
            m_SpecialOfferButton.GetComponent<BoxCollider>().enabled = false;
            m_OffersLockedButton.SetActive(true);
            m_OffersLockedButtonText.text = string.Format("Lv {0}", unlockLevel);
        }

        // Each recognised StoreType is cleared before its screen opens, so at most one branch
        // runs. The costumes and collection jumps also record GameEvents.ViaScreen.
        if ("Coins" == GameManager.StoreType)
        {
            GameManager.StoreType = string.Empty;
            CoinsButtonOnTap(null);
        }

        if ("Jade" == GameManager.StoreType)
        {
            GameManager.StoreType = string.Empty;
            JadesButtonOnTap(null);
        }

        if ("Costumes" == GameManager.StoreType)
        {
            GameEvents.ViaScreen = "RaceType";
            GameManager.StoreType = string.Empty;
            CharactersButtonOnTap(null);
        }

        if ("Cards" == GameManager.StoreType)
        {
            GameManager.StoreType = string.Empty;
            CardsButtonOnTap(null);
        }

        if ("Offers" == GameManager.StoreType)
        {
            GameManager.StoreType = string.Empty;
            SpecialOffersButtonOnTap(null);
        }

        if ("MyCards" == GameManager.StoreType)
        {
            GameEvents.ViaScreen = "MyCards";
            GameManager.StoreType = string.Empty;
            MyCardsButtonOnTap(null);
        }

        // Uses the offers already held by NinjumpAPI when present. Otherwise SpecialOffers stays
        // null until the fetch callback runs, and PopulateSpecialOffer handles that case.
        if (null != NinjumpAPI.Offers)
        {
            FilterOffers(NinjumpAPI.Offers);
        }
        else
        {
            NinjumpAPI.GetOffers(delegate(List<Offer> offers)
            {
                FilterOffers(offers);
            });
        }

        // Requests product data early, because OnJadeSelect refuses to buy while
        // ProductFetchedCount is zero.
        PurchaseManager.Instance.RequestProductData();

        GameEvents.LogEvent("StoreShown");
        NinjumpAPI.Status();

        ShowCostumeBadge();
    }

    /// <summary>
    /// Removes the offer with Id "OFF-007" when the player has fewer than six unlocked cards. The
    /// removal acts on the list passed in, and a null list leaves SpecialOffers null.
    /// </summary>
    private void FilterOffers(List<Offer> offers)
    {
        //Filter the 9 cards Offer if not purchasable
        if (null != offers && NinjumpAPI.Player.CardsUnlocked.Count < 6)
        {
            var cardPackOffer = offers.FirstOrDefault(o => o.Id == "OFF-007");

            if (null != cardPackOffer)
            {
                offers.Remove(cardPackOffer);
            }
        }

        SpecialOffers = offers;
    }

    private void ShowCostumeBadge()
    {
        // Cancels any pending Invoke of this method, then shows the badge unless the costumes
        // screen has stored its dismiss flag.
        CancelInvoke("ShowCostumeBadge");

        var dontShow = LocalStorage.Instance.GetBoolOrDefault("dont_show_store_badge");

        if (!dontShow)
        {
            m_CostumesButtonBadge.SetActive(true);
        }
    }

    private void BackButtonPressed()
    {
        BackButtonOnTap(null);
    }

    /// <summary>
    /// Runs JuneFX.PianoEffect over the six bank buttons. The callback given to it destroys the
    /// object it is handed.
    /// </summary>
    private void AnimateButtons()
    {
        var buttons = new List<GameObject>
        {
            m_JadesButton,
            m_CoinsButton,
            m_CostumesButton,
            m_CardsButton,
            m_TauntsButton,
            m_SpecialOfferButton
        };
        
        JuneFX.PianoEffect(buttons, 0f, 1.1f, 1f, 0.15f, 0.075f, go => { Destroy(go); });
    }

    /// <summary>
    /// While the character strip is being dragged, the scale tweens of the previous and current
    /// centred tiles play in reverse so both shrink until CharacterDragFinished grows the new
    /// centre.
    /// </summary>
    private void Update()
    {
        if(Application.isPlaying)
        {
            if (m_CharacterDragablePanel.isDragging) {
                if (null != m_PreviousCenteredObject)
                {
                    m_PreviousCenteredObject.GetComponentInChildren<TweenScale>().Play(false);
                }
                if (null != m_CenteredObject)
                {					                    
                    m_CenteredObject.GetComponentInChildren<TweenScale>().Play(false);
                }
            }    
        }
    }

    /// <summary>
    /// Must run only once, because += would attach every handler a second time. Start schedules it
    /// through Invoke, and CancelInvoke drops any duplicate pending call.
    /// </summary>
    private void AddEventListeners()
    {
        CancelInvoke("AddEventListeners");

        UIEventListener.Get(m_BackButton).onClick += BackButtonOnTap;
        UIEventListener.Get(m_CostumesButton).onClick += CharactersButtonOnTap;
        UIEventListener.Get(m_CardsButton).onClick += CardsButtonOnTap;
        UIEventListener.Get(m_CoinsButton).onClick += CoinsButtonOnTap;
        UIEventListener.Get(m_JadesButton).onClick += JadesButtonOnTap;
        UIEventListener.Get(m_TauntsButton).onClick += TauntsButtonOnTap;
        UIEventListener.Get(m_SpecialOfferButton).onClick += SpecialOffersButtonOnTap;

        //Cards Prefab Buttons
        UIEventListener.Get(m_CardPack3CoinsButton).onClick += CardPack3CoinsOnTap;
        UIEventListener.Get(m_CardPack6CoinsButton).onClick += CardPack6CoinsOnTap;
        UIEventListener.Get(m_CardPack9CoinsButton).onClick += CardPack9CoinsOnTap;

        UIEventListener.Get(m_CardDetailsTexture.gameObject).onClick += OnCardDetailsTap;

        //Taunt
        UIEventListener.Get(m_EquipTauntButton).onClick += EquipTauntButtonOnTap;

        //My Cards
        UIEventListener.Get(m_MyCardsButton).onClick += MyCardsButtonOnTap;
        UIEventListener.Get(m_SpecialOfferBuyButton).onClick += SpecialOfferBuyButtonOnTap;
        UIEventListener.Get(m_MyCardsBuyButton).onClick += MyCardsBuyButtonOnTap;

        //Auto Manual Tap
        UIEventListener.Get(m_AutoTabButton).onClick += AutoTabButtonOnTap;
        UIEventListener.Get(m_ManualTabButton).onClick += ManualTabButtonOnTap;

        //Special Offers
        UIEventListener.Get(m_SpecialOfferImageOverlay).onClick += HideSpecialOffer;
        UIEventListener.Get(m_SpecialOfferCancelButton).onClick += HideSpecialOffer;
        UIEventListener.Get(m_SpecialOfferSuccessButton).onClick += SpecialOfferSuccessButtonOnTap;

        UIEventListener.Get(m_CharacterSelectButton).onClick += CharacterSelectButtonOnTap;

        foreach (var picker in m_ColorPickers)
        {
            UIEventListener.Get(picker).onClick += OnColorPickerTap;
        }

        // Drag-finish recentres the strip and loads the details of the tile that ends up centred.
        m_CharacterDragablePanel.juneOnDragFinished += CharacterDragFinished;
        m_IsTouchEnabled = true;
    }

    /// <summary>
    /// Every bank handler returns early when this is false.
    /// </summary>
    private bool CanProceedToGame()
    {
        return true;
    }

    private void OnDestroy()
    {
    }
    #endregion Common

    #region BankButtons
    #region BankButtons.Characters

    /// <summary>
    /// Opens the costumes screen after a session check and stores the flag that hides the costumes
    /// badge. The first visit also adjusts positions by width and builds the strip.
    /// </summary>
    private void CharactersButtonOnTap(GameObject go)
    {
        if (!NinjumpAPI.IsSessionValid)
        {
            ShowNoConnectionPopup();
            return;
        }

        if (!CanProceedToGame())
        {
            return;
        }

        LocalStorage.Instance.SetBool("dont_show_store_badge", true);

        m_StoreSelection.gameObject.SetActive(false);
        m_CharacterScreen.gameObject.SetActive(true);

        GameEvents.LogEvent("Store-Avatar");

        m_CharacterBG.SetActive(true);

        if (!IsCharactersPopulated)
        {
            m_CharacterDefaultPosition = m_CharacterDetails.m_CharacterSprite.GetComponent<SkeletonAnimation>().
                transform.localPosition;
            
            // Worked example: a local width of 1024 moves the character left by 50. A width of
            // 1150 moves it left by 70 and the name block right by 50. Widths of exactly 1100 or
            // above 1200 take the last branch: left 130 and right 100.
            if (m_BackgroundTexture.localSize.x < 1100)
            {
                m_CharacterDefaultPosition.x -= 50;
            } 
            else if (m_BackgroundTexture.localSize.x > 1100 && m_BackgroundTexture.localSize.x <= 1200)
            {
                m_CharacterDefaultPosition.x -= 70;
                var nameAndButtonPosition = m_CharacterNameAndButton.transform.localPosition;
                nameAndButtonPosition.x += 50;
                m_CharacterNameAndButton.transform.localPosition = nameAndButtonPosition;
            } 
            else
            {
                m_CharacterDefaultPosition.x -= 130;
                var nameAndButtonPosition = m_CharacterNameAndButton.transform.localPosition;
                nameAndButtonPosition.x += 100;
                m_CharacterNameAndButton.transform.localPosition = nameAndButtonPosition;
            }
            
            // Both are hidden before the build. PopulateCharacterScreen turns the list back on,
            // and LoadCharacterDetails turns the details back on.
            m_CharacterDetails.gameObject.SetActive(false);
            m_CharacterItemsList.SetActive(false);
            PopulateCharacterScreen();

            if (string.IsNullOrEmpty(PlayerProfile.CurrentCharacterName))
            {
                isFirstCharacterPurchase = true;
            }
            else
            {
                isFirstCharacterPurchase = false;
            }
        }
    }

    #endregion BankButtons.Characters

    #region BankButtons.Cards

    /// <summary>
    /// Opens the cards screen. Only the first visit builds the grid and aligns it, and the panel
    /// must be built first because AlignCardDragpanel reads the cellWidth it sets.
    /// </summary>
    private void CardsButtonOnTap(GameObject go)
    {
        if (!NinjumpAPI.IsSessionValid)
        {
            ShowNoConnectionPopup();
            return;
        }

        if (!CanProceedToGame())
        {
            return;
        }

        m_StoreSelection.gameObject.SetActive(false);

        m_CardsScreen.gameObject.SetActive(true);

        GameEvents.LogEvent("Store-Cards");

        if (!IsCardsPopulated)
        {
            PopulateCardsScreen();
            AlignCardDragpanel();


            if (PlayerLevelManager.CurrentPlayerLevel.Level < 5)
            {
                m_CardPack6RareMessage.SetActive(false);
                m_CardPack9RareMessage.SetActive(false);
            }
        }
    }

    #endregion BankButtons.Cards

    #region BankButtons.Coins

    /// <summary>
    /// The first visit fills and aligns the coin buttons. Later visits turn off particle effects
    /// left running by earlier purchases, and every visit replays the button animation.
    /// </summary>
    private void CoinsButtonOnTap(GameObject go)
    {
        if (!NinjumpAPI.IsSessionValid)
        {
            ShowNoConnectionPopup();
            return;
        }

        if (!CanProceedToGame())
        {
            return;
        }

        m_StoreSelection.gameObject.SetActive(false);

        m_CoinsScreen.gameObject.SetActive(true);

        GameEvents.LogEvent("Store-Coins");

        if (!IsCoinsPopulated)
        {
            PopulateCoinsScreen();
            AlignCoinDragpanel();
        }
        else
        {
            foreach (var coinItem in m_CoinItems)
            {
                coinItem.GetComponent<StoreItemPrefab>().ParticleEffect.SetActive(false);
            }
        }

        AnimateCoinButtons();
    }

    #endregion BankButtons.Coins

    #region BankButtons.Jades

    /// <summary>
    /// Same pattern as the coins screen: populate and align on the first visit, otherwise reset
    /// leftover particles, then animate.
    /// </summary>
    private void JadesButtonOnTap(GameObject go)
    {
        if (!NinjumpAPI.IsSessionValid)
        {
            ShowNoConnectionPopup();
            return;
        }

        if (!CanProceedToGame())
        {
            return;
        }

        m_StoreSelection.gameObject.SetActive(false);

        m_JadesScreen.gameObject.SetActive(true);

        GameEvents.LogEvent("Store-Jade");

        if (!IsJadesPopulated)
        {
            PopulateJadesScreen();
            AlignJadesDragpanel();
        }
        else
        {
            foreach (var jadeItem in m_JadeItems)
            {
                jadeItem.GetComponent<StoreItemPrefab>().ParticleEffect.SetActive(false);
            }
        }

        AnimateJadeButtons();
    }

    #endregion BankButtons.Jades

    #region BankButtons.Taunts

    /// <summary>
    /// On the first visit, backgrounds wider than 1400 shift the content left. For example, width
    /// 1600 gives extraSpace ((800 - 250) / 2) = 275 and an x of -137.5. Later visits only reload
    /// the character so a changed costume shows.
    /// </summary>
    private void TauntsButtonOnTap(GameObject go)
    {
        if (!NinjumpAPI.IsSessionValid)
        {
            ShowNoConnectionPopup();
            return;
        }

        if (!CanProceedToGame())
        {
            return;
        }

        m_StoreSelection.gameObject.SetActive(false);

        m_TauntsScreen.gameObject.SetActive(true);

        GameEvents.LogEvent("Store-Taunts");

        if (!IsTauntsPopulated)
        {
            int width = m_BackgroundTexture.width;
            if (width > 1400)
            {
                int extraSpace = ((width / 2) - 250) / 2;
                m_CharacterAndTauntContent.transform.localPosition = new Vector3((extraSpace / 2f) * -1, 0, 0);
            }

            PopulateTauntsScreen();
            AlignTauntsScroll();
        }
        else
        {
            SetCharacterForTaunts();
        }
    }
    #endregion BankButtons.Taunts

    #region BankButtons.Special Offers
    /// <summary>
    /// Builds the offer grid on the first visit, or again on later visits while no thumbnail has
    /// finished loading.
    /// </summary>
    private void SpecialOffersButtonOnTap(GameObject go)
    {
        if (!NinjumpAPI.IsSessionValid)
        {
            ShowNoConnectionPopup();
            return;
        }

        if (!CanProceedToGame())
        {
            return;
        }

        m_StoreSelection.gameObject.SetActive(false);

        m_SpecialOffersScreen.gameObject.SetActive(true);

        if (!IsSpecialOfferPopulated)
        {
            PopulateSpecialOffer();
        }
    }
    #endregion BankButtons.Special Offers

    #endregion BankButtons

    #region General Actions
    /// <summary>
    /// Turns off every screen including the selection screen, so each caller must turn on the one
    /// it wants.
    /// </summary>
    private void HideAllScreens()
    {
        m_StoreSelection.gameObject.SetActive(false);
        m_CharacterScreen.gameObject.SetActive(false);
        m_CharacterBG.SetActive(false);
        m_CardsScreen.gameObject.SetActive(false);
        m_CoinsScreen.gameObject.SetActive(false);
        m_JadesScreen.gameObject.SetActive(false);
        m_TauntsScreen.gameObject.SetActive(false);
        m_SpecialOffersScreen.gameObject.SetActive(false);
        m_MyCardsScreen.gameObject.SetActive(false);
    }

    /// <summary>
    /// Checked in priority order: social popup, purchase overlay, open offer details, then scene
    /// exits decided by SceneManager.VIA_SCENE and GameManager.StoreType. A screen only returns to
    /// the selection screen when none of these apply. For example, a collection screen entered from
    /// the main menu goes straight back to it.
    /// </summary>
    private void BackButtonOnTap(GameObject go)
    {
        if (FBConnectPopupShown)
        {
            m_FBConnect.BackButtonPressed();
        }
        else if(ShowingLoading)
        {
            HideLoading();
        }
        else if (SpecialOfferDetailsShown)
        {
            HideSpecialOffer(null);
        }
        else if (SceneManager.VIA_SCENE == "MainMenu" && m_MyCardsScreen.activeInHierarchy)
        {
            SceneManager.VIA_SCENE = string.Empty;
            SceneManager.PopSceneTo("MainMenu", false);
        }
        else if (SceneManager.VIA_SCENE == "RaceSelection" && m_CharacterScreen.activeInHierarchy)
        {
            SceneManager.VIA_SCENE = string.Empty;
            SceneManager.PopScene(false);
        }
        else if ("Cards" == GameManager.StoreType)
        {
            GameManager.StoreType = string.Empty;
            SceneManager.PopSceneTo("MainMenu", false);
        }
        else if (m_StoreSelection.gameObject.activeInHierarchy)
        {
            SceneManager.PopScene(false);
        }
        else if (m_CardsScreen.activeInHierarchy)
        {
            // Stops every coroutine on this behaviour, including card flights and the delayed grid
            // count update, before the pack animation is torn down.
            StopAllCoroutines();
            HideCardsAnimation();
            HideAllScreens();
            m_StoreSelection.SetActive(true);
        }
        else if (m_MyCardsScreen.activeInHierarchy)
        {
            HideAllScreens();
            m_StoreSelection.SetActive(true);
        }
        else
        {
            HideAllScreens();
            m_StoreSelection.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the purchase overlay with "Verifying Purchase..." when no message is given. The
    /// animated characters are dropped to sorting order 0 so the overlay draws above them.
    /// </summary>
    private void ShowLoading(string message = null)
    {
        if (string.IsNullOrEmpty(message))
        {
            message = "Verifying Purchase...";
        }
        PurchaseLoadingLabel.text =  message;

        PurchaseLoading.SetActive(true);

        HideCharacterBehindPopup();
    }

    private void HideLoading()
    {
        PurchaseLoading.SetActive(false);

        ShowCharacterBehindPopup();
    }

    /// <summary>
    /// Forwards to ShowNativePopup with "YES" and "NO" buttons. Note that the icon comes before the
    /// title in the forwarded call.
    /// </summary>
    private void ShowConversionPopup(string title, string icon, string message, Action<bool> action)
    {
        ShowNativePopup(icon, title, message, "YES", "NO", action);
    }
    #endregion

    #region Special Offer
    /// <summary>
    /// Shows the offers when some are held. Otherwise it shows "Checking...", fetches them, filters
    /// them and, if the result is still empty, shows the no-offers screen.
    /// </summary>
    private void PopulateSpecialOffer()
    {
        if (null != SpecialOffers && 0 < SpecialOffers.Count)
        {
            Util.Log("[Store] Calling AddOffersToGrid");
            AddOffersToGrid();

            m_NoOffersScreen.SetActive(false);
        }
        else
        {
            ToggleSpecialOfferContent(false);
            ShowOfferLoading("Checking...");
            Util.Log("Offers not loaded. Fetching.");

            Util.Log("[Store] Fetching offers");

            NinjumpAPI.GetOffers(delegate(List<Offer> offers)
            {
                FilterOffers(offers);

                if (null != SpecialOffers && 0 < SpecialOffers.Count)
                {
                    Util.Log("[Store] Calling AddOffersToGrid");
                    AddOffersToGrid();

                    m_NoOffersScreen.SetActive(false);
                }
                else
                {
                    ToggleSpecialOfferContent(false);
                    HideOfferLoading();

                    m_NoOffersScreen.SetActive(true);
                }
            });
        }
    }

    /// <summary>
    /// Creates one tile per offer under the grid and starts its thumbnail download. Whichever
    /// download finishes first hides the loading panel and marks the screen populated.
    /// </summary>
    private void AddOffersToGrid()
    {

        Util.Log("[Store] Adding offers to grid");
        foreach (var specialOffer in SpecialOffers)
        {
            
            var go = (GameObject)Instantiate(m_SpecialOfferItemPrefab, Vector3.zero, Quaternion.identity);
            go.transform.parent = m_SpecialOffersGrid.transform;
            go.transform.localScale = Vector3.one;
            SpecialOfferItemPrefab prefab = go.GetComponent<SpecialOfferItemPrefab>();
            prefab.OfferItem = specialOffer;

            Util.Log("[Store] downloading: " + specialOffer.ThumbnailImage);

            // The callback receives the tile's own prefab, so each thumbnail updates the tile it
            // belongs to: it enlarges the image by 1.2 and replaces the price with "View Offer".
            prefab.OfferThumbnail.GetComponent<ImageDownloader>().LoadImage(specialOffer.ThumbnailImage, prefab, (status, specialOfferPrefab) =>
            {
                Util.Log("[Store] setting: " + specialOfferPrefab.OfferItem.ThumbnailImage);
                specialOfferPrefab.OfferThumbnail.transform.localScale = new Vector3(1.2f, 1.2f, 1f);

                specialOfferPrefab.OfferPrice.text = "View Offer";
                specialOfferPrefab.OfferPriceIcon.gameObject.SetActive(false);

                HideOfferLoading();
                IsSpecialOfferPopulated = true;
            });

            UIEventListener.Get(go).onClick += ShowSpecialOffer;
            m_SpecialOfferObjects.Add(go);
            m_SpecialOffersGrid.Reposition();
        }

        AlignOffersScroll();
    }

    /// <summary>
    /// The scroll view moves to x -250 while the clip offset moves by +250, which starts the
    /// content from the left edge inside the same visible window.
    /// </summary>
    private void AlignOffersScroll()
    {
        // Aligning the scroll to left
        var pos = m_SpecialOffersScrollView.gameObject.transform.localPosition;
        pos = new Vector3(-250, pos.y, pos.z);
        m_SpecialOffersScrollView.gameObject.transform.localPosition = pos;

        var cr = m_SpecialOffersScrollPanel.clipRange;
        cr.y = 250;
        m_SpecialOffersScrollPanel.clipRange = cr;

        m_SpecialOffersScrollPanel.clipOffset = new Vector2(250, 0);
    }

    /// <summary>
    /// Shows or hides the offer detail parts and records the state in SpecialOfferDetailsShown. The
    /// character panel is touched only when the selected offer animates a character.
    /// </summary>
    private void ToggleSpecialOfferContent(bool isActive)
    {
        m_SpecialOfferBuyButton.SetActive(isActive);
        m_SpecialOfferCancelButton.SetActive(isActive);
        m_SpecialOfferTitle.gameObject.SetActive(isActive);
        m_SpecialOfferTitleBG.gameObject.SetActive(isActive);
        m_SpecialOfferImage.gameObject.SetActive(isActive);
        m_SpecialOfferImageOverlay.SetActive(isActive);
        SpecialOfferDetailsShown = isActive;

        if (null != m_SelectedOffer && null != m_SelectedOffer.OfferCharacter && m_SelectedOffer.IsAnimateCharacter)
        {
            m_SpecialOfferCharacterPanel.SetActive(isActive);
        }
    }

    /// <summary>
    /// Re-tapping the last offer only reopens its details. A new offer sets up its character and
    /// price, then loads its image behind the loading panel and opens the details when the image
    /// arrives.
    /// </summary>
    private void ShowSpecialOffer(GameObject go)
    {
        m_SelectedOfferGameObject = go;
        var offer = go.GetComponent<SpecialOfferItemPrefab>().OfferItem;
        if (offer == m_SelectedOffer)
        {
            ToggleSpecialOfferContent(true);
            return;
        }


        m_SelectedOffer = offer;

        if (m_SelectedOffer.IsAnimateCharacter && null != m_SelectedOffer.OfferCharacter)
        {
            m_SpecialOfferCharacterPanel.SetActive(false);
            var skeletonDataFront = AssetManager.Instance.GetSkeletonDataForFrontCharacter(m_SelectedOffer.OfferCharacter.CharacterAtlas);

            // When the skeleton data is missing, this returns with m_SelectedOffer already set, so
            // the next tap on the same tile takes the reopen path above.
            if (skeletonDataFront == null)
            {
                Util.Log("[SpecialOffers] Front Skeleton data not found");
                return;
            }

            m_SpecialOfferCharacter.skeletonDataAsset = skeletonDataFront;
            m_SpecialOfferCharacter.Reset();
            m_SpecialOfferCharacter.state.SetAnimation(0, "Front", true);
            if (!string.IsNullOrEmpty(m_SelectedOffer.OfferCharacter.DefaultCharacterColorValue))
            {
                m_SelectedOffer.OfferCharacter.SetCharacterColor(m_SpecialOfferCharacter.skeleton, Util.GetColorByCode(m_SelectedOffer.OfferCharacter.DefaultCharacterColorValue));
            }
        }
        else
        {
            m_SpecialOfferCharacterPanel.SetActive(false);
        }

        m_SpecialOfferTitle.text = m_SelectedOffer.Title;

        // For usd offers, the store item's localised price string is preferred. Without a store
        // item it falls back to "$" plus Cost, for example "$4.99". The price icon sprite takes
        // the currency's name.
        if (m_SelectedOffer.Currency == "usd")
        {
            var storeItem = Store.GetStoreItemByIdentifier(m_SelectedOffer.ProductId);

            Debug.Log("[SpecialOffer] " + m_SelectedOffer.ProductId + " isNull:" + (null == storeItem));
            Debug.Log(m_SelectedOffer.ToString());
            if (null == storeItem)
            {
                m_SpecialOfferPrice.text = string.Format("${0}", m_SelectedOffer.Cost);
            }
            else
            {
                m_SpecialOfferPrice.text = storeItem.CurrentPriceStr;
            }
        }
        else
        {
            m_SpecialOfferPrice.text = m_SelectedOffer.Cost.ToString();
        }

        m_SpecialOfferPriceIcon.spriteName = m_SelectedOffer.Currency;
        m_SpecialOfferPriceIcon.MakePixelPerfect();
        ShowOfferLoading("Loading...");
        m_SpecialOfferImage.GetComponent<ImageDownloader>().LoadImage(m_SelectedOffer.ImageURL, (status) =>
        {
            // The details open only if the download succeeded and the offer loading panel is still
            // up. Any other outcome hides the panel and shows a weak-network alert.
            if(status && ShowingLoading)
            {
                m_SpecialOfferImage.MakePixelPerfect();

                ToggleSpecialOfferContent(true);

                HideOfferLoading();

                if (m_SelectedOffer.OfferCharacter != null && m_SelectedOffer.IsAnimateCharacter)
                {
                    m_SpecialOfferCharacterPanel.SetActive(true);
                    if (null != m_SelectedOffer.OfferCharacterColor)
                    {
                        m_SelectedOffer.OfferCharacter.SetCharacterColor(m_SpecialOfferCharacter.skeleton, Util.GetColorByCode(m_SelectedOffer.OfferCharacterColor.ColorValue));
                    }
                }
                else
                {
                    m_SpecialOfferCharacterPanel.SetActive(false);
                }

                GameEvents.LogEvent("Store-SpecialOfferSeen", new Dictionary<string, string>{{"OF",m_SelectedOffer.Id},{"Cost",m_SelectedOffer.Cost + m_SelectedOffer.Currency}});
            }
            else
            {
                HideOfferLoading();

                Etcetera.ShowAlert("Weak network", "Weak network. Cannot load offer.", "Okay");
            }
        });
    }

    private void HideSpecialOffer(GameObject go)
    {
        ToggleSpecialOfferContent(false);
    }

    private void ShowOfferLoading(string message)
    {
        m_SpecialOfferLoading.text = message;
        m_SpecialOfferLoadingPanel.SetActive(true);
        m_SpecialOfferLoadingPanel.collider.enabled = true;
    }

    private void HideOfferLoading()
    {
        m_SpecialOfferLoadingPanel.SetActive(false);
    }

    /// <summary>
    /// Needs a selected offer and a device account. In-app offers become a temporary StoreItem
    /// bought directly with no in-game elements. Other offers become an "offer" GameElement of
    /// quantity 1 and pass through the currency checks.
    /// </summary>
    private void SpecialOfferBuyButtonOnTap(GameObject go)
    {
        if (null == m_SelectedOffer)
        {
            return;
        }

        if (!Etcetera.CheckIfAccountPresent())
        {
            Etcetera.ShowAlert("Not Signed In", "Please login to your Google Account via device settings to make the purchase.", "Ok");
            return;
        }

        ShowLoading();

        StoreItem inAppItem = null;

        Debug.Log("[StoreScene] - SpecialOfferBuyButtonOnTap - " + m_SelectedOffer.GameElementId + " " + m_SelectedOffer.ProductId + " IsInApp " + m_SelectedOffer.IsInAppPurchase);

        GameEvents.ViaScreen = "Store";

        if (m_SelectedOffer.IsInAppPurchase)
        {
            Debug.Log("[StoreScene] - Special Offer with InApp - " + m_SelectedOffer.GameElementId + " " + m_SelectedOffer.ProductId);
            
            inAppItem = new StoreItem();
            inAppItem.Id = m_SelectedOffer.GameElementId;
            inAppItem.Name = m_SelectedOffer.Title;
            inAppItem._DefaultPrice = m_SelectedOffer.Cost;
            inAppItem.ProductId = m_SelectedOffer.ProductId;
            inAppItem.Quantity = 1;

            PurchaseItem(inAppItem, null, true, PurchaseSpecialOfferSuccessfull);
        }
        else
        {
            GameElement gameElement = GameElement.GetElementBy(m_SelectedOffer.GameElementId, "offer", 1, m_SelectedOffer.Currency, m_SelectedOffer.Cost);
            PurchaseItem(gameElement, m_SelectedOffer.Currency, true, PurchaseSpecialOfferSuccessfull);
        }
    }

    /// <summary>
    /// On success it refreshes both balances, closes the details and shows the success panel. A
    /// character offer is also removed from SpecialOffers and its tile destroyed. m_SelectedOffer
    /// is cleared last because the success panel and the logging still read it.
    /// </summary>
    private void PurchaseSpecialOfferSuccessfull(bool status, string[] cardIds, string errorMessage)
    {
        if (status)
        {
            m_Coins.text = PlayerProfile.Coins.ToString();
            AnimateCoinsCount();

            m_Jades.text = PlayerProfile.Jades.ToString();
            AnimateJadesCount();

            ToggleSpecialOfferContent(false);
            m_SpecialOfferCharacterPanel.SetActive(false);

            HideLoading();

            var isCharacterPurchase = null != m_SelectedOffer.OfferCharacter;
            if(isCharacterPurchase)
            {
                RemovePurchasedOffer(m_SelectedOffer.GameElementId);
                m_SpecialOfferObjects.Remove(m_SelectedOfferGameObject);
                NGUITools.Destroy(m_SelectedOfferGameObject);
                m_SpecialOffersGrid.repositionNow = true;
                m_SpecialOffersGrid.Reposition();
                m_SelectedOfferGameObject = null;
            }

            ShowSpecialOfferSuccessful(isCharacterPurchase, m_SelectedOffer.OfferCharacter);

            if (null != m_SelectedOffer && m_SelectedOffer.GameElementId == "OFF-007")
            {
                GameEvents.LogEvent("CardsDollarPurchaseSuccess");
            }
            else
            {
                // The "#.##" format drops trailing zeros: 4.99 gives "4.99", 5 gives "5" and 0
                // gives an empty string.
                GameEvents.LogEvent("OffersPurchaseSucces", new Dictionary<string, string> { { "OfferId", m_SelectedOffer.GameElementId }, { "OfferName", m_SelectedOffer.Description }, { "OfferCurrency", m_SelectedOffer.Currency }, { "OfferValue", m_SelectedOffer.Cost.ToString("#.##") } });
            }

            m_SelectedOffer = null;
        }
        else
        {
            ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
        }
    }

    /// <summary>
    /// Removes the first offer whose GameElementId matches. Null lists and empty ids are ignored.
    /// </summary>
    private void RemovePurchasedOffer(string offerId)
    {
        if (null != SpecialOffers && !string.IsNullOrEmpty(offerId))
        {
            var purchasedOffer = SpecialOffers.FirstOrDefault(o => o.GameElementId == offerId);

            if(null != purchasedOffer)
            {
                SpecialOffers.Remove(purchasedOffer);
            }
        }
    }

    /// <summary>
    /// Card offers show the two card images and a "My Cards" button. Character offers show the new
    /// costume, then hide the panel behind the overlay while UpdateCharacter equips it with its
    /// default color id, which is empty when there is none.
    /// </summary>
    private void ShowSpecialOfferSuccessful(bool isCharacterPurchase, Character character)
    {
        m_SpecialOfferSuccessPanel.SetActive(true);
        if (!isCharacterPurchase)
        {
            m_SpecialOfferSuccessCharacter.SetActive(false);
            m_SpecialOfferSuccessMessage.text = "Purchase successful.\nSee new cards in your\ncollection now.";
            m_SpecialOfferCard1.SetActive(true);
            m_SpecialOfferCard2.SetActive(true);
            m_SpecialOfferSuccessButton.GetComponentInChildren<UILabel>().text = "My Cards";
        }
        else
        {
            m_SpecialOfferSuccessCharacter.SetActive(true);
            m_SpecialOfferSuccessMessage.text = "Your purchase of the\n" + character.Name + " was successful.\nGo race with your\nnew costume now.";
            m_SpecialOfferCard1.SetActive(false);
            m_SpecialOfferCard2.SetActive(false);
            m_SpecialOfferSuccessButton.GetComponentInChildren<UILabel>().text = "Race Now";
            var skeletonDataFront = AssetManager.Instance.GetSkeletonDataForFrontCharacter(character.CharacterAtlas);

            // Missing skeleton data returns here with the panel visible and no equip call made.
            if (skeletonDataFront == null)
            {
                Util.Log("[SpecialOffers] Front Skeleton data not found");
                return;
            }

            var animation = m_SpecialOfferSuccessCharacter.GetComponentInChildren<SkeletonAnimation>();
            animation.skeletonDataAsset = skeletonDataFront;
            animation.Reset();
            animation.state.SetAnimation(0, "Front", true);

            if (!string.IsNullOrEmpty(m_SelectedOffer.OfferCharacter.DefaultCharacterColorValue))
            {
                m_SelectedOffer.OfferCharacter.SetCharacterColor(animation.skeleton, Util.GetColorByCode(m_SelectedOffer.OfferCharacter.DefaultCharacterColorValue));
            }

            m_SpecialOfferSuccessPanel.SetActive(false);
            ShowLoading("Updating Character");

            var colorId = string.Empty;

            if (null != character.DefaultCharacterColor)
            {
                colorId = character.DefaultCharacterColor.Id;
            }

            NinjumpAPI.UpdateCharacter(character.Id, colorId, delegate(bool status)
            {
                HideLoading();

                // The panel returns whatever status the update reports.
                m_SpecialOfferSuccessPanel.SetActive(true);
            });
        }
    }

    private void SpecialOfferSuccessButtonOnTap(GameObject go)
    {
        // Decides on the label that ShowSpecialOfferSuccessful wrote. "race now" pops back to the
        // main menu and pushes race selection; anything else opens the card collection.
        if (m_SpecialOfferSuccessButton.GetComponentInChildren<UILabel>().text.ToLower() == "race now")
        {
            SceneManager.PopScenesTill("MainMenu");

            SceneManager.PushScene("RaceSelection", false);
        }
        else
        {
            m_SpecialOfferSuccessPanel.SetActive(false);
            HideAllScreens();
            MyCardsButtonOnTap(null);
        }
    }

    private void HideSpecialOffersSuccess()
    {
        HideLoading();
    }

    #endregion

    #region MyCards
    /// <summary>
    /// The first visit plays the entry sound and runs the fly-in. Later visits only refresh the
    /// counts.
    /// </summary>
    private void MyCardsButtonOnTap(GameObject go)
    {
        HideAllScreens();
        m_MyCardsScreen.SetActive(true);

        if (!IsMyCardsPopulated)
        {
            PlaySound(m_MyCardsEnterSound);

            PopulateMyCards();
        }
        else
        {
            RepopulateMyCards();
        }
    }

    /// <summary>
    /// Rewrites each count from CardManager, using the card's texture name as the lookup key.
    /// </summary>
    private void RepopulateMyCards()
    {
        foreach (var myCard in m_MyCards)
        {
            MyCardItemPrefab myCardItem = myCard.GetComponent<MyCardItemPrefab>();
            myCardItem.Count.text = CardManager.GetCardByImageName(myCard.GetComponent<UITexture>().mainTexture.name).Count.ToString();
        }
    }

    /// <summary>
    /// Colliders stay off until ShowCardCounts, so no card can be tapped mid-flight. Worked
    /// example: width 1280 gives cardWidth 205 and startPosition 127.5, so card i flies to x =
    /// 127.5 + 205i, at y 480 for even i and 320 for odd i, after 0.2i seconds.
    /// </summary>
    private void PopulateMyCards()
    {
        ToggleMyCards(false);

        float width = (m_BackgroundTexture.width - 50);
        float cardWidth = width / 6;
        int i = 0;

        float startPosition = (cardWidth / 2) + 25;

        foreach (var myCard in m_MyCards)
        {
            Job.Create(AnimateMyCardTop(myCard, startPosition + cardWidth * i, i % 2 == 0 ? 480 : 320, 0.2f * i));

            // Assigned with = rather than +=, so each card keeps exactly one tap handler.
            UIEventListener.Get(myCard).onClick = MyCardOnTap;
            i++;
        }

        // The collapse starts at 2.5 s, after the last of six cards has started at 1.0 s and run
        // its 0.2 s tweens. The counts appear half a second later.
        Invoke("AnimateMyCardsToBottom", 2.5f);
        Invoke("ShowCardCounts", 3f);

        IsMyCardsPopulated = true;
    }

    private void ToggleMyCards(bool isEnabled)
    {
        foreach (var myCard in m_MyCards)
        {
            myCard.GetComponent<BoxCollider>().enabled = isEnabled;
        }
    }

    /// <summary>
    /// Unlocked cards show their count with a bounce-in; locked cards show the level that unlocks
    /// them. Colliders are then enabled and the first card is selected, so m_MyCards must not be
    /// empty.
    /// </summary>
    private void ShowCardCounts()
    {
        foreach (var myCard in m_MyCards)
        {
            MyCardItemPrefab myCardItem = myCard.GetComponent<MyCardItemPrefab>();
            var cardInfo = CardManager.GetCardByImageName(myCard.GetComponent<UITexture>().mainTexture.name);

            if (cardInfo.IsUnlocked)
            {
				myCardItem.Count.text = cardInfo.Count.ToString();

                var tween = myCardItem.CountDetails.AddComponent<TweenScale>();
                tween.from = Vector3.zero;
                tween.to = Vector3.one;
                tween.duration = 0.2f;
                tween.method = global::UITweener.Method.BounceIn;
                tween.PlayForward();

				myCardItem.Locked.SetActive(false);
            }
            else
            {
                myCardItem.Locked.SetActive(true);
                myCardItem.LockedMessage.text = string.Format("{0}", cardInfo.UnlockLevel);
            }
        }

        ToggleMyCards(true);

        MyCardOnTap(m_MyCards[0]);
    }

    /// <summary>
    /// Clears VIA_SCENE before switching to the cards screen.
    /// </summary>
    private void MyCardsBuyButtonOnTap(GameObject go)
    {
        SceneManager.VIA_SCENE = string.Empty;
        HideAllScreens();
        CardsButtonOnTap(null);
    }

    /// <summary>
    /// Plays the select sound and fills the detail panel from the tapped card's texture name.
    /// </summary>
    private void MyCardOnTap(GameObject go)
    {
        var cardName = go.GetComponent<UITexture>().mainTexture.name;
        PlaySound(m_MyCardsSelectCardSound);
        m_MyCardDetails.SetActive(true);
        m_MyCardsBuyButton.SetActive(true);
        SetCardDetails(cardName);

    }

    private void SetCardDetails(string cardName)
    {
        m_MyCard.mainTexture = AssetManager.Instance.GetCardByName(cardName);
        m_MyCardLabel.text = CardManager.GetCardByImageName(cardName).Description;
    }

    private void AnimateMyCardsToBottom()
    {
        int i = 0;
        PlaySound(m_MyCardsCollapseSound);

        foreach (var myCard in m_MyCards)
        {
            Job.Create(AnimateMyCardBottom(myCard, (0.075f) * i));
            i++;
        }

    }

    /// <summary>
    /// After its delay, adds new scale, rotation and position tweens. The card grows from zero to
    /// 0.7, spins a full turn on every axis and flies from the origin to (x, y). A card destroyed
    /// during the delay is skipped.
    /// </summary>
    private IEnumerator AnimateMyCardTop(GameObject card, float x, float y, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (null != card)
        {
            var scale = card.AddComponent<TweenScale>();
            scale.from = Vector3.zero;
            scale.to = new Vector3(.7f, .7f, .7f);
            scale.duration = 0.2f;

            var rotate = card.AddComponent<TweenRotation>();
            rotate.from = Vector3.zero;
            rotate.to = new Vector3(360, 360, 360);
            rotate.duration = 0.2f;

            var position = card.AddComponent<TweenPosition>();
            position.from = Vector3.zero;
            position.to = new Vector3(x, y, 0);
            position.duration = 0.2f;

            scale.PlayForward();
            rotate.PlayForward();
            position.PlayForward();
        }
    }

    /// <summary>
    /// Reads the card's position only after its delay, so it starts from where the fly-in ended. It
    /// then shrinks from 0.7 to 0.6 and drops to y 150, keeping x.
    /// </summary>
    private IEnumerator AnimateMyCardBottom(GameObject card, float delay)
    {
        yield return new WaitForSeconds(delay);

        var scale = card.AddComponent<TweenScale>();
        scale.from = new Vector3(.7f, .7f, .7f);
        scale.to = new Vector3(.6f, .6f, .6f);
        scale.duration = 0.1f;

        var pos = card.transform.localPosition;
        var position = card.AddComponent<TweenPosition>();
        position.from = pos;
        position.to = new Vector3(pos.x, 150, pos.z);
        position.duration = 0.1f;

        scale.PlayForward();
        position.PlayForward();
    }
    #endregion

    #region Manual - Auto Toggler
    /// <summary>
    /// The active tab gets depth 1 to draw above the inactive tab's depth -1. The first manual pack
    /// is then opened.
    /// </summary>
    private void ManualTabButtonOnTap(GameObject go)
    {
        var sprite = m_ManualTabButton.GetComponentInChildren<UISprite>();
        sprite.depth = 1;
        sprite.spriteName = "active_tab";
        sprite.flip = UISprite.Flip.Nothing;

        sprite = m_AutoTabButton.GetComponentInChildren<UISprite>();
        sprite.depth = -1;
        sprite.spriteName = "inactive_tab";
        sprite.flip = UISprite.Flip.Nothing;

        m_ManualTauntPacksContent.SetActive(true);
        m_AutoTauntPacksContent.SetActive(false);

        TauntPackClicked(m_ManualTauntPacks[0]);
    }

    /// <summary>
    /// Mirror of the manual tab: both sprites are flipped horizontally and the first auto pack is
    /// opened.
    /// </summary>
    private void AutoTabButtonOnTap(GameObject go)
    {
        var sprite = m_ManualTabButton.GetComponentInChildren<UISprite>();
        sprite.depth = -1;
        sprite.spriteName = "inactive_tab";
        sprite.flip = UISprite.Flip.Horizontally;

        sprite = m_AutoTabButton.GetComponentInChildren<UISprite>();
        sprite.depth = 1;
        sprite.spriteName = "active_tab";
        sprite.flip = UISprite.Flip.Horizontally;

        m_ManualTauntPacksContent.SetActive(false);
        m_AutoTauntPacksContent.SetActive(true);

        TauntPackClicked(m_AutoTauntPacks[0]);
    }
    #endregion

    #region TauntsScroll
    /// <summary>
    /// Moves the taunt list to y 180 and its clip range to -180 by the opposite amount.
    /// </summary>
    private void AlignTauntsScroll()
    {
        // Aligning the scroll to left
        var pos = m_TauntsScroll.gameObject.transform.localPosition;
        pos = new Vector3(pos.x, 180, pos.z);
        m_TauntsScroll.gameObject.transform.localPosition = pos;

        var cr = m_TauntsPanel.clipRange;
        cr.y = -180;
        m_TauntsPanel.clipRange = cr;
    }
    #endregion
    #region Taunts
    /// <summary>
    /// Shows the equipped costume's front animation in the equipped color. When the skeleton data
    /// is missing, it logs and leaves the previous character in place.
    /// </summary>
    private void SetCharacterForTaunts()
    {
        var skeletonDataFront = AssetManager.Instance.GetSkeletonDataForFrontCharacter(PlayerProfile.CurrentCharacter.CharacterAtlas);

        if (skeletonDataFront == null)
        {
            Util.Log("[StoreScene] Front Skeleton data not found");
            return;
        }

        m_TauntsCharacter.skeletonDataAsset = skeletonDataFront;
        m_TauntsCharacter.Reset();
        PlayerProfile.CurrentCharacter.SetCharacterColor(m_TauntsCharacter.skeleton, Util.GetColorByCode(PlayerProfile.CurrentCharacterColor));
        m_TauntsCharacter.state.SetAnimation(0, "Front", true);
    }

    /// <summary>
    /// Pairs button i with pack i in each tab, opens the first manual pack and marks the screen
    /// populated. The indent of the first pack button is applied again after 0.1 s.
    /// </summary>
    private void PopulateTauntsScreen()
    {
        SetCharacterForTaunts();
        var packs = TauntPackManager.ManualPacks;

        m_ManualTauntPacksContent.SetActive(true);

        {
            int i = 0;
            foreach (var packButton in m_ManualTauntPacks)
            {
                var prefab = packButton.GetComponent<TauntPackItemPrefab>();
                var tauntPack = packs[i];
                prefab.Button.spriteName = "button";
                prefab.Name.text = tauntPack.Name;
                prefab.TauntPack = tauntPack;

                UIEventListener.Get(packButton).onClick += TauntPackClicked;

                ++i;
            }
        }

        packs = TauntPackManager.AutoPacks;

        {
            int i = 0;
            foreach (var packButton in m_AutoTauntPacks)
            {
                var prefab = packButton.GetComponent<TauntPackItemPrefab>();
                var tauntPack = packs[i];
                prefab.Button.spriteName = "button";
                prefab.Name.text = tauntPack.Name;
                prefab.TauntPack = tauntPack;

                UIEventListener.Get(packButton).onClick += TauntPackClicked;

                ++i;
            }
        }


        TauntPackClicked(m_ManualTauntPacks[0]);

        IsTauntsPopulated = true;

        Invoke("PositionFirstTauntPackButton", 0.1f);
    }

    /// <summary>
    /// Called after each rebuild of the rows. The rows are always new objects, so handlers are
    /// never doubled.
    /// </summary>
    private void AddListenersForTaunts()
    {
        foreach (var tauntPrefabGo in m_Taunts)
        {
            UIEventListener.Get(tauntPrefabGo).onClick += TauntClicked;
        }
    }

    private void TauntPackClicked(GameObject go)
    {
        Vector3 pos = m_TauntPackArrow.transform.localPosition;
        m_TauntPackArrow.transform.localPosition = new Vector3(pos.x, go.transform.localPosition.y, pos.z);

        PopulateTaunts(go);
    }

    /// <summary>
    /// Applies again the 20 unit indent that PopulateTaunts gives the selected first pack.
    /// </summary>
    private void PositionFirstTauntPackButton()
    {
        var pos = m_ManualTauntPacks[0].transform.localPosition;
        m_ManualTauntPacks[0].transform.localPosition = new Vector3(20, pos.y, pos.z);
    }

    /// <summary>
    /// Returns every pack button in both tabs to the plain sprite at x 0 before one is marked
    /// selected.
    /// </summary>
    private void ResetTauntPackButtons()
    {
        foreach (var tauntPackButton in m_ManualTauntPacks)
        {
            tauntPackButton.GetComponent<TauntPackItemPrefab>().Button.spriteName = "button";
            var pos = tauntPackButton.transform.localPosition;
            tauntPackButton.transform.localPosition = new Vector3(0, pos.y, pos.z);
        }

        foreach (var tauntPackButton in m_AutoTauntPacks)
        {
            tauntPackButton.GetComponent<TauntPackItemPrefab>().Button.spriteName = "button";
            var pos = tauntPackButton.transform.localPosition;
            tauntPackButton.transform.localPosition = new Vector3(0, pos.y, pos.z);
        }

    }

    /// <summary>
    /// Rebuilds the rows of the tapped pack. The row whose text equals the player's taunt for that
    /// pack is checked and selected. With no match, the first row is selected, so a pack must
    /// contain at least one taunt.
    /// </summary>
    private void PopulateTaunts(GameObject go)
    {
        ResetTauntPackButtons();

        var pos = go.transform.localPosition;
        go.transform.localPosition = new Vector3(20, pos.y, pos.z);

        var prefab = go.GetComponent<TauntPackItemPrefab>();

        prefab.Button.spriteName = "button_selected";

        ClearTaunts();
        var pack = prefab.TauntPack;
        var userTaunt = NinjumpAPI.Player.GetTauntByPackName(pack.Name);

        var userTauntIndex = 0;
        var tauntIndex = 0;
        foreach (var taunt in pack.Taunts)
        {
            var tuantPrefabGo = (GameObject)Instantiate(m_TauntItemPrefab, Vector3.zero, Quaternion.identity);
            tuantPrefabGo.transform.parent = m_TauntsGrid.transform;
            tuantPrefabGo.transform.localScale = Vector3.one;

            var tauntPrefab = tuantPrefabGo.GetComponent<TauntInfoPrefab>();
            // The label shows "{ninja}" where the stored text has "<ninja>"; the stored taunt
            // keeps the original text.
            tauntPrefab.TauntLabel.text = taunt.Taunt.Replace("<ninja>", "{ninja}");
            tauntPrefab.Taunt = taunt;

            if (userTaunt == taunt.Taunt)
            {
                tauntPrefab.Checked.SetActive(true);
                userTauntIndex = tauntIndex;
            }

            m_Taunts.Add(tuantPrefabGo);
            m_TauntsGrid.Reposition();

            tauntIndex++;
        }

        AddListenersForTaunts();

        TauntClicked(m_Taunts[userTauntIndex]);
    }

    /// <summary>
    /// Creates the list on first use. Old rows are detached before Destroy because Unity removes
    /// destroyed objects only at the end of the frame, and the grid's Reposition in the same frame
    /// would otherwise still count them.
    /// </summary>
    private void ClearTaunts()
    {
        if (null == m_Taunts)
        {
            m_Taunts = new List<GameObject>();
        }
        else
        {
            foreach (var tauntPrefab in m_Taunts)
            {
                tauntPrefab.transform.parent = null;
                Destroy(tauntPrefab);
            }

            m_Taunts.Clear();
        }
    }

    private void ClearCheckedTaunts()
    {
        foreach (var tauntPrefab in m_Taunts)
        {
            var prefab = tauntPrefab.GetComponent<TauntInfoPrefab>();
            prefab.Checked.SetActive(false);
        }
    }

    /// <summary>
    /// Copies the row text into the speech bubble, recomputes the button, paints every label black
    /// and the chosen one green, and logs the tap.
    /// </summary>
    private void TauntClicked(GameObject go)
    {
        m_SelectedTaunt = go.GetComponent<TauntInfoPrefab>();
        m_Speech.text = m_SelectedTaunt.TauntLabel.text;

        SetTauntButtonText();

        foreach (var tauntPrefabGo in m_Taunts)
        {
            tauntPrefabGo.GetComponent<TauntInfoPrefab>().TauntLabel.color = Color.black;
        }

        m_SelectedTaunt.TauntLabel.color = Util.GetColorByCode("006f01");

        GameEvents.LogEvent("Store-Taunts-Tap", new Dictionary<string, string>{{"Uid",m_SelectedTaunt.Taunt.Id},{"Cost",m_SelectedTaunt.Taunt.CurrencyType == "coin" ? "50C":"1J"}});
    }

    /// <summary>
    /// Acts on the button text: "SELECTED" does nothing, "SELECT" equips through the server, and a
    /// price or "FREE" buys first and equips in TauntPurchaseSuccesfull.
    /// </summary>
    private void EquipTauntButtonOnTap(GameObject go)
    {
        if (m_TauntPrice.text == "SELECTED")
        {
            return;
        }

        if (m_TauntPrice.text == "SELECT")
        {
            ShowLoading("Updating Taunt...");
            NinjumpAPI.UpdateTaunt(m_SelectedTaunt.Taunt.Id, TauntUpdateSuccessfull);
        }
        else
        {

            ShowLoading();

            GameEvents.ViaScreen = "Store";

            PurchaseItem(m_SelectedTaunt.Taunt.Id, m_SelectedTaunt.Taunt.CurrencyType, false, TauntPurchaseSuccesfull);
        }
    }

    /// <summary>
    /// Worked cases: bought and equipped gives "SELECTED" and ticks the row; bought but not
    /// equipped gives "SELECT"; unbought with CurrencyValue 0 gives "FREE"; otherwise the price,
    /// for example "50", is shown with its currency icon and the label moves to x 25.
    /// </summary>
    private void SetTauntButtonText()
    {
        var currencyType = m_SelectedTaunt.Taunt.CurrencyType;
        var label = m_SelectedTaunt.Taunt.CurrencyValue.ToString();
        var showPriceIcon = false;

        var pos = m_TauntPrice.transform.localPosition;

        if (m_SelectedTaunt.Taunt.IsPurchased)
        {
            var userTaunt = NinjumpAPI.Player.GetTauntByPackName(m_SelectedTaunt.Taunt.PackInfo.Name);
            if (userTaunt == m_SelectedTaunt.Taunt.Taunt)
            {
                label = "SELECTED";

                m_SelectedTaunt.Checked.SetActive(true);
            }
            else
            {
                label = "SELECT";
            }

            pos.x = 0;
        }
        else if (m_SelectedTaunt.Taunt.CurrencyValue == 0)
        {
            label = "FREE";
            pos.x = 0;
        }
        else
        {
            showPriceIcon = true;
            pos.x = 25;
        }

        if (showPriceIcon)
        {
            m_TauntPriceIcon.gameObject.SetActive(true);
        }
        else
        {
            m_TauntPriceIcon.gameObject.SetActive(false);
        }


        // The icon sprite is set even when it is hidden, using the lower-cased currency type as
        // the sprite name.
        m_TauntPriceIcon.spriteName = currencyType.ToLower();
        m_TauntPriceIcon.MakePixelPerfect();

        m_TauntPrice.text = label;

        m_TauntPrice.transform.localPosition = pos;
    }

    /// <summary>
    /// MakePurchaseFromServer hides the overlay before calling this, so on success it is shown
    /// again while the new taunt is equipped.
    /// </summary>
    private void TauntPurchaseSuccesfull(bool status, string[] cardIds, string errorMessage)
    {
        if (status)
        {
            ShowLoading("Updating Taunt...");
            m_Coins.text = PlayerProfile.Coins.ToString();
            AnimateCoinsCount();

            m_Jades.text = PlayerProfile.Jades.ToString();
            AnimateJadesCount();

            NinjumpAPI.UpdateTaunt(m_SelectedTaunt.Taunt.Id, TauntUpdateSuccessfull);
            GameEvents.LogEvent("TauntsPurchaseSuccess");

        }
        else
        {
            ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
        }
    }

    /// <summary>
    /// On success, the button text is recomputed, every tick is cleared and only the selected row
    /// is ticked again.
    /// </summary>
    private void TauntUpdateSuccessfull(bool status)
    {
        HideLoading();

        if (status)
        {
            SetTauntButtonText();
            ClearCheckedTaunts();

            m_SelectedTaunt.Checked.SetActive(true);
        }
        else
        {
            ShowNativePopup(string.Empty, "Error", string.Format("Error while updating Taunt. Please try again."), "OK", string.Empty, null);
        }
    }
    #endregion

    #region Card Logic

    /// <summary>
    /// Worked example: width 1280 gives cellWidth (1280 - 300) / 6 = 163, so the panel moves to x
    /// -407.5 (two and a half cells) and the clip range to 407.5. It relies on PopulateCardsPanel
    /// having set cellWidth first.
    /// </summary>
    private void AlignCardDragpanel()
    {
        int width = m_BackgroundTexture.width;

        var pos = m_CardDragablePanel.gameObject.transform.localPosition;
        pos = new Vector3(-1 * m_CardItemsGrid.cellWidth / 2f * 5, pos.y, pos.z);

        m_CardDragablePanel.gameObject.transform.localPosition = pos;

        var cr = m_CardClippedPanel.clipRange;
        cr.x = pos.x * -1;
        m_CardClippedPanel.clipRange = cr;
    }

    /// <summary>
    /// Marks the screen populated first, then copies the card list and starts empty UI collections
    /// before building the tiles.
    /// </summary>
    private void PopulateCardsScreen()
    {
        CancelInvoke("PopulateCardsScreen");
        IsCardsPopulated = true;
        m_CardItems = new List<CardInfo>(CardManager.AllCards);

        m_UICardItemsList = new List<GameObject>();
        m_UICardItemsDictionary = new Dictionary<string, GameObject>();

        PopulateCardsPanel();
    }

    /// <summary>
    /// Tiles are scale 1 above width 1400 and 0.8 otherwise, a choice AnimateSmallCard matches. The
    /// panel is hidden at the end and shown only while a pack animation runs.
    /// </summary>
    private void PopulateCardsPanel()
    {
        int width = m_BackgroundTexture.width;

        //cell width on Load Cards Screen to be Set from here
        m_CardItemsGrid.cellWidth = (width - 300) / 6;

        foreach (var cardItem in m_CardItems)
        {
            var go = Instantiate(m_CardsItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            go.transform.parent = m_CardItemsGrid.transform;
            go.transform.localPosition = Vector3.zero;

            if (width > 1400)
            {
                go.transform.localScale = Vector3.one;
            }
            else
            {
                go.transform.localScale = new Vector3(.8f, .8f, .8f);
            }

            UIEventListener.Get(go).onClick += OnCardSelect;

            PopulateCardItems(cardItem, go);

            if(null != m_UICardItemsList)
            {
                m_UICardItemsList.Add(go);
            }

            if (null != m_UICardItemsDictionary)
            {
                m_UICardItemsDictionary.Add(cardItem.Name, go);
            }

            m_CardItemsGrid.GetComponent<UIGrid>().Reposition();
        }

        m_CardDragablePanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills a tile's image, count and CardInfo. It is static so it works on any tile object.
    /// </summary>
    public static void PopulateCardItems(CardInfo cardInfo, GameObject go)
    {
        var prefab = go.GetComponent<LobbyCardItem>();
        prefab.m_CardBG.mainTexture = AssetManager.Instance.GetCardByName(cardInfo.CardImage);
        prefab.m_CardCount.text = cardInfo.Count.ToString();
        prefab.m_CardInfo = cardInfo;
    }

    /// <summary>
    /// After 4 s, adds to each tile's displayed count the number of times its card id appears in
    /// the batch. For example, a tile showing "2" with ids [a, a, b] becomes 4 for card a. The
    /// count is parsed back from the label's text.
    /// </summary>
    private IEnumerator RePopulateCardsGrid(List<CardInfo> cards)
    {
        yield return new WaitForSeconds(4f);
        var cardIds = cards.Select(c => c.Id).ToList();

        foreach (var lobbyCardObj in m_UICardItemsList)
        {
            var lobbyCardItem = lobbyCardObj.GetComponent<LobbyCardItem>();
            var count = Convert.ToInt32(lobbyCardItem.m_CardCount.text);

            count += cardIds.Count(c => c == lobbyCardItem.m_CardInfo.Id);

            lobbyCardItem.m_CardCount.text = count.ToString();
        }
    }

	/// <summary>
	/// Ignored while a pack animation is running; otherwise shows the enlarged card and plays its
	/// scale tween forward.
	/// </summary>
	private void OnCardSelect(GameObject go)
	{
	    if (!m_CardAnimationInProgress)
	    {
            m_CardDetails.SetActive(true);
            var cardName = go.GetComponent<LobbyCardItem>().m_CardInfo.CardImage;
            m_CardDetailsTexture.mainTexture = AssetManager.Instance.GetCardByName(cardName);
            m_CardDetails.GetComponentInChildren<TweenScale>().PlayForward();
	    }
	}

    private void OnCardDetailsTap(GameObject go)
    {
        m_CardDetails.GetComponentInChildren<TweenScale>().PlayReverse();

        Invoke("HideCardDetails", 1f);
    }

    private void HideCardDetails()
    {
        m_CardDetails.SetActive(false);
    }
    #endregion
    #region Cards.Popups
    /// <summary>
    /// On a true response it switches to the coins screen. Either way, the characters return in
    /// front of popups.
    /// </summary>
    private void GetMoreCoinsOnTap(bool response)
    {
        if (response)
        {
            HideAllScreens();
            CoinsButtonOnTap(null);
        }

        ShowCharacterBehindPopup();
    }

    /// <summary>
    /// Same as the coins handler, but opens the jade screen.
    /// </summary>
    private void GetMoreJadesOnTap(bool response)
    {

        if (response)
        {
            HideAllScreens();
            JadesButtonOnTap(null);
        }

        ShowCharacterBehindPopup();
    }

    #endregion

    #region Card Animation
    private void HideCardPacksAndButtons()
    {
        m_CardPacks.SetActive(false);
        m_MyCardsButton.SetActive(false);
    }

    private void ShowCardPacksAndButtons()
    {
        m_CardPacks.SetActive(true);
        m_MyCardsButton.SetActive(true);
    }

    /// <summary>
    /// The purchase sound plays before the status is checked, so it also plays on failure. On
    /// success the pack animation is instantiated under the cards screen and fed the bought cards.
    /// </summary>
    private void PurchaseCardPackSuccessfull(bool status, string[] cardIds, string message)
    {
        HideLoading();
        PlaySound(m_BoostCardPurchaseSound);

        if (status)
        {
            // CardPackId is still set here because the pending fields are cleared only after this
            // callback returns.
            AppEvents.LogEvent("CardPurchase", CardPackId);
            m_Coins.text = PlayerProfile.Coins.ToString();

            m_Jades.text = PlayerProfile.Jades.ToString();

            HideCardPacksAndButtons();
            m_CardsAnimation = Instantiate(m_CardsAnimationPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            m_CardsAnimation.transform.parent = m_CardsScreen.transform;
            m_CardsAnimation.transform.localScale = Vector3.one;

            var cards = CardManager.GetCardsFromIds(cardIds);
            PopulateCardsInAnimation(cards);

            GameEvents.LogEvent("CardsPurchaseSuccess");
        }
        else
        {
            ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
        }
    }

    /// <summary>
    /// Records the pack id for the success log, then buys it by id through the element lookup.
    /// </summary>
    private void PurchaseCardPack(string id, string currencyType)
    {
        CardPackId = id;
        PurchaseItem(id, currencyType, false, PurchaseCardPackSuccessfull);
    }

    private void CardPack3CoinsOnTap(GameObject go)
    {
        Util.Log("CardPack3 coins");
        PurchaseCardPack(Store.PackOf3Cards, "coin");
    }

    private void CardPack6CoinsOnTap(GameObject go)
    {
        PurchaseCardPack(Store.PackOf6Cards, "coin");
    }

    private void CardPack9CoinsOnTap(GameObject go)
    {
        PurchaseCardPack(Store.PackOf9Cards, "coin");
    }

    /// <summary>
    /// Worked example: nine cards give three batches starting at 0, 4.5 and 9 s, using pack sprites
    /// "9cards", "6cards" and "3cards", and the teardown is invoked at 15 s. Six cards give two
    /// batches and a 10 s teardown. Integer division drops any cards beyond a multiple of three,
    /// and the image table only has rows for one to three batches.
    /// </summary>
    private void PopulateCardsInAnimation(List<CardInfo> cards)
    {

        m_CardAnimationInProgress = true;

        m_CardDragablePanel.gameObject.SetActive(true);
        var cardsAnimation = m_CardsAnimation.GetComponent<CardsAnimation>();
        cardsAnimation.m_CardPack.spriteName = string.Format("{0}cards", cards.Count);

        var cardsIterations = cards.Count / 3;
        var images = new string[][] { new[] { "3cards" }, new[] { "6cards", "3cards" }, new[] { "9cards", "6cards", "3cards" } };

        m_BackButton.SetActive(false);

        for (int j = 0; j < cardsIterations; j++)
        {
            StartCoroutine(Animate3Cards(cardsAnimation, m_BackgroundTexture.width, j * 4.5f, images[cardsIterations - 1][j], cards.Skip(j * 3).Take(3).ToList()));
        }


        Invoke("HideCardsAnimation", 5f * cardsIterations);
    }

    /// <summary>
    /// The first batch uses the animation as instantiated. Later batches rewind every tween and
    /// swap the pack sprite first. Worked example: width 1280 gives perCardWidth 426 and offset
    /// 106, so the three cards fly to x 106, 532 and 958, starting at 0, 0.5 and 1.0 s.
    /// </summary>
    private IEnumerator Animate3Cards(CardsAnimation cardsAnimation, int width, float delay, string packImage, List<CardInfo> Cards)
    {
        yield return new WaitForSeconds(delay);

        if (delay > 0)
        {
            ResetCards(cardsAnimation);
            cardsAnimation.m_CardPack.spriteName = packImage;
        }

        var perCardWidth = width / 3;
        var offset = perCardWidth / 4;

        var cards = Cards;

        var uiCards = new[] { cardsAnimation.m_Card1, cardsAnimation.m_Card2, cardsAnimation.m_Card3 };
        var uiCardFronts = new[] { cardsAnimation.m_Card1Front, cardsAnimation.m_Card2Front, cardsAnimation.m_Card3Front };
        var uiCardBacks = new[] { cardsAnimation.m_Card1Back, cardsAnimation.m_Card2Back, cardsAnimation.m_Card3Back };

        // Each batch must hold exactly three cards, because cards[i] is read for i from 0 to 2.
        for (int i = 0; i < 3; i++)
        {
            StartCoroutine(AnimateCard(uiCards[i], uiCardFronts[i], uiCardBacks[i],
                                       cards[i].CardImage, cards[i].Name, offset + (i * perCardWidth), i * 0.5f, cardsAnimation.m_CardsFlySound));
        }

        StartCoroutine(RePopulateCardsGrid(Cards));
    }

    

    /// <summary>
    /// Timeline after initialDelay: sound and flight to (offset, 370) with scale; at 0.7 s the back
    /// flips; at 0.8 s the front flips; at 2.3 s the front shrinks and the card flies to its grid
    /// slot; at 2.6 s the grid tile pulses. The dictionary lookup throws if name is not a key.
    /// </summary>
    private IEnumerator AnimateCard(GameObject card, UITexture cardFront, UITexture cardBack, string image, string name, int offset, float initialDelay, AudioClip sound)
    {
        yield return new WaitForSeconds(initialDelay);

        if (Settings.IsSoundFxOn)
        {
            m_AudioSource.PlayOneShot(sound);
        }

        cardFront.mainTexture = AssetManager.Instance.GetCardByName(image);

        var card1Pos = new Vector3(offset, 370, 0);
        card.GetComponent<TweenPosition>().from = Vector3.zero;
        card.GetComponent<TweenPosition>().to = card1Pos;
        card.GetComponent<TweenPosition>().PlayForward();

        card.GetComponent<TweenScale>().PlayForward();

        yield return new WaitForSeconds(.7f);

        cardBack.GetComponent<TweenRotation>().PlayForward();
        yield return new WaitForSeconds(.1f);
        cardFront.GetComponent<TweenRotation>().PlayForward();

        yield return new WaitForSeconds(1.5f);

        cardFront.GetComponent<TweenScale>().PlayForward();

        PositionCardToScrollList(card, name, card1Pos);

        yield return new WaitForSeconds(.3f);

        AnimateSmallCard(m_UICardItemsDictionary[name]);
    }

    /// <summary>
    /// Rewinds the scale, position and rotation tweens of all three cards so the next batch can
    /// play them forward again.
    /// </summary>
    private void ResetCards(CardsAnimation cardsAnimation)
    {
        cardsAnimation.m_Card1.GetComponent<TweenScale>().ResetToBeginning();
        cardsAnimation.m_Card2.GetComponent<TweenScale>().ResetToBeginning();
        cardsAnimation.m_Card3.GetComponent<TweenScale>().ResetToBeginning();

        cardsAnimation.m_Card1.GetComponent<TweenPosition>().ResetToBeginning();
        cardsAnimation.m_Card2.GetComponent<TweenPosition>().ResetToBeginning();
        cardsAnimation.m_Card3.GetComponent<TweenPosition>().ResetToBeginning();

        cardsAnimation.m_Card1Front.GetComponent<TweenScale>().ResetToBeginning();
        cardsAnimation.m_Card2Front.GetComponent<TweenScale>().ResetToBeginning();
        cardsAnimation.m_Card3Front.GetComponent<TweenScale>().ResetToBeginning();

        cardsAnimation.m_Card1Front.GetComponent<TweenRotation>().ResetToBeginning();
        cardsAnimation.m_Card2Front.GetComponent<TweenRotation>().ResetToBeginning();
        cardsAnimation.m_Card3Front.GetComponent<TweenRotation>().ResetToBeginning();

        cardsAnimation.m_Card2Back.GetComponent<TweenRotation>().ResetToBeginning();
        cardsAnimation.m_Card1Back.GetComponent<TweenRotation>().ResetToBeginning();
        cardsAnimation.m_Card3Back.GetComponent<TweenRotation>().ResetToBeginning();
    }

    /// <summary>
    /// Target x is the start offset (220, or 250 above width 1400) plus cellWidth times the tile
    /// index. For example, cellWidth 163 and index 4 give 220 + 652 = 872.
    /// </summary>
    private void PositionCardToScrollList(GameObject go, string cardName, Vector3 fromPos)
    {
        var width = m_BackgroundTexture.width;
        int startOffset = 220;
        if (width > 1400)
        {
            startOffset = 250;
        }
        var x = startOffset + m_CardItemsGrid.cellWidth * GetCardIndex(cardName);
        var toPos = new Vector3(x, 0, 0);
        var cardTweenPosition = go.AddComponent<TweenPosition>();
        cardTweenPosition.from = fromPos;
        cardTweenPosition.to = toPos;
        cardTweenPosition.delay = 0f;
        cardTweenPosition.duration = 0.5f;
        cardTweenPosition.method = UITweener.Method.EaseIn;
        cardTweenPosition.PlayForward();
    }

    /// <summary>
    /// Linear search by card name. When nothing matches, it returns the list count.
    /// </summary>
    private int GetCardIndex(string cardName)
    {
        int i = 0;
        for (i = 0; i < m_UICardItemsList.Count; i++)
        {
            if (m_UICardItemsList[i].GetComponent<LobbyCardItem>().m_CardInfo.Name == cardName)
            {
                return i;
            }
        }

        return i;
    }

    /// <summary>
    /// Ends the pack animation state, destroys the instance and restores the pack buttons, the
    /// hidden grid panel and the back button. It runs from the timed Invoke or from the back
    /// button.
    /// </summary>
    private void HideCardsAnimation()
    {
        m_CardAnimationInProgress = false;
        Destroy(m_CardsAnimation);
        ShowCardPacksAndButtons();
        m_CardDragablePanel.gameObject.SetActive(false);

        m_BackButton.SetActive(true);
    }

    /// <summary>
    /// The second tween starts 0.2 s after the first, giving a pulse up and back down. Each tween
    /// destroys itself when finished. The scales match the tile's base scale: 0.8 to 1 normally, 1
    /// to 1.2 above width 1400. A glow shows for 0.5 s.
    /// </summary>
    private void AnimateSmallCard(GameObject go)
    {
        var width = m_BackgroundTexture.width;
        var min = new Vector3(.8f, .8f, .8f);
        var max = Vector3.one;
        if (width > 1400)
        {
            min = Vector3.one;
            max = new Vector3(1.2f, 1.2f, 1.2f);
        }

        var scaleUp = go.AddComponent<TweenScale>();
        scaleUp.from = min;
        scaleUp.to = max;
        scaleUp.method = UITweener.Method.EaseIn;
        scaleUp.delay = 0f;
        scaleUp.duration = 0.2f;
        scaleUp.AddOnFinished(() => { Destroy(scaleUp); });

        var scaleDown = go.AddComponent<TweenScale>();
        scaleDown.from = max;
        scaleDown.to = min;
        scaleDown.method = UITweener.Method.EaseIn;
        scaleDown.delay = .2f;
        scaleDown.duration = 0.2f;
        scaleDown.AddOnFinished(() => { Destroy(scaleDown); });

        scaleUp.PlayForward();
        scaleDown.PlayForward();

        go.GetComponent<LobbyCardItem>().m_CardBGGlow.gameObject.SetActive(true);
        StartCoroutine(HideSmallCardGlow(go));
    }


    private IEnumerator HideSmallCardGlow(GameObject go)
    {
        yield return new WaitForSeconds(.5f);

        go.GetComponent<LobbyCardItem>().m_CardBGGlow.gameObject.SetActive(false);
    }
    #endregion Cards Animation

    #region Coins
    private void AnimateCoinButtons()
    {
        JuneFX.PianoEffect(m_CoinItems, 0f, 1.1f, 1f, 0.15f, 0.075f, go => { Destroy(go); });
    }

    /// <summary>
    /// Runs after PopulateCoinsScreen has sorted the buttons by x, so index 0 is the left button
    /// and index 2 the right. Worked example: width 1600 gives 1300 / 3 = 433, putting them at -433
    /// and 433 while the middle one stays where it is.
    /// </summary>
    private void AlignCoinDragpanel()
    {
        int width = m_BackgroundTexture.width;
        if (width >= 1400)
        {
            width -= 300;
        }
        int buttonWidth = width / 3;


        var pos = m_CoinItems[0].transform.localPosition;
        m_CoinItems[0].transform.localPosition = new Vector3(buttonWidth * -1, pos.y, pos.z);
        pos = m_CoinItems[2].transform.localPosition;
        m_CoinItems[2].transform.localPosition = new Vector3(buttonWidth, pos.y, pos.z);
    }

    /// <summary>
    /// Sorting by current x maps left-to-right buttons onto Store.LocalItems in order. LocalItems
    /// needs at least as many entries as there are buttons.
    /// </summary>
    private void PopulateCoinsScreen()
    {
        CancelInvoke("PopulateCoinsScreen");
        IsCoinsPopulated = true;

        var coinItems = Store.LocalItems;

        // Sorting the button gos according to screen position
        m_CoinItems.Sort(Util.GetComparisonAscending<GameObject, float>(go => go.transform.localPosition.x));

        for (var i = 0; i < m_CoinItems.Count; i++)
        {
            PopulateCoinsItem(coinItems[i], m_CoinItems[i]);
        }
    }

    /// <summary>
    /// Adds the purchase handler and shows the item's icon, its coin quantity and its price as a
    /// plain number.
    /// </summary>
    public void PopulateCoinsItem(StoreItem coinItem, GameObject go)
    {
        UIEventListener.Get(go).onClick += OnCoinSelect;
        var itemPrefab = go.GetComponent<StoreItemPrefab>();
        itemPrefab.Icon.spriteName = coinItem.Image;
        itemPrefab.Amount.text = coinItem.Quantity.ToString();
        itemPrefab.AmountIcon.spriteName = "coin";
        itemPrefab.Price.text = coinItem.CurrentPrice.ToString();
        itemPrefab.Item = coinItem;
    }

    /// <summary>
    /// On success, the particle burst uses the item's coin quantity as its maximum particle count,
    /// read from m_CoinItemPrefab before the pending fields are cleared.
    /// </summary>
    private void PurchaseCoinsSuccessfull(bool status, string[] cardIds, string message)
    {
        HideLoading();
        if (status)
        {
            m_Coins.text = PlayerProfile.Coins.ToString();
            m_Jades.text = PlayerProfile.Jades.ToString();

            AppEvents.LogEvent("CoinPurchase", m_CoinItemPrefab.Item.Id);
            //Show Particle affect on that prefab
            m_CoinItemPrefab.ParticleEffect.SetActive(true);
            var particleSystem = m_CoinItemPrefab.ParticleEffect.GetComponent<ParticleSystem>();
            particleSystem.maxParticles = m_CoinItemPrefab.Item.Quantity;
            particleSystem.Play();
            if (Settings.IsSoundFxOn)
            {
                m_CoinItemPrefab.ParticleEffect.GetComponent<AudioSource>().Play();
            }

            AnimateCoinsCount();
            AnimateJadesCount();
        }
        else
        {
            ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
        }
    }

    /// <summary>
    /// Pays in jade through the element lookup, which may ask to buy jade first. int.Parse throws
    /// when the price text is not a whole number, such as "1.5", and the purchase then never
    /// starts.
    /// </summary>
    private void OnCoinSelect(GameObject go)
    {
        m_CoinItemPrefab = go.GetComponent<StoreItemPrefab>();
        var coinItem = m_CoinItemPrefab.Item;

        var coinInt = int.Parse(coinItem.CurrentPrice.ToString());

        PurchaseItem(coinItem.Id, "jade", false, PurchaseCoinsSuccessfull);

    }

    /// <summary>
    /// Plays forward every TweenScale on the coin label to draw attention to the new value.
    /// </summary>
    private void AnimateCoinsCount()
    {
        var tweens = m_Coins.GetComponents<TweenScale>();
        foreach (var tween in tweens)
        {
            tween.PlayForward();
        }
    }
    #endregion Coins
    #region Jades
    private void AnimateJadeButtons()
    {
        JuneFX.PianoEffect(m_JadeItems, 0f, 1.1f, 1f, 0.15f, 0.075f, go => { Destroy(go); });
    }

    /// <summary>
    /// Worked example: width 1280 gives buttonWidth 426, so indices 0 and 3 go to x -426 and
    /// indices 2 and 5 to x 426, while 1 and 4 keep their positions.
    /// </summary>
    private void AlignJadesDragpanel()
    {
        int width = m_BackgroundTexture.width;
        if (width >= 1400)
        {
            width -= 300;
        }

        int buttonWidth = width / 3;

        int leftPos = buttonWidth * -1;
        int rightPos = buttonWidth;

        var pos = m_JadeItems[0].transform.localPosition;
        m_JadeItems[0].transform.localPosition = new Vector3(leftPos, pos.y, pos.z);

        pos = m_JadeItems[3].transform.localPosition;
        m_JadeItems[3].transform.localPosition = new Vector3(leftPos, pos.y, pos.z);

        pos = m_JadeItems[2].transform.localPosition;
        m_JadeItems[2].transform.localPosition = new Vector3(rightPos, pos.y, pos.z);

        pos = m_JadeItems[5].transform.localPosition;
        m_JadeItems[5].transform.localPosition = new Vector3(rightPos, pos.y, pos.z);
    }
    /// <summary>
    /// Unlike the coins screen, this does not sort; button i is paired with in-app item i in list
    /// order.
    /// </summary>
    private void PopulateJadesScreen()
    {
        CancelInvoke("PopulateJadesScreen");
        IsJadesPopulated = true;

        var jadeItems = Store.ConsumableInAppItems;
        int i = 0;
        foreach (var jadeItem in m_JadeItems)
        {
            PopulateJadesItem(jadeItems[i], jadeItem);
            i++;
        }
    }

    /// <summary>
    /// Shows the item's localised price string rather than the numeric price the coin buttons use.
    /// </summary>
    public void PopulateJadesItem(StoreItem jadeItem, GameObject go)
    {
        UIEventListener.Get(go).onClick += OnJadeSelect;
        var itemPrefab = go.GetComponent<StoreItemPrefab>();
        itemPrefab.Icon.spriteName = jadeItem.Image;
        itemPrefab.Amount.text = jadeItem.Quantity.ToString();
        itemPrefab.AmountIcon.spriteName = "jade";
        itemPrefab.Price.text = jadeItem.CurrentPriceStr;
        itemPrefab.Item = jadeItem;
    }

    /// <summary>
    /// Requires a device account and fetched product data. Without the data, it requests it again
    /// and shows a retry message instead of buying. The in-app flag on GameManager stays set until
    /// JadePurchaseCallback clears it.
    /// </summary>
    private void OnJadeSelect(GameObject go)
    {
        if (!Etcetera.CheckIfAccountPresent())
        {
            Etcetera.ShowAlert("Not Signed In", "Please login to your Google Account to make the purchase", "Ok");
            return;
        }

        if (PurchaseManager.Instance.ProductFetchedCount <= 0)
        {
            Util.Log("[StoreScene] In app products have not been fetched yet. Calling RequestProductData()");
            PurchaseManager.Instance.RequestProductData();
            ShowNativePopup(string.Empty, "Purchase Cancelled", "Unable to complete purchase at this time. Please try again.", "OK", string.Empty, null);
            return;
        }

        m_SelectedStoreItemPrefab = go.GetComponent<StoreItemPrefab>();
        var jadeItem = m_SelectedStoreItemPrefab.Item;

        var jadeInt = int.Parse(m_SelectedStoreItemPrefab.Amount.text);

        GameManager.Instance.m_IsDoingInAppPurchase = true;
        ShowLoading("Connecting to Google Play...");

        PurchaseManager.Instance.PurchaseProduct(jadeItem.ProductId, jadeItem.Id, JadePurchaseCallback);
    }

    /// <summary>
    /// A cancel closes the overlay silently. A failure or an empty receipt shows the error popup.
    /// Otherwise the receipt is sent to the server with the item's usd default price, and the burst
    /// uses a fixed 100 particles on success.
    /// </summary>
    private void JadePurchaseCallback(PurchaseStatus purchaseStatus, string receipt)
    {
        Util.Log("[StoreScene] JadePurchaseCallback: " + purchaseStatus);
        GameManager.Instance.m_IsDoingInAppPurchase = false;
        if (purchaseStatus == PurchaseStatus.Cancelled)
        {
            HideLoading();

            m_SelectedStoreItemPrefab = null;
        }
        else if (purchaseStatus == PurchaseStatus.Failure || string.IsNullOrEmpty(receipt))
        {

            HideLoading();

            m_SelectedStoreItemPrefab = null;

            ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
        }
        else
        {
            var storeItem = m_SelectedStoreItemPrefab.Item;
            var receiptC = receipt;
            ShowLoading("Verifying Purchase...");

            NinjumpAPI.PurchaseJade(storeItem.Id, storeItem.ProductId, "usd", storeItem._DefaultPrice, receiptC, (status, errorMessage) =>
            {
                if (status)
                {
                    m_Jades.text = PlayerProfile.Jades.ToString();
                    AppEvents.LogEvent("JadePurchase", storeItem.Quantity + " jades");
                    //Show Particle affect on that prefab
                    m_SelectedStoreItemPrefab.ParticleEffect.SetActive(true);
                    var particleSystem = m_SelectedStoreItemPrefab.ParticleEffect.GetComponent<ParticleSystem>();
                    particleSystem.maxParticles = 100;
                    particleSystem.Play();
                    if (Settings.IsSoundFxOn)
                    {
                        m_SelectedStoreItemPrefab.ParticleEffect.GetComponent<AudioSource>().Play();
                    }

                    AnimateJadesCount();
                }
                else
                {
                    ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
                }

                m_SelectedStoreItemPrefab = null;

                HideLoading();
            });
        }
    }

    private void AnimateJadesCount()
    {
        var tweens = m_Jades.GetComponents<TweenScale>();
        foreach (var tween in tweens)
        {
            tween.PlayForward();
        }
    }
    #endregion Jades

    #region Characters

    /// <summary>
    /// Recentres the strip, swaps the grown tile from the previous centre to the new one, logs the
    /// costume and loads its details. m_PreviousCenteredObject is set by PopulateCharacterScreen
    /// before any drag can happen.
    /// </summary>
    private void CharacterDragFinished()
    {
        m_CharacterItemsGrid.gameObject.GetComponent<UICenterOnChild>().Recenter();

        m_CenteredObject = m_CharacterItemsGrid.gameObject.GetComponent<UICenterOnChild>().centeredObject;

        //Turning of the tween of the perviously selected item
        SetScrollCharacterSelected(m_PreviousCenteredObject, false);
        //Turning on the tween of the new selected item
        SetScrollCharacterSelected(m_CenteredObject, true);

        m_PreviousCenteredObject = m_CenteredObject;

        var costumeType = m_CenteredObject.GetComponent<StoreUIMyCharacter>().m_Character.ShortName;
        GameEvents.LogEvent("Store-AvatarCharTap", new Dictionary<string, string> { { "Type", costumeType } });

        LoadCharacterDetails(m_CenteredObject);

        if (!IsCharacterClicked)
        {
            PlaySound(m_SwishSound);
        }
    }

    /// <summary>
    /// Worked example: index 3 gives x 600, so the panel moves to x -600 and the clip range to 600.
    /// The tile is then made the grown centre.
    /// </summary>
    private void AlignCharacterDragpanelTo(GameObject go)
    {
        int currentIndex = GetCurrentCharacterIndex(go);

        float x = (currentIndex * 200);
        var pos = m_CharacterDragablePanel.gameObject.transform.localPosition;
        pos = new Vector3(x * -1, pos.y, pos.z);
        m_CharacterDragablePanel.gameObject.transform.localPosition = pos;

        var cr = m_CharacterClippedPanel.clipRange;
        cr.x = pos.x * -1;
        m_CharacterClippedPanel.clipRange = cr;

        //Setting the CenteredObject
        m_CenteredObject = go;
        if (null != m_PreviousCenteredObject)
        {
            SetScrollCharacterSelected(m_PreviousCenteredObject, false);
        }

        if (null != m_CenteredObject)
        {
            SetScrollCharacterSelected(m_CenteredObject, true);
        }

        m_PreviousCenteredObject = m_CenteredObject;
    }

    //populates all the Characters
    private void PopulateCharacterScreen()
    {
        CancelInvoke("PopulateCharacterScreen");

        m_CharacterItemsList.SetActive(true);
        IsCharactersPopulated = true;
        m_ScreenSize = new Vector3(m_BackgroundTexture.transform.localScale.x, m_BackgroundTexture.transform.localScale.y, 1);

        m_Characters = CharacterManager.AllCharacters;

        int currentCharacterIndex = 0;
        for (int i = 0; i < m_Characters.Count; i++)
        {
            if (m_Characters[i].Name == PlayerProfile.CurrentCharacter.Name)
                currentCharacterIndex = i;
        }

        m_MyCharactersList = new List<GameObject>();

        PopulateCharacterPanel();

        if (currentCharacterIndex >= 0)
        {
            AlignCharacterDragpanelTo(m_MyCharactersList[currentCharacterIndex]);
            LoadCharacterDetails(m_MyCharactersList[currentCharacterIndex]);
            m_PreviousCenteredObject = m_MyCharactersList[currentCharacterIndex];
            SetScrollCharacterSelected(m_PreviousCenteredObject, true);
        }

    }

    /// <summary>
    /// Tiles are shown at 1.5 scale, and the grid repositions after each one is added.
    /// </summary>
    private void PopulateCharacterPanel()
    {
        foreach (var character in m_Characters)
        {
            var go = Instantiate(m_MyCharacterPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            go.transform.parent = m_CharacterItemsGrid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one * 1.5f;
            UIEventListener.Get(go).onClick += OnCharacterSelect;

            PopulateMyCharacters(character, go);

            if (null != m_MyCharactersList)
            {
                m_MyCharactersList.Add(go);
            }

            // Reposition after you have added a new item
            m_CharacterItemsGrid.GetComponent<UIGrid>().Reposition();
        }
    }

    /// <summary>
    /// The sprite is sized pixel-perfect and then set to 0.8, and the tile's tween is reversed so
    /// it starts small. A new unbought character gets the New tag, and an unbought "Panda" the Free
    /// tag, each placed at NewTagScrollCords. For example, "40,120" gives (40, 120).
    /// </summary>
    public static void PopulateMyCharacters(Character character, GameObject go)
    {
        var prefab = go.GetComponent<StoreUIMyCharacter>();
        prefab.m_Character = character;
        var spriteToBePlaced = prefab.m_CharacterSprite.GetComponent<UISprite>();
        spriteToBePlaced.spriteName = prefab.m_Character.CharacterAtlas;
        spriteToBePlaced.MakePixelPerfect();
        var originalScale = spriteToBePlaced.transform.localScale;
        spriteToBePlaced.transform.localScale = new Vector3(.8f, .8f, .8f);
        spriteToBePlaced.pivot = UIWidget.Pivot.Bottom;
        go.GetComponentInChildren<TweenScale>().Play(false);

        if (prefab.m_Character.Name == PlayerProfile.CurrentCharacter.Name)
        {
            prefab.m_Selected.gameObject.SetActive(true);
        }
        else
        {
            prefab.m_Selected.gameObject.SetActive(false);
        }

        if (character.IsNew && !character.IsPurchased)
        {
            prefab.m_NewTag.SetActive(true);
            var relativeScrollPoint = prefab.m_NewTag.transform.localPosition;
            var newTagScrollPoints = character.NewTagScrollCords.Split(',');
            if (null != newTagScrollPoints && newTagScrollPoints.Length >= 2)
            {
                relativeScrollPoint.x = Convert.ToInt32(newTagScrollPoints[0]);
                relativeScrollPoint.y = Convert.ToInt32(newTagScrollPoints[1]);

                prefab.m_NewTag.transform.localPosition = relativeScrollPoint;
            }
        }
        else if (character.Name == "Panda" && !character.IsPurchased)
        {
            prefab.m_NewTag.SetActive(false);
            prefab.m_FreeTag.SetActive(true);
            var relativeScrollPoint = prefab.m_FreeTag.transform.localPosition;
            var newTagScrollPoints = character.NewTagScrollCords.Split(',');
            if (null != newTagScrollPoints && newTagScrollPoints.Length >= 2)
            {
                relativeScrollPoint.x = Convert.ToInt32(newTagScrollPoints[0]);
                relativeScrollPoint.y = Convert.ToInt32(newTagScrollPoints[1]);

                prefab.m_FreeTag.transform.localPosition = relativeScrollPoint;
            }
        }
        else
        {
            prefab.m_NewTag.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the tiles with bought characters first and the rest after them. Worked example:
    /// bought [A, B, C] with A equipped gives index 2 and the order B, C, A followed by unbought
    /// ones. With nothing bought the index is -1 and no tile is centred.
    /// </summary>
    private void RePopulateMyCharactersGrid()
    {
        foreach (var charcterItem in m_MyCharactersList)
        {
            Destroy(charcterItem);
        }

        m_MyCharactersList.Clear();
        m_Characters.Clear();
        m_Characters.AddRange(CharacterManager.PurchasedCharacters);
        var allCharacters = CharacterManager.AllCharacters;
        var currentCharacterIndex = CharacterManager.PurchasedCharacters.Count - 1;

        foreach (var character in allCharacters)
        {
            if (!character.IsPurchased)
            {
                m_Characters.Add(character);
            }
            else
            {
                if (character.Name == PlayerProfile.CurrentCharacterName)
                {
                    m_Characters.Remove(character);
                    m_Characters.Insert(currentCharacterIndex, character);
                }
            }
        }

        PopulateCharacterPanel();

        if (currentCharacterIndex >= 0)
        {
            m_MyCharactersList[currentCharacterIndex].GetComponent<CenterOnObject>().dragPanel = m_CharacterDragablePanel;
            m_MyCharactersList[currentCharacterIndex].GetComponent<CenterOnObject>().CenterOnThis();
            LoadCharacterDetails(m_MyCharactersList[currentCharacterIndex]);
            m_PreviousCenteredObject = m_MyCharactersList[currentCharacterIndex];
            SetScrollCharacterSelected(m_PreviousCenteredObject, true);
        }
    }

    /// <summary>
    /// Shrinks the current centre, if any, and grows the given tile.
    /// </summary>
    public void ChangedScaleOfCharacters(GameObject go)
    {
        if (null != m_CenteredObject)
        {
            SetScrollCharacterSelected(m_CenteredObject, false);
        }

        SetScrollCharacterSelected(go, true);
    }

    /// <summary>
    /// Sorting order 0 puts the animated characters under overlays and popups, and the glow under
    /// the big character is hidden with it. ShowCharacterBehindPopup restores order 5.
    /// </summary>
    private void HideCharacterBehindPopup()
    {
        print("[Store] - Calling Hide Character");
        if (null != m_CurrentCharacterSkeletonAnimation)
        {
            m_CurrentCharacterSkeletonAnimation.renderer.sortingOrder = 0;
            m_CharacterGlowAndShadow.gameObject.SetActive(false);
        }
        if (null != m_SpecialOfferCharacter)
        {
            m_SpecialOfferCharacter.renderer.sortingOrder = 0;
        }

        if (null != m_TauntsCharacter)
        {
            m_TauntsCharacter.renderer.sortingOrder = 0;
        }
    }

    private void ShowCharacterBehindPopup()
    {
        if (null != m_CurrentCharacterSkeletonAnimation)
        {
            m_CurrentCharacterSkeletonAnimation.renderer.sortingOrder = 5;
            m_CharacterGlowAndShadow.gameObject.SetActive(true);
        }

        if (null != m_SpecialOfferCharacter)
        {
            m_SpecialOfferCharacter.renderer.sortingOrder = 5;
        }

        if (null != m_TauntsCharacter)
        {
            m_TauntsCharacter.renderer.sortingOrder = 5;
        }
    }

    /// <summary>
    /// Skips a tile whose character is already shown. Otherwise it loads the front animation at the
    /// stored default position, applies the current or default color when the character is
    /// colorable, and recomputes the button before the appear effect plays.
    /// </summary>
    public void LoadCharacterDetails(GameObject go)
    {
        if (IsCharacterClicked)
        {
            return;
        }

        if (null != m_SelectedCharacterObj)
        {
            var newCharacterName = go.GetComponent<StoreUIMyCharacter>().m_Character.Name;
            var currentCharacterName = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>().m_Character.Name;

            if (newCharacterName == currentCharacterName)
            {
                return;
            }
        }

        m_SelectedCharacterObj = go;
        var prefab = go.GetComponent<StoreUIMyCharacter>();

        m_CharacterDetails.gameObject.SetActive(true);
        m_CharacterDetails.m_PriceButton.SetActive(false);
        SkeletonDataAsset skeletonDataFront = null;

        skeletonDataFront = AssetManager.Instance.GetSkeletonDataForFrontCharacter(prefab.m_Character.CharacterAtlas);

        var anim = m_CharacterDetails.m_CharacterSprite.GetComponent<SkeletonAnimation>();
        anim.skeletonDataAsset = skeletonDataFront;
        anim.Reset();
        anim.state.SetAnimation(0, "Front", true);
        anim.transform.localPosition = m_CharacterDefaultPosition;

        m_CurrentCharacterSkeletonAnimation = anim;

        if (null != prefab.m_Character.ColorableAttachments)
        {
            m_ColorSelection.SetActive(true);

            if (prefab.m_Character.Name == PlayerProfile.CurrentCharacter.Name)
            {
                SelectedColor = PlayerProfile.CurrentCharacterColor;
            }
            else
            {
                SelectedColor = prefab.m_Character.DefaultCharacterColorValue;
            }

            SetColorPickers(prefab.m_Character);
            prefab.m_Character.SetCharacterColor(m_CurrentCharacterSkeletonAnimation.skeleton, Util.GetColorByCode(SelectedColor));
        }
        else
        {
            SelectedColor = string.Empty;
            m_ColorSelection.SetActive(false);
        }

        m_CharacterDetails.m_CharacterName.text = string.Format("{0}", prefab.m_Character.Name);
        m_CharacterDetails.m_Quote.text = string.Format("{0}", prefab.m_Character.Quote);

        SetSelectButton(prefab.m_Character);
        ShowCharacterParticleAnimation(prefab.m_Character.CharacterAtlas);

        Util.SetHeadIcon(m_PlayerLevelCharacter, PlayerProfile.CurrentCharacterHeadIcon, 1);
    } //End LoadCharacterDetails

    /// <summary>
    /// Previews the tapped color on the big character, then recomputes the button and the ticks so
    /// they reflect the new SelectedColor.
    /// </summary>
    private void OnColorPickerTap(GameObject go)
    {
        var prefab = go.GetComponent<ColorPickerScript>();

        var colorCode = prefab.ColorCode;

        var color = Util.GetColorByCode(colorCode);

        SelectedColor = colorCode;

        var currentCharacter = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>().m_Character;

        currentCharacter.SetCharacterColor(m_CurrentCharacterSkeletonAnimation.skeleton, color);
        GameEvents.LogEvent("Store-AvatarColorTap", new Dictionary<string, string> { { "Type", currentCharacter.ShortName }, { "AC", CharacterColor.CharacterColorConstants[colorCode] } });

        SetSelectButton(currentCharacter);
        SetColorPickers(currentCharacter);
    }

    /// <summary>
    /// Converts the color value to its id (empty when none or unknown) and equips through the
    /// server. On success the selected marks, pickers and button are refreshed. The overlay closes
    /// whatever the status.
    /// </summary>
    private void SetCurrentCharacterAndColor(Character character, string colorCode)
    {
        var colorCodeLoc = string.Empty;

        if (!string.IsNullOrEmpty(colorCode))
        {
            var charColor = character.GetCharacterColorByValue(colorCode);
            if (null != charColor)
            {
                colorCodeLoc = charColor.Id;
            }
        }

        ShowLoading("Updating Costume...");

        NinjumpAPI.UpdateCharacter(character.Id, colorCodeLoc, delegate(bool status)
                                   {
                                       if (status)
                                       {

                                           Util.SetHeadIcon(m_PlayerLevelCharacter, PlayerProfile.CurrentCharacterHeadIcon, 1);
                                           GameEvents.LogEvent("Store-AvatarEquipped", new Dictionary<string, string> { { "Type", character.ShortName } });

                                           foreach (var charcterItem in m_MyCharactersList)
                                           {
                                               var charPrefab = charcterItem.GetComponent<StoreUIMyCharacter>();
                                               if (charPrefab.m_Character.Name == character.Name)
                                               {
                                                   charPrefab.m_Selected.gameObject.SetActive(true);
                                               }
                                               else
                                               {
                                                   charPrefab.m_Selected.gameObject.SetActive(false);
                                               }
                                           }

                                           SetColorPickers(character);
                                           SetSelectButton(character);
                                       }

                                       HideLoading();
                                   });
    }

    /// <summary>
    /// "selected" is tested before "select" because "selected" also contains "select". When a price
    /// is shown the text label is hidden, so the purchase branch runs: social connect for the free
    /// costume button, the character when unbought, otherwise the previewed color.
    /// </summary>
    public void CharacterSelectButtonOnTap(GameObject go)
    {
        if (CharacterPurchaseLocked || (m_CharacterDetails.m_SelectButtonText.gameObject.activeInHierarchy && m_CharacterDetails.m_SelectButtonText.text.ToLower().Contains("selected")))
        {
            return;
        }

        var prefab = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>();

        if (m_CharacterDetails.m_SelectButtonText.gameObject.activeInHierarchy && m_CharacterDetails.m_SelectButtonText.text.ToLower().Contains("select"))
        {
            SetCurrentCharacterAndColor(prefab.m_Character, SelectedColor);
        }
        else
        {
            CharacterToPurchase = prefab.m_Character;

            if (m_CharacterDetails.m_SelectButtonFB.activeInHierarchy)
            {
                HideCharacterBehindPopup();
                m_FBConnect.m_Parent = gameObject;
                m_FBConnect.Show();
                FBConnectPopupShown = true;
            }
            else if (!prefab.m_Character.IsPurchased)
            {
                GameEvents.ViaScreen = "Store";
                PurchaseItem(CharacterToPurchase.Id, CharacterToPurchase.CurrencyTypeStr.ToLower(), false, PurchaseCharacterSuccessfull);
            }
            else
            {
                var charColor = prefab.m_Character.GetCharacterColorByValue(SelectedColor);
                CharacterColorToPurchase = charColor;

                PurchaseItem(charColor.Id, charColor.CurrencyTypeStr.ToLower(), false, PurchaseCharacterColorSuccessfull);
            }
        }
    }

    /// <summary>
    /// Recomputes the button for the shown character, brings the characters back in front and
    /// refreshes the jade label.
    /// </summary>
    public void UpdateSelectButtonAndShowCharacter()
    {
        SetSelectButton(m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>().m_Character);
        ShowCharacterBehindPopup();
        m_Jades.text = PlayerProfile.Jades.ToString();
    }

    /// <summary>
    /// Equips CharacterToPurchase in the bought color. The character is passed as an argument, so
    /// clearing the pending fields afterwards does not affect the call.
    /// </summary>
    private void PurchaseCharacterColorSuccessfull(bool status, string[] cardIds, string message)
    {
        HideLoading();
        if (status)
        {
            m_Coins.text = PlayerProfile.Coins.ToString();
            AnimateCoinsCount();

            m_Jades.text = PlayerProfile.Jades.ToString();
            AnimateJadesCount();

            SetCurrentCharacterAndColor(CharacterToPurchase, SelectedColor);
        }
        else
        {
            ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
        }
    }

    /// <summary>
    /// The character is copied to a local first, then equipped in its default color after the
    /// sound, the appear effect and the balance updates.
    /// </summary>
    private void PurchaseCharacterSuccessfull(bool status, string[] cardIds, string message)
    {
        var character = CharacterToPurchase;

        HideLoading();
        if (status)
        {
            if (Settings.IsSoundFxOn)
            {
                m_AudioSource.PlayOneShot(m_CharacterPurchaseSound);
            }

            ShowCharacterParticleAnimation(character.CharacterAtlas);

            m_Coins.text = PlayerProfile.Coins.ToString();
            AnimateCoinsCount();

            m_Jades.text = PlayerProfile.Jades.ToString();
            AnimateJadesCount();

            SetCurrentCharacterAndColor(character, character.DefaultCharacterColorValue);

            GameEvents.LogEvent("AvatarPurchaseSuccess");
        }
        else
        {
            ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
        }
    }
    /// <summary>
    /// Sets the selected character's scale to 1 and the others to 0.5
    /// 1 for big, 0.5 for small
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="status">If set to <c>true</c> status.</param>
    private void SetScrollCharacterSelected(GameObject go, bool status)
    {
        if (status)
        {
            go.GetComponentInChildren<TweenScale>().Play(true);
        }
        else
        {
            go.GetComponentInChildren<TweenScale>().Play(false);
        }
    }

    /// <summary>
    /// Ignores taps before listeners are ready and taps on the character already shown. Otherwise
    /// it swaps the grown tile, centres the strip on the tapped one through CenterOnObject and
    /// loads its details.
    /// </summary>
    private void OnCharacterSelect(GameObject go)
    {
        if (!m_IsTouchEnabled)
        {
            return;
        }


        var newCharName = go.GetComponent<StoreUIMyCharacter>().m_Character.Name;
        var currentCharName = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>().m_Character.Name;

        if (newCharName == currentCharName)
        {
            return;
        }

        //Setting the tween of the selected character when small
        SetScrollCharacterSelected(m_PreviousCenteredObject, false);
        m_CenteredObject = go;
        //Setting the tween of the selected character when big
        SetScrollCharacterSelected(m_CenteredObject, true);
        m_PreviousCenteredObject = m_CenteredObject;

        //Move Drag Panel to your selected Character
        int currentIndex = GetCurrentCharacterIndex(go);

        m_MyCharactersList[currentIndex].GetComponent<CenterOnObject>().dragPanel = m_CharacterDragablePanel;
        m_MyCharactersList[currentIndex].GetComponent<CenterOnObject>().CenterOnThis();
        LoadCharacterDetails(go);
    }

    /// <summary>
    /// Counts tiles until one with the same character name is found. When nothing matches, it
    /// returns the list count.
    /// </summary>
    private int GetCurrentCharacterIndex(GameObject go)
    {
        int currentIndex = 0;
        foreach (var charcterItem in m_MyCharactersList)
        {
            if (charcterItem.GetComponent<StoreUIMyCharacter>().m_Character.Name == go.GetComponent<StoreUIMyCharacter>().m_Character.Name)
            {
                break;
            }

            currentIndex++;
        }

        return currentIndex;
    }

    /// <summary>
    /// With the unlock warning shown, the price sits at y 20 and the icon at 17; otherwise at 10
    /// and 7.
    /// </summary>
    private void SetPriceButtonVisible(bool isVisible, bool isUnlockShown = false)
    {
        m_CharacterDetails.m_SelectButtonText.gameObject.SetActive(!isVisible);
        m_CharacterDetails.m_SelectButtonPrice.gameObject.SetActive(isVisible);
        m_CharacterDetails.m_SelectButtonIcon.gameObject.SetActive(isVisible);

        float yPosition = 10;

        if (isUnlockShown)
        {
            yPosition = 20;
        }

        var pos = m_CharacterDetails.m_SelectButtonPrice.transform.localPosition;
        pos.y = yPosition;
        m_CharacterDetails.m_SelectButtonPrice.transform.localPosition = pos;
        
        pos = m_CharacterDetails.m_SelectButtonIcon.transform.localPosition;
        pos.y = yPosition - 3;
        m_CharacterDetails.m_SelectButtonIcon.transform.localPosition = pos;
    }

    /// <summary>
    /// Every call resets the button to the selectable image, unlocks purchase and hides the
    /// warning, then one branch below chooses text, image and price for the combination of bought,
    /// equipped and color state.
    /// </summary>
    private void SetSelectButton(Character character)
    {
        //Default Setting
        m_CharacterDetails.m_SelectButtonBG.spriteName = SELECT_BUTTON_IMAGE;
        CharacterPurchaseLocked = false;
        m_CharacterDetails.m_WarningText.gameObject.SetActive(false);

        //Other Settings
        string buttonText = "SELECT";
        string buttonImage = SELECT_BUTTON_IMAGE;
        string currencyIcon = null;
        bool showPrice = false;
        bool showUnlock = false;

        float fTextOffset = 0;

        #region Conditions
        bool isPurchased = character.IsPurchased;


        // A color counts as bought only if the character is bought and has colors. An empty
        // SelectedColor counts as the default color. A color counts as equipped only when it is
        // bought and equals the player's current color.
        bool isColorPurchased = character.IsPurchased ? (character.HasColors ? character.GetCharacterColorByValue(SelectedColor).IsPurchased : false) : false;
        bool isCharacterCurrentlySelected = character.Id == PlayerProfile.CurrentCharacter.Id;
        bool isColorCurrentlySelected = isColorPurchased ? PlayerProfile.CurrentCharacterColor == SelectedColor : false;
        bool isDefaultColor = string.IsNullOrEmpty(SelectedColor) ? true : character.GetCharacterColorByValue(SelectedColor).IsDefault;
        #endregion


        m_CharacterDetails.m_SelectButtonFB.SetActive(false);


        #region character unlocked - currently selected
        //Character purchased - IS selected - has colors - COLOR default - COLOR is selected
        if (isPurchased && isCharacterCurrentlySelected && character.HasColors && isDefaultColor && isColorCurrentlySelected)
        {
            buttonText = "SELECTED";
            buttonImage = SELECTED_BUTTON_IMAGE;
        }
        //Character purchased - IS selected - has colors - COLOR default - COLOR is NOT selected
        else if (isPurchased && isCharacterCurrentlySelected && character.HasColors && isDefaultColor && !isColorCurrentlySelected)
        {
            buttonText = "SELECT";
            buttonImage = SELECT_BUTTON_IMAGE;
        }
        //Character purchased - IS selected - has colors - COLOR NOT default - COLOR is purchased - COLOR is selected
        else if (isPurchased && isCharacterCurrentlySelected && character.HasColors && !isDefaultColor && isColorPurchased && isColorCurrentlySelected)
        {
            buttonText = "SELECTED";
            buttonImage = SELECTED_BUTTON_IMAGE;
        }
        //Character purchased - IS selected - has colors - COLOR NOT default - COLOR is purchased - COLOR is NOT selected
        else if (isPurchased && isCharacterCurrentlySelected && character.HasColors && !isDefaultColor && isColorPurchased && !isColorCurrentlySelected)
        {
            buttonText = "SELECT";
            buttonImage = SELECT_BUTTON_IMAGE;
        }
        //Character purchased - IS selected - has colors - COLOR NOT default - COLOR is NOT purchased
        else if (isPurchased && isCharacterCurrentlySelected && character.HasColors && !isDefaultColor && !isColorPurchased)
        {
            showPrice = true;
            var colorCharacter = character.GetCharacterColorByValue(SelectedColor);
            buttonText = colorCharacter.CurrencyValue.ToString();
            currencyIcon = colorCharacter.CurrencyTypeStr.ToLower();
            buttonImage = SELECT_BUTTON_IMAGE;
        }
        //Character purchased - IS selected - has no colors
        else if (isPurchased && isCharacterCurrentlySelected && !character.HasColors)
        {
            buttonText = "SELECTED";
            buttonImage = SELECTED_BUTTON_IMAGE;
        }
        #endregion

        #region character unlocked - currently NOT selected
        //Character purchased - NOT selected - has colors - COLOR default
        else if (isPurchased && !isCharacterCurrentlySelected && character.HasColors && isDefaultColor)
        {
            buttonText = "SELECT";
            buttonImage = SELECT_BUTTON_IMAGE;
        }
        //Character purchased - NOT selected - has colors - COLOR NOT default - COLOR is purchased
        else if (isPurchased && !isCharacterCurrentlySelected && character.HasColors && !isDefaultColor && isColorPurchased)
        {
            buttonText = "SELECT";
            buttonImage = SELECT_BUTTON_IMAGE;
        }
        //Character purchased - NOT selected - has colors - COLOR NOT default - COLOR is NOT purchased
        else if (isPurchased && !isCharacterCurrentlySelected && character.HasColors && !isDefaultColor && !isColorPurchased)
        {
            showPrice = true;
            var colorCharacter = character.GetCharacterColorByValue(SelectedColor);
            buttonText = colorCharacter.CurrencyValue.ToString();
            currencyIcon = colorCharacter.CurrencyTypeStr.ToLower();
            buttonImage = SELECT_BUTTON_IMAGE;
        }
        //Character purchased - NOT selected - has no colors
        else if (isPurchased && !isCharacterCurrentlySelected && !character.HasColors)
        {
            buttonText = "SELECT";
            buttonImage = SELECT_BUTTON_IMAGE;
        }
        #endregion

        #region character locked
        //Character NOT purchased - has colors - COLOR default
        else if (!isPurchased && character.HasColors && isDefaultColor)
        {
            buttonText = character.CurrencyValue.ToString();
            currencyIcon = character.CurrencyTypeStr.ToLower();
            buttonImage = SELECT_BUTTON_IMAGE;
            showPrice = true;
        }
        //Character NOT purchased - has colors - COLOR NOT default
        else if (!isPurchased && character.HasColors && !isDefaultColor)
        {
            // An unbought character previewed in another color shows that color's price on the
            // disabled image with "Unlock {name} First", and sets the lock that blocks the tap.
            m_CharacterDetails.m_WarningText.text = string.Format("Unlock {0} First", character.Name);
            m_CharacterDetails.m_WarningText.gameObject.SetActive(true);
            var normalColor = character.GetCharacterColorByValue(SelectedColor);
            buttonText = normalColor.CurrencyValue.ToString();
            currencyIcon = normalColor.CurrencyTypeStr.ToLower();
            buttonImage = DISABLED_BUTTON_IMAGE;
            m_CharacterDetails.m_SelectButtonPrice.color = Color.white;

            showPrice = true;
            showUnlock = true;
            CharacterPurchaseLocked = true;
        }
        //Character NOT purchased - has NO colors
        else if (!isPurchased && !character.HasColors)
        {
            buttonText = character.CurrencyValue.ToString();
            currencyIcon = character.CurrencyTypeStr.ToLower();
            buttonImage = SELECT_BUTTON_IMAGE;
            showPrice = true;
        }
        #endregion

        // Texts longer than three characters shift the price left by 20 per extra character. For
        // example, "1500" gives offset 20, moving the price to x -35 and the icon to -65. The
        // offset is applied even when the text label rather than the price is shown.
        if (buttonText.Length > 3)
        {
            fTextOffset = ((buttonText.Length - 3) * 20);
        }

        SetButtonCurrencyPosition(fTextOffset);
        SetPriceButtonVisible(showPrice, showUnlock);

        if (showPrice)
        {
            m_CharacterDetails.m_SelectButtonPrice.text = buttonText;
            m_CharacterDetails.m_SelectButtonIcon.spriteName = currencyIcon;
        }
        else
        {
            m_CharacterDetails.m_SelectButtonText.text = buttonText;
        }

        m_CharacterDetails.m_SelectButtonBG.spriteName = buttonImage;

        // An unbought "Panda" hides its price in favour of the social connect button. Once it is
        // bought, every tile's Free tag is hidden.
        if (character.Name == "Panda")
        {
            if (!character.IsPurchased)
            {
                m_CharacterDetails.m_SelectButtonIcon.gameObject.SetActive(false);
                m_CharacterDetails.m_SelectButtonPrice.gameObject.SetActive(false);
                m_CharacterDetails.m_SelectButtonFB.SetActive(true);
            }
            else
            {
                foreach (var charcterItem in m_MyCharactersList)
                {
                    var charPrefab = charcterItem.GetComponent<StoreUIMyCharacter>();
                    charPrefab.m_FreeTag.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Places the price at x -15 and the icon at -45, both shifted left by offset. y is left for
    /// SetPriceButtonVisible.
    /// </summary>
    private void SetButtonCurrencyPosition(float offset)
    {
        var pos = m_CharacterDetails.m_SelectButtonPrice.transform.localPosition;
        m_CharacterDetails.m_SelectButtonPrice.transform.localPosition = new Vector3(-15 - offset, pos.y, pos.z);
        pos = m_CharacterDetails.m_SelectButtonIcon.transform.localPosition;
        m_CharacterDetails.m_SelectButtonIcon.transform.localPosition = new Vector3(-45 - offset, pos.y, pos.z);
    }

    /// <summary>
    /// Picker i gets color i and the sprite "Color_" followed by the upper-cased code. Only the
    /// picker matching SelectedColor shows its tick.
    /// </summary>
    private void SetColorPickers(Character character)
    {
        List<string> colors = character.AvailableColors;
        int index = 0;
        foreach (var color in colors)
        {
            var colorPickerScript = m_ColorPickers[index].GetComponent<ColorPickerScript>();
            colorPickerScript.ColorCode = color;
            colorPickerScript.ColorImageIcon.spriteName = string.Format("Color_{0}", color.ToUpper());

            if (colorPickerScript.ColorCode == SelectedColor)
            {
                colorPickerScript.TickImage.gameObject.SetActive(true);
            }
            else
            {
                colorPickerScript.TickImage.gameObject.SetActive(false);
            }

            index++;
        }
    }

    private void HideAllCharacterParticles()
    {
        foreach (var charAppearParticle in m_CharacterAppearParticles)
        {
            charAppearParticle.ParticleAnimation.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the character and plays the matching appear effect (or the default) 200 to its right
    /// at sorting order 10, above the character's 5. The character is shown again 0.6 s later.
    /// </summary>
    private void ShowCharacterParticleAnimation(string characterAtlas)
    {
        GameObject particleObj = null;
        HideAllCharacterParticles();
        var particle = m_CharacterAppearParticles.FirstOrDefault(c => c.Name == characterAtlas);

        if (null == particle || null == particle.ParticleAnimation)
        {
            particleObj = m_CharacterAppearDefault;
        }
        else
        {
            particleObj = particle.ParticleAnimation;
        }

        m_CurrentCharacterSkeletonAnimation.gameObject.SetActive(false);
        particleObj.SetActive(true);
        particleObj.renderer.sortingOrder = 10;
        var pos = particleObj.gameObject.transform.localPosition;
        pos.x = m_CurrentCharacterSkeletonAnimation.transform.localPosition.x + 200;
        particleObj.gameObject.transform.localPosition = pos;

        var particels = particleObj.GetComponentsInChildren<ParticleSystem>();

        foreach (var pre in particels)
        {
            pre.renderer.sortingOrder = 10;
        }

        particleObj.particleSystem.Play(true);
        Invoke("MakeCharacterVisible", .6f);
    }

    private void MakeCharacterVisible()
    {
        m_CurrentCharacterSkeletonAnimation.gameObject.SetActive(true);
    }

    #endregion
    #region Post Purchase
    /// <summary>
    /// Resolves the id to a game element and continues with the element overload.
    /// </summary>
    private void PurchaseItem(string itemId, string currency, bool isOffer, Action<bool, string[], string> callback)
    {
        Util.Log("PurchaseItem: Getting element by id: " + itemId);
        var gameElement = GameElementManager.GetGameElementById(itemId);
        PurchaseItem(gameElement, currency, isOffer, callback);
    }

    /// <summary>
    /// Builds the list of in-game elements to buy. When the currency balance falls short, it
    /// inserts coin trades or asks for an in-app jade purchase, then hands off to the StoreItem
    /// overload. A missing currency ends in callback(false) with "Unknown Id".
    /// </summary>
    private void PurchaseItem(GameElement gameElement, string currency, bool isOffer, Action<bool, string[], string> callback)
    {
        var gameElementId = gameElement.Id;

        Util.Log("Purchasing Item Id: " + gameElement.Id + " using " + currency);

        if (!string.IsNullOrEmpty(currency))
        {
            var gameElementCurrency = gameElement.Currency.GetCurrencyByCurrencyType(currency);

            if (gameElementCurrency != null)
            {
                // Each entry is (element id, currency, isOffer). The first entry captures isOffer
                // before the line below may reset it, so only the later in-app flag changes.
                var inGameElementsToPurchase = new List<Tuple<string, string, bool>> {new Tuple<string, string, bool>(gameElementId, currency, isOffer)};

                if ("offer" == gameElement.Type && "usd" != gameElement.Currency[0].Type)
                {
                    isOffer = false; // not a in app offer
                }

                // A colored character is bought together with its default color, in that color's
                // own currency and never as an offer.
                if (gameElement.Type == "character")
                {
                    var character = CharacterManager.GetCharacterById(gameElementId);
                    if (character.HasColors)
                    {
                        inGameElementsToPurchase.Add(new Tuple<string, string, bool>(character.DefaultCharacterColor.Id,
                                                                                     character.DefaultCharacterColor.CurrencyTypeStr.ToLower(),
                                                                                     false));
                    }
                }

                if (gameElementCurrency.Type == "coin")
                {
                    // Worked example: a 500-coin price with 200 coins in hand gives coinsRequired
                    // 300, which is passed to both converters.
                    var coinsRequired = Convert.ToInt32(gameElementCurrency.Value) - PlayerProfile.Coins;

                    var inAppItem = CurrencyConvertor.GetCoinConversionUsingInAppItem(coinsRequired);
                    
                    var itemId = CurrencyConvertor.GetCoinConversionUsingJade(coinsRequired);

                    // When a jade trade exists, the coin pack is inserted first so the server buys
                    // the coins before the item that needs them. The trade popup then decides what
                    // follows, and this call returns.
                    if (!string.IsNullOrEmpty(itemId))
                    {
                        var item = Store.GetStoreItemById(itemId);

                        //Inserting the coins into the 1st III pos 
                        inGameElementsToPurchase.Insert(0, new Tuple<string, string, bool>(item.Id, "jade", false));

                        Debug.Log("Purchasing Item Id: " + gameElement.Id + " using " + currency);
                        GameEvents.LogEvent("Insufficient-CoinsPopup-Shown", new Dictionary<string, string> {{"Type", gameElement.Id}, {"Cost", item._DefaultPrice + "Jade"}});
                        var message = string.Format("Trade jade for {0} coins?", item.Quantity);
                        NotEnoughPopupShown = true;

                        HideLoading();

                        m_CoinsTradePopup.Show("Not Enough Coins", 
                            message, 
                            item._DefaultPrice,
                            (status) =>
                            {
                                if (status)
                                {
                                    //First try purchasing with in app

                                    if (null == inAppItem)
                                    {
                                        NotEnoughPopupShown = false;
                                        ShowCharacterBehindPopup();
                                        PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
                                        return;
                                    }

                                    message = string.Format("Buy {0} jade for {1}?", inAppItem.Quantity, inAppItem.CurrentPriceStr);
                                    GameEvents.LogEvent("Insufficient-JadePopup-Shown", new Dictionary<string, string> {{"Type", gameElement.Id}, {"Cost", inAppItem.Quantity + "Jade"}});

                                    if (!Etcetera.CheckIfAccountPresent())
                                    {
                                        ShowCharacterBehindPopup();
                                        HideLoading();
                                        Etcetera.ShowAlert("Not Signed In", "Please login to your Google Account to make the purchase", "Ok");
                                        return;
                                    }

                                    NotEnoughPopupShown = true;

                                    ShowConversionPopup("NOT ENOUGH JADE", "Coin", message,
                                        (nativePopupStatus) =>
                                        {
                                            ShowCharacterBehindPopup();
                                            NotEnoughPopupShown = false;
                                            if (nativePopupStatus)
                                            {
                                                GameEvents.LogEvent("Insufficient-JadePopup-Ok-Tapped", new Dictionary<string, string> {{"Type", gameElement.Id}, {"Cost", inAppItem.Quantity + "Jade"}});
                                                PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
                                            }
                                            else
                                            {
                                                GameEvents.LogEvent("Insufficient-JadePopup-Cancel-Tapped", new Dictionary<string, string> {{"Type", gameElement.Id}, {"Cost", inAppItem.Quantity + "Jade"}});
                                                HideLoading();
                                            }
                                        });
                                }
                                else
                                {
                                    ShowCharacterBehindPopup();
                                    HideLoading();
                                }
                            });
                        HideCharacterBehindPopup();

                        return;
                    }

                    // With no trade item, the purchase continues directly. inAppItem may be null
                    // here, which leads to a server-only purchase.
                    PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
                }
                else if (gameElementCurrency.Type == "jade")
                {
                    // Same shortfall rule as coins: a non-null in-app item means jade must be
                    // bought first, after a confirmation prompt; otherwise the server purchase
                    // runs directly.
                    var jadesRequired = Convert.ToInt32(gameElementCurrency.Value) - PlayerProfile.Jades;
                    var inAppItem = CurrencyConvertor.GetJadeConversionUsingInAppItem(jadesRequired);

                    if (null != inAppItem)
                    {
                        HideCharacterBehindPopup();

                        GameEvents.LogEvent("Insufficient-JadePopup-Shown", new Dictionary<string, string> {{"Type", gameElement.Id}, {"Cost", inAppItem.Quantity + "Jade"}});

                        HideLoading();

                        if (!Etcetera.CheckIfAccountPresent())
                        {
                            ShowCharacterBehindPopup();
                            HideLoading();
                            Etcetera.ShowAlert("Not Signed In", "Please login to your Google Account to make the purchase", "Ok");
                            return;
                        }

                        var message = string.Format("Buy {0} jade for {1}?", inAppItem.Quantity, inAppItem.CurrentPriceStr);

                        NotEnoughPopupShown = true;

                        ShowConversionPopup("NOT ENOUGH JADE", "Jade", message,
                                            (status) =>
                                            {
                                                ShowCharacterBehindPopup();
                                                NotEnoughPopupShown = false;
                                                if (status)
                                                {
                                                    GameEvents.LogEvent("Insufficient-JadePopup-Ok-Tapped", new Dictionary<string, string> {{"Type", gameElement.Id}, {"Cost", inAppItem.Quantity + "Jade"}});
                                                    PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
                                                }
                                                else
                                                {
                                                    GameEvents.LogEvent("Insufficient-JadePopup-Cancel-Tapped", new Dictionary<string, string> {{"Type", gameElement.Id}, {"Cost", inAppItem.Quantity + "Jade"}});
                                                    HideLoading();
                                                }
                                            });
                    }
                    else
                    {
                        PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
                    }
                }
                else if (gameElementCurrency.Type == "usd")
                {
                    // A usd element is bought as an in-app product only, with no in-game elements.
                    var inAppItem = Store.GetStoreItemById(gameElementId);
                    PurchaseItem(inAppItem, null, isOffer, callback);
                }
            }
            else
            {
                callback(false, null, "Unknown Id");
            }
        }
        else
        {
            callback(false, null, "Unknown Id");
        }
    }

    /// <summary>
    /// With a store item, the store purchase runs first and its receipt is verified by the server
    /// with the in-game elements. A cancel, failure or empty receipt shows the error popup without
    /// calling callback. Without a store item, the server purchase gets null ids, price 0 and a
    /// fixed receipt string.
    /// </summary>
    private void PurchaseItem(StoreItem inAppItem, List<Tuple<string, string, bool>> inGameElements, bool inAppIsOffer, Action<bool, string[], string> callback)
    {

        if (null != inAppItem)
        {
            ShowLoading("Connecting to Google Play...");
            GameManager.Instance.m_IsDoingInAppPurchase = true;
            PurchaseManager.Instance.PurchaseProduct(inAppItem.ProductId, inAppItem.Id, (purchaseStatus, receipt) =>
            {
                Util.Log("[StoreScene] PurchaseItem: " + purchaseStatus);
                GameManager.Instance.m_IsDoingInAppPurchase = false;
                if (purchaseStatus == PurchaseStatus.Cancelled || purchaseStatus == PurchaseStatus.Failure || string.IsNullOrEmpty(receipt))
                {
                    HideLoading();

                    ShowNativePopup(string.Empty, "Purchase Cancelled", "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
                }
                else
                {
                    MakePurchaseFromServer(inAppItem.Id, inAppItem.ProductId, "usd", inAppItem._DefaultPrice, receipt, inAppIsOffer, inGameElements, callback);
                }
            });
        }
        else
        {


            string Id = null != inAppItem ? inAppItem.Id : null;
            string productId = null != inAppItem ? inAppItem.ProductId : null;
            var currency = "usd";
            float price = null != inAppItem ? inAppItem._DefaultPrice : 0;
            var receipt = "SKIP_INAPP_VERIFICATION_PUHLEESE!!!";

            MakePurchaseFromServer(Id, productId, currency, price, receipt, inAppIsOffer, inGameElements, callback);
        }
    }

    /// <summary>
    /// The three server outcomes are success with card ids, failure with a message, and a partial
    /// purchase reported as failure. Each hides the overlay, calls callback, and only then clears
    /// the pending purchase fields.
    /// </summary>
    private void MakePurchaseFromServer(string inAppGameElementId, string inAppProductId, string inAppCurrency, float inAppCost, string inAppReceipt, bool inAppIsOffer, List<Tuple<string, string, bool>> inGameElements, Action<bool, string[], string> callback)
    {
        ShowLoading();

        NinjumpAPI.Purchase(inAppGameElementId, inAppProductId, inAppCurrency, inAppCost, inAppReceipt, inAppIsOffer, inGameElements, (ids, cardIds) =>
                            {
                                HideLoading();

                                if (null != callback)
                                {
                                    callback(true, cardIds, "Success");
                                }

                                CleanUpPurchaseItems();
                            },
                            message =>
                            {
                                HideLoading();

                                if (null != callback)
                                {
                                    callback(false, null, message);
                                }

                                CleanUpPurchaseItems();
                            },
                            ids =>
                            {
                                HideLoading();
                                if (null != callback)
                                {
                                    callback(false, null, "Partial Purchase");
                                }

                                CleanUpPurchaseItems();
                            }
        );
    }

    /// <summary>
    /// Resets the pending purchase data once a server purchase has finished.
    /// </summary>
    private void CleanUpPurchaseItems()
    {
        CharacterToPurchase = null;
        CharacterColorToPurchase = null;
        CardPackId = string.Empty;
        m_CoinItemPrefab = null;
    }
    #endregion

    #region Error Popup
    /// <summary>
    /// Shown by every bank handler when the session is invalid. The callback does nothing.
    /// </summary>
    private void ShowNoConnectionPopup()
    {
        m_Popup.Show("No Connection", "DisconnectedIcon", "Please check your internet connection and try again later.", "OK", string.Empty, SessionInValidPopupCallback);
    }

    private void SessionInValidPopupCallback(bool status)
    {
    }
    #endregion

    #region Native Popup
    /// <summary>
    /// Forwards to GameManager's native popup.
    /// </summary>
    private void ShowNativePopup(string icon, string title, string message, string positiveButtonText, string negativeButtonText, Action<bool> callback)
    {
		GameManager.Instance.ShowNativePopup (icon, title, message, positiveButtonText, negativeButtonText, callback);
    }
    #endregion
    #region Sounds

    /// <summary>
    /// Replaces the source's clip before playing, which stops any sound already on m_AudioSource.
    /// The card and character sounds use PlayOneShot instead, so they layer on top.
    /// </summary>
    private void PlaySound(AudioClip clip)
    {
        if (Settings.IsSoundFxOn)
        {
            m_AudioSource.clip = clip;
            m_AudioSource.Play();
        }
    }
    #endregion
    #endregion
}
