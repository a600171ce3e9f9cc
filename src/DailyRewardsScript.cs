/*
 * Drives the daily-rewards popup: a 20-day calendar built from a DailyReward (the cached static
 * Rewards, NinjumpAPI's copy, or a fresh fetch), and a collect button whose label text picks what
 * a tap does. Claiming goes through NinjumpAPI.ClaimDailyRewards, and its callback marks the
 * claimed cell. It then shows either a box breakdown or a message, and passes coin and jade
 * amounts to the MainMenu in m_Target for its currency animation. A day-20 panel lists characters:
 * a free one is claimed directly, while a paid one goes through PurchaseItem, which may offer a
 * jade-for-coins trade or a store purchase before MakePurchaseFromServer sends everything to the
 * server. m_IsCharacterScreenShown and m_IsBoxRewardShown decide what the back button closes, and
 * skeleton sorting orders are lowered and raised around the loading overlay and popups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ClosePopup deactivates this component's GameObject rather than destroying it, so the built
/// cells, the character cards and m_CharactersLoaded remain on the object between showings.
/// </summary>
public class DailyRewardsScript : MonoBehaviour
{

    /// <summary>
    /// Parent of the 20 calendar cells; PopulateCalendar places each cell at a local offset from
    /// it.
    /// </summary>
    public GameObject m_List;
    public GameObject m_Details;
    /// <summary>
    /// Shows the Description of the day that can be claimed next.
    /// </summary>
    public UILabel m_Value;
    /// <summary>
    /// The collect button. The text of its child UILabel doubles as the popup state that
    /// CollectButtonOnTap reads.
    /// </summary>
    public GameObject m_Button;
    public GameObject m_SubTitle;
    /// <summary>
    /// Each instance must carry a DailyRewardItemPrefab component, which PopulateCalendar and the
    /// claim callback fetch without a null check.
    /// </summary>
    public GameObject m_DailyRewardItemPrefab;
    public GameObject m_Loader;
    public UILabel m_Title;
    public UISprite m_LargeIcon;
    /// <summary>
    /// Main calendar view, hidden while the box panel or the character panel is shown.
    /// </summary>
    public GameObject m_Content;
    public GameObject m_RewardsMessage;
    /// <summary>
    /// Shown in place of the collect button while the claim request runs.
    /// </summary>
    public GameObject m_CollectLoader;

    public GameObject m_CharacterPanel;
    public GameObject m_CharacterCloseButton;

    public UIScrollView m_CharactersScrollView;
    public UIGrid m_CharactersGrid;
    /// <summary>
    /// Each instance must carry a DailyRewardItemCharacterScript, read both when the card is built
    /// and when its button is tapped.
    /// </summary>
    public GameObject m_DRCharacterPrefab;
    public GameObject m_CharacterLoader;
    /// <summary>
    /// Shown by ToggleAllButtons(false) while a free claim or a purchase is in flight.
    /// </summary>
    public GameObject m_PurchaseLoader;
    /// <summary>
    /// Set once the day-20 list has been built, so Day20OnTap requests it only once. A failed or
    /// empty load leaves it false, so the next tap asks again.
    /// </summary>
    private bool m_CharactersLoaded;
    /// <summary>
    /// Skeletons of the character cards, whose sorting order the loading and popup helpers switch
    /// between 5 and 0.
    /// </summary>
    private List<SkeletonAnimation> m_CharacterSkeletons;
    /// <summary>
    /// Character cards in the grid, walked by ToggleCharacterButtons.
    /// </summary>
    private List<GameObject> m_CharactersList;
    /// <summary>
    /// Calendar cells in day order, index 0 for day 1. PopulateCalendar rebuilds the list, and the
    /// claim callback indexes it.
    /// </summary>
    private List<GameObject> m_DailyRewardsItems = new List<GameObject>();

    /// <summary>
    /// Static, so the last loaded calendar outlives this instance. Start reuses it before asking
    /// NinjumpAPI, and the character claim and purchase callbacks overwrite it with a refetched
    /// calendar.
    /// </summary>
    public static DailyReward Rewards;

    /// <summary>
    /// Panel listing the contents of a claimed box reward.
    /// </summary>
    public GameObject m_BoxPanel;
    public GameObject m_BoxButton;
    /// <summary>
    /// The three box slots pair each sprite with the label of the same number.
    /// </summary>
    public UISprite m_Reward1Sprite;
    public UISprite m_Reward2Sprite;
    public UISprite m_Reward3Sprite;
    public UILabel m_Reward1Label;
    public UILabel m_Reward2Label;
    public UILabel m_Reward3Label;

    /// <summary>
    /// Set after a successful claim, so later collect taps fall through to the close branch.
    /// </summary>
    private bool m_RewardsClaimed;
    /// <summary>
    /// Only Start clears it. PopulateCharactersList sets it when an unclaimed character unlocks on
    /// the day that would be claimed next.
    /// </summary>
    private bool m_IsCharacterForFree;
    private bool m_IsCharacterScreenShown;
    private bool m_IsBoxRewardShown;

    // Popup Items
    public AlertPopupScript m_Popup;
    /// <summary>
    /// Used by PurchaseItem to offer trading jade for missing coins.
    /// </summary>
    public CoinsTradePopupScript m_CoinsTradePopup;
    /// <summary>
    /// Overlay switched by ShowLoading and HideLoading, with its text in PurchaseLoadingLabel.
    /// </summary>
    public GameObject PurchaseLoading;
    public UILabel PurchaseLoadingLabel;

    /// <summary>
    /// Static main-menu reference. When set, it receives this component in Start, the currency
    /// animations, the coin HUD refresh and the cleared DailyRewardsPopupShown flag on close.
    /// </summary>
    public static MainMenu m_Target;

    // Use this for initialization
    void Start()
    {
        // Prefers the calendar cached in the static field, then NinjumpAPI's copy, and only
        // fetches when neither exists; the fetch fills the cells later through the same
        // PopulateCalendar callback.
        if (null != Rewards)
        {
            PopulateCalendar(Rewards);
        }
        else if (null != NinjumpAPI.DailyRewards)
        {
            PopulateCalendar(NinjumpAPI.DailyRewards);
        }
        else
        {
            // Load Daily Rewards Calendar
            NinjumpAPI.GetDailyRewardsCalendar(PopulateCalendar);
        }

        // Attach buttons
        UIEventListener.Get(m_Button).onClick += CollectButtonOnTap;
        // Handlers are added with +=, so they stack if Start runs more than once on the same
        // object.
        UIEventListener.Get(m_CharacterCloseButton).onClick += CharacterCloseButtonOnTap;
        UIEventListener.Get(m_BoxButton).onClick += BoxButtonOnTap;

        // Start resets only these two flags; the box and character-screen flags keep whatever
        // value they had.
        m_RewardsClaimed = false;
        m_IsCharacterForFree = false;

        // The character lists are created here, so PopulateCharactersList, ToggleCharacterButtons
        // and the skeleton helpers depend on Start having run first.
        m_CharacterSkeletons = new List<SkeletonAnimation>();
        m_CharactersList = new List<GameObject>();

        if (null != m_Target)
        {
            // Hands this component to the main menu so it can reach the popup.
            m_Target.m_DailyRewardsScript = gameObject.GetComponent<DailyRewardsScript>();
        }
    }

    private void BoxButtonOnTap(GameObject go)
    {
        // A tap on the box panel's button closes the whole popup, not just the panel.
        ClosePopup();
    }

    public void BackButtonPressed()
    {
        // Back follows what is on screen: the character panel first, then the box panel. Otherwise
        // it acts like a collect tap, which claims, opens day 20 or closes, depending on the
        // button label.
        if (m_IsCharacterScreenShown)
        {
            CharacterCloseButtonOnTap(null);
        }
        else if (m_IsBoxRewardShown)
        {
            BoxButtonOnTap(null);
        }
        else
        {
            CollectButtonOnTap(null);
        }
    }

    private void CollectButtonOnTap(GameObject go)
    {
        // A claim needs a loaded calendar that allows one today and no claim yet from this
        // instance; anything else takes the close branch at the end.
        if ((null != Rewards) && Rewards.CanClaimToday && !m_RewardsClaimed)
        {
            // The label set by PopulateCalendar or the claim callback picks the action. "View"
            // (after day 19 is claimed) opens the day-20 panel, "Done" refreshes coins and closes,
            // and any other text starts the claim.
            if (m_Button.GetComponentInChildren<UILabel>().text == "View")
            {
                Day20OnTap(null);
            }
            else if (m_Button.GetComponentInChildren<UILabel>().text == "Done")
            {
                if (null != m_Target)
                {
                    m_Target.RefreshCoinsHud();
                }

                ClosePopup();

				// Analytics onto coins screens
				GameEvents.LogEvent("DailyReward-DoneTap", false);
            }
            else
            {
                // Clam the Daily Rewards
                m_CollectLoader.SetActive(true);
                // Hidden so it can't be tapped again while the request is in flight; the callback
                // shows it again.
                m_Button.SetActive(false);

                // Analytics onto coins screens
                GameEvents.LogEvent("DailyReward-CollectTap", false);

                GameEvents.ViaScreen = "DailyReward";
                NinjumpAPI.ClaimDailyRewards(
                    (DailyRewardClaimed items, string message) =>
                {
                    // Do this only when we are in the Main menu screen or else discard it
                    if (Application.loadedLevelName != "MainMenu")
                    {
                        return;
                    }

                    // Restored before the result is checked, so the button comes back on both
                    // success and error.
                    m_CollectLoader.SetActive(false);
                    m_Button.SetActive(true);

                    // An empty message means the claim succeeded.
                    if (string.IsNullOrEmpty(message))
                    {
                        // Rewards is not refetched after the claim, so LastClaimedDay still counts
                        // the days claimed before this one, and as a zero-based index it points at
                        // the claimed cell. With LastClaimedDay 4, index 4 is the day-5 cell
                        // PopulateCalendar selected. A negative value is clamped to 0, so the
                        // day-1 cell is used.
                        int numberOfDays = Rewards.LastClaimedDay;
                        if (numberOfDays < 0)
                        {
                            numberOfDays = 0;
                        }
                        
                        print("Claiming Reward for day: " + numberOfDays);

                        // The list holds the 20 cells in calendar order. Each PopulateCalendar run
                        // replaces the previous set, so this index points at the visible cells.
                        GameObject clickedItem = m_DailyRewardsItems[numberOfDays];
                        DailyRewardItemPrefab clickedItemScript = clickedItem.GetComponent<DailyRewardItemPrefab>();

                        // Turn off selected item
                        clickedItemScript.m_Selected.SetActive(false);
                        // Enable Equipped
                        clickedItemScript.m_Equipped.SetActive(true);
                        // The claimed cell's reward type chooses between the box breakdown and the
                        // plain message view.
                        if ("box" == clickedItemScript.m_RewardItem.Type)
                        {
                            m_BoxPanel.SetActive(true);
                            m_Content.SetActive(false);
                            m_IsBoxRewardShown = true;

                            // Slots fill in this order, so the first reward type in the box lands
                            // in slot 1.
                            List<UISprite> rewardSprites = new List<UISprite>();
                            rewardSprites.Add(m_Reward1Sprite);
                            rewardSprites.Add(m_Reward2Sprite);
                            rewardSprites.Add(m_Reward3Sprite);

                            List<UILabel> rewardLabels = new List<UILabel>();
                            rewardLabels.Add(m_Reward1Label);
                            rewardLabels.Add(m_Reward2Label);
                            rewardLabels.Add(m_Reward3Label);
                            
                            int index = 0;
                            string prevRewardType = string.Empty;
                            int prevQuantity = 0;

                            // Consecutive items of the same reward type are merged into one slot,
                            // and a slot is written when the type changes or the items end. For
                            // example, coin 10, coin 5, then jade 3 fills slot 0 with "15" coins
                            // when the jade item is reached, and slot 1 with "3" after the loop.
                            foreach (var boxItem in items)
                            {
                                print("BoxItem: " + boxItem.RewardType);
                                // Only neighbouring items merge. Coin, jade, coin gives two
                                // separate coin slots.
                                if (prevRewardType != boxItem.RewardType)
                                {
                                    if (!string.IsNullOrEmpty(prevRewardType))
                                    {
                                        // Only three slots exist. A fourth distinct type is
                                        // neither shown nor animated, though the loop keeps
                                        // tracking types.
                                        if (index < 3)
                                        {
                                            rewardSprites[index].spriteName = GetRewardSprite(prevRewardType);
                                            rewardSprites[index].MakePixelPerfect();
                                            rewardSprites[index].gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                                            rewardLabels[index].text = prevQuantity.ToString();
                                            index++;

                                            // Only coin and jade slots reach the main menu's
                                            // currency animation; other types are shown but not
                                            // animated.
                                            if ((null != m_Target) && (prevRewardType == "coin"))
                                            {
                                                m_Target.AddAddCurrencyWithAnimation("coin", prevQuantity);
                                            }

                                            if ((null != m_Target) && (prevRewardType == "jade"))
                                            {
                                                m_Target.AddAddCurrencyWithAnimation("jade", prevQuantity);
                                            }
                                        }
                                    }
                                    
                                    prevRewardType = boxItem.RewardType;
                                    prevQuantity = boxItem.Quantity;
                                }
                                else
                                {
                                    prevQuantity += boxItem.Quantity;
                                }
                            }

                            // Writes the last run of items, which the loop never flushes because
                            // no later type change follows it.
                            if (!string.IsNullOrEmpty(prevRewardType) && index < 3)
                            {
                                rewardSprites[index].spriteName = GetRewardSprite(prevRewardType);
                                rewardSprites[index].MakePixelPerfect();
                                rewardSprites[index].gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                                rewardLabels[index].text = prevQuantity.ToString();

                                if ((null != m_Target) && (prevRewardType == "coin" || prevRewardType == "jade"))
                                {
                                    m_Target.AddAddCurrencyWithAnimation(prevRewardType, prevQuantity);
                                }
                            }
                        }
                        else
                        {
                            // Non-box rewards swap the details for the claim message and turn the
                            // button into "Done", so the next tap closes the popup.
                            m_Details.SetActive(false);
                            m_RewardsMessage.SetActive(true);
                            UILabel buttonText = m_Button.GetComponentInChildren<UILabel>();

                            if (items != null)
                            {
                                foreach (DailyRewardClaimedItem dropItem in items)
                                {
                                    // analytics for taunts
                                    if (!string.IsNullOrEmpty(dropItem.GameElementId))
                                    {
                                        GameElement element = GameElementManager.GetGameElementById(dropItem.GameElementId);
                                        if ((element != null) && (element.Type == "taunt"))
                                        {
                                            GameEvents.LogEvent("TauntsPurchaseSuccess",
                                                new Dictionary<string, string>
                                        {
                                            {"TauntId", dropItem.GameElementId}
                                        }, false);
                                        }
                                    }

                                    // Each coin or jade item is animated on its own here; nothing
                                    // is merged in this branch.
                                    if ((null != m_Target) && (dropItem.RewardType == "coin"))
                                    {
                                        m_Target.AddAddCurrencyWithAnimation("coin", dropItem.Quantity);
                                    }

                                    if ((null != m_Target) && (dropItem.RewardType == "jade"))
                                    {
                                        m_Target.AddAddCurrencyWithAnimation("jade", dropItem.Quantity);
                                    }
                                }
                            }

                            buttonText.text = "Done";
                        }

                        // Set only on success, so a failed claim can be tried again by a later
                        // instance.
                        m_RewardsClaimed = true;
                    }
                    else
                    {
                        // Err modal
                        Etcetera.ShowAlert("Error", message, "Okay");
                        // A failed claim shows the server message and closes the popup, leaving
                        // m_RewardsClaimed false.
                        ClosePopup();
                    }
                });
            }
        }
        else
        {
            // Reached when no claim is possible or already made; the tap only closes the popup.
            ClosePopup();

			// Analytics onto coins screens
			GameEvents.LogEvent("DailyReward-DoneTap", false);
        }
    }

    private string GetRewardSprite(string type)
    {
        // Maps a box reward type to its small sprite. Types not listed fall back to the coins
        // icon.
        switch (type)
        {
            case "taunt":
                return "taunt_coin_small";
            case "coin":
                return "coins_icon";
            case "jade":
                return "jade_small";
            case "card":
                return "common_cards_small";
            default:
                return "coins_icon";
        }
    }

    private void PopulateCalendar(DailyReward rewards)
    {
        Util.Log("[DailyRewardsScript] - Rewards is null: " + 
            (null == rewards) +  " LastDay: " + (null == rewards ? -1 : rewards.LastClaimedDay));

        // Stored even when null, so a null result also clears the cached calendar.
        Rewards = rewards;

        if (null != rewards)
        {
            // populate the cells
            foreach (GameObject oldItem in m_DailyRewardsItems)
            {
                // Removes the cells from an earlier run, so repopulating after the character panel
                // doesn't stack a second grid. The list is then refilled in order.
                Destroy(oldItem);
            }
            m_DailyRewardsItems.Clear();

            // Counter is the one-based day number, 1 to 20, and is also used to index Calendar.
            int counter = 1;

            // Row-major 4×5 grid: day n sits at row (n-1)/5 and column (n-1)%5. Day 7 gives row 1,
            // column 1, at local position (100, -105).
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 5; col++)
                {
                    GameObject item = Instantiate(m_DailyRewardItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    item.transform.parent = m_List.transform;
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = new Vector3(col * 100f, row * -105f, 0f);

                    // Update text and check if it is claimed
                    DailyRewardItem rewardItem = rewards.Calendar[counter - 1];
                    DailyRewardItemPrefab itemPrefab = item.GetComponent<DailyRewardItemPrefab>();
                    itemPrefab.m_Day.text = counter.ToString();
                    itemPrefab.m_Selected.SetActive(false);
                    itemPrefab.m_Equipped.SetActive(false);
                    itemPrefab.m_RewardItem = rewardItem;

                    // The icon file name minus its ".png" extension is used as the sprite name.
                    itemPrefab.m_RewardIcon.spriteName = rewardItem.SmallIcon.Replace(".png", string.Empty);
                    itemPrefab.m_RewardIcon.MakePixelPerfect();


                    // Claimed days show the equipped marker from the start.
                    if (true == rewardItem.IsClaimed)
                    {
                        // Populate equipped
                        itemPrefab.m_Equipped.SetActive(true);
                    }

                    int tempCounter = counter;
                    // The cell after the last claimed day is the one to claim next; it is selected
                    // and fills the title, description and large icon. With LastClaimedDay 4, day
                    // 5 is selected and titled "Day 5 Reward".
                    if ((rewards.LastClaimedDay + 1) == tempCounter)
                    {
                        // Turn on selection
                        itemPrefab.m_Selected.SetActive(true);
                        m_Title.text = string.Format("Day {0} Reward", (rewards.LastClaimedDay + 1));
                        m_Value.gameObject.SetActive(true);
                        m_Value.text = rewardItem.Description;
                        m_LargeIcon.spriteName = rewardItem.LargeIcon;
                        m_LargeIcon.MakePixelPerfect();
                    }

                    // check if it is 20 day and add a method
                    if ((counter == 20) && rewardItem.LargeIcon.ToLower().Contains("character"))
                    {
                        UIEventListener.Get(item).onClick += Day20OnTap;

                        TweenScale twelScale = itemPrefab.m_RewardIcon.gameObject.AddComponent<TweenScale>();
                        twelScale.from = new Vector3(0.9f, 0.9f, 0.9f);
                        twelScale.to = new Vector3(1f, 1f, 1f);
                        twelScale.duration = 1f;
                        twelScale.style = UITweener.Style.PingPong;
                        twelScale.PlayForward();
                    }

                    m_DailyRewardsItems.Add(item);
                    counter ++;
                }
            }

            // The details, button and subtitle replace the loader only once a calendar has
            // arrived.
            m_Details.SetActive(true);
            m_Button.SetActive(true);
            m_SubTitle.SetActive(true);
            m_Loader.SetActive(false);

            // After 19 claimed days the button reads "View", which CollectButtonOnTap turns into
            // opening the day-20 panel.
            if (rewards.LastClaimedDay == 19)
            {
                // turn on view button to see character promotion
                m_Button.GetComponentInChildren<UILabel>().text = "View";
            }

            // Checked after the day-19 case, so when no claim is left today the label ends as
            // "Done" even if day 19 is claimed.
            if (!rewards.CanClaimToday)
            {
                m_Button.GetComponentInChildren<UILabel>().text = "Done";
            }
        }
        else
        {
            // A missing calendar closes the popup instead of leaving the loader up.
            ClosePopup();
        }
    }

    private void ClosePopup()
    {
        // Deactivating the object hides the popup. The flag on m_Target tells the main menu it is
        // no longer shown.
        this.gameObject.SetActive(false);

        if (null != m_Target)
        {
            m_Target.DailyRewardsPopupShown = false;
        }
    }

    private void Day20OnTap(GameObject go)
    {
        m_CharacterPanel.SetActive(true);
        m_Content.SetActive(false);
        // Recorded so BackButtonPressed closes this panel first.
        m_IsCharacterScreenShown = true;

        // Analytics onto coins screens
        GameEvents.LogEvent("DailyRewards-D20Tap", false);

        // The character list is requested only until a load succeeds; later taps just show the
        // built panel.
        if (!m_CharactersLoaded)
        {
            m_CharacterLoader.SetActive(true);
            NinjumpAPI.GetDailyRewardD20Details(PopulateCharactersList);
        }
    }

    private void AlignCharacterDragpanel()
    {
        // Assuming we have two
        int collumns = 1;
        // Moves the scroll view left by one 280-wide column and shifts the clip range right by the
        // same amount, so the content moves while the visible window stays in place. Here
        // localPosition.x becomes -280 and clipRange.x becomes 280.
        float shift = collumns * 280f;

        var uiPanel = m_CharactersScrollView.gameObject.GetComponent<UIPanel>();
        var localPosition = m_CharactersScrollView.gameObject.transform.localPosition;
        localPosition = new Vector3(-1f * shift, localPosition.y, localPosition.z);
        m_CharactersScrollView.gameObject.transform.localPosition = localPosition;

        // Change clip
        var clipRange = uiPanel.clipRange;
        clipRange.x = localPosition.x * -1;
        uiPanel.clipRange = clipRange;
    }

    private void PopulateCharactersList(DailyRewardD20 rewards)
    {
        // A null result, a null list or an empty list takes the else branch, which goes back to
        // the calendar.
        if ((null != rewards) && (null != rewards.Rewards) && (0 < rewards.Rewards.Count))
        {
            foreach (DailyRewardD20Item item in rewards.Rewards)
            {
                Util.Log("CharacterId: " + item.CharacterId + " ClaimedState: " + item.ClaimedState);

                // The character id must resolve, since its colour, price and atlas are read
                // without a null check.
                Character character = CharacterManager.GetCharacterById(item.CharacterId);
                CharacterColor characterColor = character.GetCharacterColourById(item.CharacterColorId);

                GameObject characterItem = Instantiate(m_DRCharacterPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                characterItem.transform.parent = m_CharactersGrid.transform;
                characterItem.transform.localScale = Vector3.one;

                // Populate the name, price, image, character colored
                var characterItemScript = characterItem.GetComponent<DailyRewardItemCharacterScript>();
                characterItemScript.m_Title.text = character.Name;

                // CurrencyValue is the in-game price. The label shows its real-money equivalent
                // from CurrencyConvertor, while the buy button shows the in-game amount with a
                // coin or jade icon.
                int charPrice = character.CurrencyValue;
                double realValue = 0;
                string priceSpriteName = "coin";

                if (character.CurrencyType == CurrencyType.CURRENCY_COIN)
                {
                    realValue = (double)CurrencyConvertor.GetCoinValueForInApp(charPrice).CurrentPrice;
                    priceSpriteName = "coin";
                }
                else
                {
                    realValue = (double)CurrencyConvertor.GetJadeConversionUsingInAppItem(charPrice).CurrentPrice;
                    priceSpriteName = "jade";
                }

                // The converted store price is shown with a "$" prefix.
                characterItemScript.m_Price.text = string.Format("${0}", realValue);
                characterItemScript.m_RewardItem = item;
                Util.Log("Character is null: " + (null == character) + " CharacterColor is null: " + (null == characterColor));

                SkeletonDataAsset skeletonDataAsset = null;
                skeletonDataAsset = AssetManager.Instance.GetSkeletonDataForFrontCharacter(character.CharacterAtlas);

                SkeletonAnimation skeletonAnimation = characterItemScript.m_SkeletonAnimation;
                skeletonAnimation.skeletonDataAsset = skeletonDataAsset;
                // The skeleton is reset after its data asset is swapped, then loops the "Front"
                // animation on track 0.
                skeletonAnimation.Reset();

                skeletonAnimation.state.SetAnimation(0, "Front", true);
                // Kept so the loading and popup helpers can change this skeleton's sorting order.
                m_CharacterSkeletons.Add(skeletonAnimation);

                // Colour is applied only when the character has colorable attachments.
                if (null != character.ColorableAttachments)
                {
                    // set characterColor to skeleton
                    character.SetCharacterColor(characterItemScript.m_SkeletonAnimation.skeleton, Util.GetColorByCode(characterColor.ColorValue));
                }

                // Claimed cards hide the button and price and show the claimed text, and get no
                // tap handler.
                if (item.ClaimedState == "claimed")
                {
                    characterItemScript.m_Button.SetActive(false);
                    characterItemScript.m_ClaimedText.SetActive(true);
                    characterItemScript.m_Price.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    // A character is free only when it unlocks on the day that would be claimed
                    // next (LastClaimedDay + 1); the others show their price. With LastClaimedDay
                    // 19, an item with UnlocksOnDay 20 is free.
                    if ((Rewards.LastClaimedDay + 1) != item.UnlocksOnDay)
                    {
                        // jade/coins
                        characterItemScript.m_ButtonLabel.SetActive(false);
                        characterItemScript.m_ButtonPrice.gameObject.SetActive(true);
                        characterItemScript.m_ButtonPriceIcon.gameObject.SetActive(true);
                        characterItemScript.m_ButtonPrice.text = charPrice.ToString();
                        characterItemScript.m_ButtonPriceIcon.spriteName = priceSpriteName;
                        characterItemScript.m_ButtonPriceIcon.MakePixelPerfect();
                    }
                    else
                    {
                        characterItemScript.m_ButtonLabel.SetActive(true);
                        characterItemScript.m_ButtonPrice.gameObject.SetActive(false);
                        characterItemScript.m_ButtonPriceIcon.gameObject.SetActive(false);
                        m_IsCharacterForFree = true;
                    }

                    // Unclaimed cards, free or paid, share one handler that reads the
                    // m_IsCharacterForFree flag when tapped.
                    UIEventListener.Get(characterItemScript.m_Button).onClick += CharacterPurchaseOnTap;
                }

                m_CharactersList.Add(characterItem);
            }

            // Repositions the grid once, after every card is added.
            m_CharactersGrid.Reposition();
            m_CharacterLoader.SetActive(false);
            // Set only here, after the whole list is built.
            m_CharactersLoaded = true;

            // Align box
            AlignCharacterDragpanel();
        }
        else
        {
            // On a failed load the panel closes and the calendar returns; m_CharactersLoaded stays
            // false.
            m_CharacterPanel.SetActive(false);
            m_Content.SetActive(true);
            m_CharacterLoader.SetActive(false);
        }
    }

    // Purchase Related Code
    private void CharacterPurchaseOnTap(GameObject go)
    {
        // The tapped object is the card's button, and its parent carries the card script and the
        // reward item.
        var prefab = go.transform.parent.GetComponent<DailyRewardItemCharacterScript>();

        // Once any card was found free, every tap takes the claim path, whichever card it is.
        if (m_IsCharacterForFree)
        {
            // Hides the close button and the unclaimed card buttons and shows the purchase loader
            // until the request returns.
            HideAllButtons();

            NinjumpAPI.ClaimDailyRewards(prefab.m_RewardItem.CharacterId,
                (D20Claimed, message) =>
            {
                // Refetches the calendar in the background. Rewards is replaced when that call
                // returns, which may be after the buttons are shown again.
                NinjumpAPI.GetDailyRewardsCalendar((rewards) =>
                {
                    Rewards = rewards;
                });

                ShowAllButtons();
                if (string.IsNullOrEmpty(message))
                {
                    // Show message
                    prefab.m_ClaimedText.SetActive(true);
                    prefab.m_Button.SetActive(false);
                    // After a free claim, the other unclaimed cards' buttons are hidden again,
                    // right after ShowAllButtons restored them.
                    ToggleCharacterButtons(false);

                    // Analytics onto coins screens
                    GameEvents.LogEvent("DailyRewards-D20Claimed", false);
                }
                else
                {
                    Etcetera.ShowAlert("Error", message, "Okay");
                }
            });
        }
        else
        {
            // The character id doubles as the game element id for the purchase.
            GameElement gameElement = GameElementManager.GetGameElementById(prefab.m_RewardItem.CharacterId);
            Character characterInPause = CharacterManager.GetCharacterById(prefab.m_RewardItem.CharacterId);
            

            // Take care of insufficient coins
            HideAllButtons();
            // Pays in the character's own currency type. PurchaseItem reports through this
            // callback, though its decline and store-cancel paths restore the buttons themselves
            // without calling it.
            PurchaseItem(gameElement, characterInPause.CurrencyTypeStr.ToLower(), false,
                (bool status, string[] items, string message) =>
            {
                NinjumpAPI.GetDailyRewardsCalendar((rewards) =>
                {
                    Rewards = rewards;
                });

                ShowAllButtons();
                if (status)
                {
                    // Show message
                    prefab.m_ClaimedText.SetActive(true);
                    prefab.m_Button.SetActive(false);

                    // Analytics onto coins screens
                    GameEvents.LogEvent("DailyRewards-D20Purchased", false);
                }
                else
                {
                    // When no account is present, PurchaseItem has already shown a sign-in alert
                    // before reporting failure, so this second popup is skipped.
                    if (Etcetera.CheckIfAccountPresent())
                    {
                        ShowNativePopup(string.Empty, "Purchase Cancelled",
                            "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
                    }
                }
            });
        }
    }

    private void HideAllButtons()
    {
        ToggleAllButtons(false);
    }

    private void ShowAllButtons()
    {
        ToggleAllButtons(true);
    }

    private void ToggleAllButtons(bool isVisible)
    {
        // false hides the close button and the unclaimed card buttons and shows the purchase
        // loader; true reverses all three.
        m_CharacterCloseButton.SetActive(isVisible);
        m_PurchaseLoader.SetActive(!isVisible);
        ToggleCharacterButtons(isVisible);
    }

    private void ToggleCharacterButtons(bool isVisible)
    {
        foreach (GameObject item in m_CharactersList)
        {
            var itemScript = item.GetComponent<DailyRewardItemCharacterScript>();
            // Cards whose claimed text is visible keep their button hidden, whatever isVisible is.
            if (!itemScript.m_ClaimedText.activeInHierarchy)
            {
                itemScript.m_Button.SetActive(isVisible);
            }
        }
    }

    private void CharacterCloseButtonOnTap(GameObject go)
    {
        m_CharacterPanel.SetActive(false);
        m_Content.SetActive(true);
        m_IsCharacterScreenShown = false;

        // When LastClaimedDay is 19, closing the panel closes the popup. Otherwise the calendar is
        // rebuilt from Rewards, which a claim or purchase callback may have replaced.
        if (Rewards.LastClaimedDay == 19)
        {
            ClosePopup();
        }
        else
        {
            PopulateCalendar(Rewards);
        }
    }

    // Generic method to handle purchases
    private void PurchaseItem(GameElement gameElement, string currency, bool isOffer,
        Action<bool, string[], string> callback)
    {
        // Works out what must be bought before the server purchase. A list of (element id,
        // currency, offer) entries starts with the element itself. A character with colours adds
        // its default colour, and a coin shortfall may put a jade trade in front. A store item may
        // cover the rest, and every path that goes ahead ends in the StoreItem overload.
        string inAppGameElementId = gameElement.Id;
        Util.Log("Purchasing Item Id: " + gameElement.Id + " using " + currency);

        // An empty currency, or one the element doesn't list, ends at once with "Unknown Id".
        if (!string.IsNullOrEmpty(currency))
        {

            // Check if the purchase is of required type
            GameElementCurrency gameElementCurrency = gameElement.Currency.GetCurrencyByCurrencyType(currency);
            if (null != gameElementCurrency)
            {
                List<Tuple<string, string, bool>> inGameElementsToPurchase = new List<Tuple<string, string, bool>>();
                inGameElementsToPurchase.Add(new Tuple<string, string, bool>(inAppGameElementId, currency, isOffer));

                // Add additional checks if the item has a offer schema
                if (("offer" == gameElement.Type) && ("usd" != gameElement.Currency[0].Type))
                {
                    isOffer = false;
                }

                // check for atlas now. This is being used for chat menu only.
                if (gameElement.Type == "character")
                {
                    // The character must resolve here, since HasColors is read without a null
                    // check.
                    Character character = CharacterManager.GetCharacterById(inAppGameElementId);
                    if (character.HasColors)
                    {
                        inGameElementsToPurchase.Add(new Tuple<string, string, bool>(character.DefaultCharacterColor.Id, character.DefaultCharacterColor.CurrencyTypeStr.ToLower(), false));
                    }
                }

                StoreItem inAppItem = null;
                if (gameElementCurrency.Type == "coin")
                {
                    // The shortfall is the price minus the current coins: a price of 500 with 200
                    // coins needs 300. The converters are called with whatever value results, even
                    // zero or less.
                    int requiredCoinAmount = Convert.ToInt32(gameElementCurrency.Value) - PlayerProfile.Coins;
                    inAppItem = CurrencyConvertor.GetCoinConversionUsingInAppItem(requiredCoinAmount);

                    // Check if we can buy the coins using the jade
                    var jadeItemId = CurrencyConvertor.GetCoinConversionUsingJade(requiredCoinAmount);
                    // A jade item id means the missing coins can be traded for jade, which the
                    // player confirms first.
                    if (!string.IsNullOrEmpty(jadeItemId))
                    {
                        StoreItem jadeItem = Store.GetStoreItemById(jadeItemId);
                        // Inserted at index 0, so the trade entry comes before the element in the
                        // list sent to the server.
                        inGameElementsToPurchase.Insert(0, new Tuple<string, string, bool>(jadeItem.Id, "jade", false));

                        Util.Log("Purchasing Item Id: " + gameElement.Id + " using " + currency);

                        GameEvents.LogEvent("Insufficient-CoinsPopup-Shown",
                            new Dictionary<string, string>
                                                    {
                                                        {"Type", gameElement.Id},
                                                        {"Cost", string.Format("{0}Jade", jadeItem._DefaultPrice.ToString())}
                                                    }, false);

                        // Show the item confirmation and than go to Jade purchase screen
                        string message = string.Format("Trade jade for {0} coins?", jadeItem.Quantity);
                        
                        HideLoading();

                        // The trade confirmation shows the jade item's default price. Its result
                        // drives the rest of this purchase.
                        m_CoinsTradePopup.Show("Not Enough Coins", message, jadeItem._DefaultPrice,
                            (bool status) =>
                            {
                                if (status)
                                {
                                    // When no store item came back for the shortfall, the
                                    // StoreItem overload goes straight to the server; otherwise
                                    // the player must also confirm buying jade.
                                    if (null == inAppItem)
                                    {
                                        ShowCharacterBehindPopup();

                                        PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
                                    }
                                    else
                                    {
                                        // Check if we have jade to purchase the coins or make the inapp purchase
                                        message = string.Format("Buy {0} jade for {1}?", inAppItem.Quantity, inAppItem.CurrentPriceStr);

                                        GameEvents.LogEvent("Insufficient-JadePopup-Shown",
                                                new Dictionary<string, string>
                                                {
                                                    {"Type", gameElement.Id},
                                                    {"Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
                                                }, false);

                                        // Without an account, the store step is not attempted: an
                                        // alert is shown and the caller gets failure.
                                        if (!Etcetera.CheckIfAccountPresent())
                                        {
                                            ShowCharacterBehindPopup();
                                            HideLoading();

                                            Etcetera.ShowAlert("Not Signed In", "Please login to your Google Account to make the purchase", "Ok");
                                            if (null != callback)
                                            {
                                                callback(false, null, "Not Enough Jade");
                                            }

                                            return;
                                        }

                                        // Native AOS.
                                        ShowConversionPopup("NOT ENOUGH JADE", "Coin", message,
                                            (bool nativePopupStatus) =>
                                            {
                                                ShowCharacterBehindPopup();

                                                if (nativePopupStatus)
                                                {
                                                    GameEvents.LogEvent("Insufficient-JadePopup-Ok-Tapped",
                                                            new Dictionary<string, string>
                                                    {
                                                        {"Type", gameElement.Id},
                                                        {"Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
                                                    }, false);

                                                    PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
                                                }
                                                else
                                                {
                                                    GameEvents.LogEvent("Insufficient-JadePopup-Cancel-Tapped",
                                                            new Dictionary<string, string>
                                                    {
                                                        {"Type", gameElement.Id},
                                                        {"Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
                                                    }, false);

                                                    HideLoading();
                                                    ShowAllButtons();
                                                }
                                            });
                                    }
                                }
                                else
                                {
                                    // Declining the trade restores the skeleton order, loader and
                                    // buttons without calling callback.
                                    ShowCharacterBehindPopup();
                                    HideLoading();
                                    ShowAllButtons();
                                }
                            });

                        // Runs right after the trade popup is shown, setting the skeletons'
                        // sorting order to 0 while it is open. Each answer path sets it back to 5.
                        HideCharacterBehindPopup();
                    }
                    else
                    {
                        // Buy via inApp
                        // Blindly call it without analytics
                        PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
                    }
                }
                else if (gameElementCurrency.Type == "jade")
                {
                    // Same shortfall rule as for coins: price minus current jade.
                    int requiredJadeAmount = Convert.ToInt32(gameElementCurrency.Value) - PlayerProfile.Jades;
                    inAppItem = CurrencyConvertor.GetJadeConversionUsingInAppItem(requiredJadeAmount);

                    // A store item means the jade must be bought first, after the player confirms;
                    // without one the purchase goes straight on.
                    if (null != inAppItem)
                    {
                        // show confirmation
                        HideCharacterBehindPopup();

                        GameEvents.LogEvent("Insufficient-JadePopup-Shown",
                                                new Dictionary<string, string>
                                                {
                                                    {"Type", gameElement.Id},
                                                    {"Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
                                                }, false);

                        HideLoading();

                        // Without an account, the caller gets failure after a sign-in alert and no
                        // jade popup is shown.
                        if (!Etcetera.CheckIfAccountPresent())
                        {
                            ShowCharacterBehindPopup();
                            HideLoading();

                            Etcetera.ShowAlert("Not Signed In", "Please login to your Google Account to make the purchase", "Ok");
                            if (null != callback)
                            {
                                callback(false, null, "Not Enough Jade");
                            }

                            return;
                        }


                        string message = string.Format("Buy {0} jade for {1}?", inAppItem.Quantity, inAppItem.CurrentPriceStr);
                        ShowConversionPopup("NOT ENOUGH JADE", "Jade", message,
                            (bool status) =>
                            {
                                // Runs for both answers, so the skeletons return to order 5 once
                                // the popup closes.
                                ShowCharacterBehindPopup();

                                if (status)
                                {
                                    GameEvents.LogEvent("Insufficient-JadePopup-Ok-Tapped",
                                        new Dictionary<string, string>
                                                    {
                                                        {"Type", gameElement.Id},
                                                        {"Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
                                                    }, false);

                                    PurchaseItem(inAppItem, inGameElementsToPurchase, isOffer, callback);
                                }
                                else
                                {
                                    GameEvents.LogEvent("Insufficient-JadePopup-Cancel-Tapped",
                                        new Dictionary<string, string>
                                                    {
                                                        {"Type", gameElement.Id},
                                                        {"Cost", string.Format("{0}Jade", inAppItem.Quantity.ToString())}
                                                    }, false);

                                    HideLoading();
                                    ShowAllButtons();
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
                    // Buy via inapp and callback and kick in the purchase process
                    inAppItem = Store.GetStoreItemById(inAppGameElementId);
                    // A real-money element is looked up as a store item by the same id, and no
                    // in-game elements go with it.
                    PurchaseItem(inAppItem, null, isOffer, callback);
                }
            }
            else
            {
                // Wrong Id or the item does not have the requested Currency type.
                callback(false, null, "Unknown Id");
            }
        }
        else
        {
            // Wrong Id or the item does not have the requested Currency type.
            callback(false, null, "Unknown Id");
        }
    }

    // Make InApp Call and than PurchaseFromServer
    private void PurchaseItem(StoreItem inAppItem, List<Tuple<string, string, bool>> inGameElements, bool inAppIsOffer,
        Action<bool, string[], string> callback)
    {
        // A store item means a store purchase must succeed first, and its receipt goes to the
        // server.
        if (null != inAppItem)
        {
            ShowLoading("Connecting to Google Play...");

            // Raised for the length of the store flow and lowered as soon as the store answers.
            GameManager.Instance.m_IsDoingInAppPurchase = true;
            PurchaseManager.Instance.PurchaseProduct(inAppItem.ProductId,
                (PurchaseStatus purchaseStatus, string receipt) =>
                {
                    Util.Log("[StoreScene] PurchaseItem: " + purchaseStatus);
                    GameManager.Instance.m_IsDoingInAppPurchase = false;
                    // A cancelled or failed store purchase, or one without a receipt, ends here
                    // with the generic popup. callback is not called, so the buttons are restored
                    // directly.
                    if (purchaseStatus == PurchaseStatus.Cancelled || purchaseStatus == PurchaseStatus.Failure || string.IsNullOrEmpty(receipt))
                    {
                        HideLoading();
                        ShowAllButtons();

                        ShowNativePopup(string.Empty, "Purchase Cancelled",
                            "There was an error completing your transaction. You have not been charged. Please try again later.", "OK", string.Empty, null);
                        return;
                    }

                    // The receipt is sent with the in-game elements in one server request, marked
                    // as a usd payment at the item's default price.
                    MakePurchaseFromServer(inAppItem.Id, inAppItem.ProductId, "usd", (float)inAppItem._DefaultPrice, receipt, inAppIsOffer, inGameElements,
                        callback);
                });
        }
        else
        {
            // With no store item, the server request goes ahead without a store transaction.
            // inAppItem is null on this branch, so the id, product id and cost come out null, null
            // and 0.
            string inAppGEID = null == inAppItem ? null : inAppItem.Id;
            string inAppPID = null == inAppItem ? null : inAppItem.ProductId;
            string inAppCurrency = "usd";
            float inAppCost = null == inAppItem ? 0.0f : (float)inAppItem._DefaultPrice;
            string inAppReceipt = "SKIP_INAPP_VERIFICATION_PUHLEESE!!!";
            
            MakePurchaseFromServer(inAppGEID, inAppPID, inAppCurrency, inAppCost, inAppReceipt, inAppIsOffer, inGameElements,
                callback);
        }
    }

    private void MakePurchaseFromServer(string inAppGameElementId, string inAppProductId, string inAppCurrency,
        float inAppCost, string inAppReceipt, bool inAppIsOffer, List<Tuple<string, string, bool>> inGameElements,
        Action<bool, string[], string> callback)
    {
        ShowLoading();
        // Maps the server's three outcomes onto callback: success passes the card ids with
        // "Success", an error passes its message, and a partial failure passes "Partial Purchase";
        // both failures pass false.
        NinjumpAPI.Purchase(inAppGameElementId, inAppProductId, inAppCurrency, inAppCost, inAppReceipt, inAppIsOffer,
            inGameElements,
            (ids, cardIds) =>
            {
                HideLoading();

                // Purchase is complete
                if (null != callback)
                {
                    callback(true, cardIds, "Success");
                }
            },
            (errorMessage) =>
            {
                HideLoading();

                // There was an error while purchasing
                if (null != callback)
                {
                    callback(false, null, errorMessage);
                }
            },
            (partialFailureItems) =>
            {
                HideLoading();

                // There was an error while purchasing
                if (null != callback)
                {
                    callback(false, null, "Partial Purchase");
                }
            });
    }

    // Conversion Related
    private void ShowConversionPopup(string title, string icon, string message, Action<bool> action)
    {
        // Passes icon before title to match ShowNativePopup's parameter order, with YES and NO
        // buttons.
        ShowNativePopup(icon, title, message, "YES", "NO", action);
    }

    private void ShowNativePopup(string icon, string title, string message, string positiveButtonText,
        string negativeButtonText, Action<bool> callback)
    {
        GameManager.Instance.ShowNativePopup(icon, title, message, positiveButtonText, negativeButtonText, callback);
    }

    // Testing if I can move skeletons behind or infront
    private void ShowCharacterBehindPopup()
    {
        foreach (SkeletonAnimation skeletonAnimation in m_CharacterSkeletons)
        {
            // Sets each card skeleton to sorting order 5. HideLoading and the popup answer paths
            // call this.
            skeletonAnimation.renderer.sortingOrder = 5;
        }
    }

    private void HideCharacterBehindPopup()
    {
        foreach (SkeletonAnimation skeletonAnimation in m_CharacterSkeletons)
        {
            // Sets each card skeleton to sorting order 0, as done while the loading overlay or a
            // popup is up.
            skeletonAnimation.renderer.sortingOrder = 0;
        }
    }

    // Generic code to show loading
    private void ShowLoading(string message = null)
    {
        if (string.IsNullOrEmpty(message))
        {
            // With no message given, the overlay reads "Verifying Purchase...", as in
            // MakePurchaseFromServer.
            message = "Verifying Purchase...";
        }

        PurchaseLoadingLabel.text = message;
        PurchaseLoading.SetActive(true);
        // Showing the overlay drops the skeletons to order 0; HideLoading sets them back to 5.
        HideCharacterBehindPopup();
    }

    private void HideLoading()
    {
        PurchaseLoading.SetActive(false);
        ShowCharacterBehindPopup();
    }
}
