/*
 * Tests drive the store through scripted taps and waits on a headless engine, then check shown
 * labels, counts of active objects and the player's profile. Each test first calls OpenStore, then
 * reads the scene through Label and ActiveCount. Expected balances are worked out from the
 * starting purchase-currency amounts, so each assertion's price can be checked by subtraction.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

// Jobs 12-17: the store, from the main menu's store button (a new player has 500 coins and 15 jade).
public class StoreJobsTests : GameTest
{
	// A race's end on the server gives the xp (200: level 3, where cards and offers open).
	static void OpenStore(int xp = 0, string username = "storeninja")
	{
		BootAndRegister(username);
		// With xp left at 0 no race is ended, so the player stays below level 3; Job14's locked
		// test relies on this.
		if (xp > 0)
			NinjumpAPI.RaceEnd("room1", 1, xp, 60f, 0, 0, null, null);
		// Run takes its steps in order: the first wait lets the menu settle before the tap, and
		// the last lets the store load.
		Run("wait 1", "tap m_StoreButton", "wait 3");
	}

	static string Label(string path)
	{
		// Returns the displayed text, so prices are compared as strings such as "1500", not as
		// numbers.
		return Engine.FindActive(path).GetComponent<UILabel>().text;
	}

	static int ActiveCount(string name)
	{
		// Matches the exact name and needs activeInHierarchy, so objects under a hidden parent
		// count as 0, as with Monk's swatches.
		return Engine.Objects.Count(g => g.name == name && g.activeInHierarchy);
	}

	[Fact]
	public void Job12_CostumesListCharactersWithPricesAndTheSelectedMark()
	{
		OpenStore();
		Run("tap m_CostumesButton", "wait 2");
		Assert.Equal(CharacterManager.AllCharacters.Count, ActiveCount("m_MyCharacterPrefab(Clone)"));
		Assert.Equal("Classic", Label("m_CharacterDetails/m_CharacterName"));
		Assert.Equal("SELECTED", Label("m_CharacterDetails/m_SelectButtonText"));
		// Only the unbought Panda shows its FREE tag.
		Assert.Equal(1, ActiveCount("m_FreeTag"));
		// A "[n]" suffix picks one of several same-named clones; Samurai's price shows in place of
		// the colour's.
		Run("tap m_ColorPickers1", "tap m_MyCharacterPrefab(Clone)[2]", "wait 1");
		Assert.Equal("Samurai", Label("m_CharacterDetails/m_CharacterName"));
		Assert.Equal("1500", Label("m_CharacterDetails/m_SelectButtonPrice"));
		// Each colourable character fills the four swatches: Kunoichi's last colour costs 5 jade.
		Run("tap m_MyCharacterPrefab(Clone)[1]", "wait 1", "tap m_ColorPickers3");
		// Picker 3 is the fourth swatch, after Kunoichi at clone index 1 is shown.
		Assert.Equal("5", Label("m_CharacterDetails/m_SelectButtonPrice"));
		// Monk has no colours: his row hides with its swatches.
		Run("tap m_MyCharacterPrefab(Clone)[3]", "wait 1");
		Assert.Equal(0, ActiveCount("m_ColorPickers0"));
		// Back leads to the tab selection, then to the menu.
		Run("tap m_BackButton", "wait 1");
		Assert.NotNull(Engine.FindActive("m_StoreSelection"));
		Assert.Null(Engine.FindActive("m_CharacterScreen"));
		Run("tap m_BackButton", "wait 2");
		Assert.Equal("MainMenu", Engine.LoadedScene);
	}

	[Fact]
	public void Job13_BuyingAColourTakesCoinsAndEquipsIt()
	{
		OpenStore();
		Run("tap m_CostumesButton", "wait 2", "tap m_ColorPickers1", "wait 1");
		Assert.Equal("200", Label("m_CharacterDetails/m_SelectButtonPrice"));
		Run("tap m_CharacterSelectButton", "wait 2");
		// 500 coins less the 200 colour price leaves 300.
		Assert.Equal(300, PlayerProfile.Coins);
		// The bought colour is kept as a hex string.
		Assert.Equal("e53935", PlayerProfile.CurrentCharacterColor);
		Assert.Equal("SELECTED", Label("m_CharacterDetails/m_SelectButtonText"));
	}

	// Jobs 5 and 13: a player who typed capitals links Facebook from Panda's button; the popup closes on Panda unlocked.
	[Fact]
	public void Job13_LinkingFacebookUnlocksPandaToEquip()
	{
		OpenStore(0, "StoreNinja");
		// The connect button is tapped twice, with a wait between the taps.
		Run("tap m_CostumesButton", "wait 2", "tap m_MyCharacterPrefab(Clone)[4]", "wait 1", "tap m_CharacterSelectButton",
			"tap m_FBConnect/m_ConnectButton", "wait 2", "tap m_FBConnect/m_ConnectButton");
		Assert.Equal("SELECT", Label("m_CharacterDetails/m_SelectButtonText"));
		Run("tap m_CharacterSelectButton", "wait 2");
		Assert.Equal("Panda", PlayerProfile.CurrentCharacterName);
	}

	[Fact]
	public void Job13_TooFewCoinsOffersATradeThatBuysAndEquipsTheCharacter()
	{
		OpenStore();
		Run("tap m_CostumesButton", "wait 2", "tap m_MyCharacterPrefab(Clone)[2]", "wait 1", "tap m_CharacterSelectButton", "wait 1");
		Assert.Equal("Not Enough Coins", Label("m_CoinsTradePopup/m_HeaderMessage"));
		// The popup alone spends nothing: coins stay at 500 until the trade is accepted.
		Assert.Equal(500, PlayerProfile.Coins);
		Run("tap m_CoinsTradePopup/m_BuyButton", "wait 2");
		// Worked numbers: the trade took 10 jade (15 to 5), and 500 plus the traded coins minus
		// 1500 leaves 200, so the trade added 1200 coins.
		Assert.Equal(200, PlayerProfile.Coins);
		Assert.Equal(5, PlayerProfile.Jades);
		Assert.True(CharacterManager.GetCharacterById("IGR-003").IsPurchased);
		Assert.Equal("Samurai", PlayerProfile.CurrentCharacterName);
	}

	[Fact]
	public void Job14_ACardPackAddsCardsShownInTheCounts()
	{
		OpenStore(200);
		Run("tap m_CardsButton", "wait 1", "tap m_CardPack3CoinsButton", "wait 6");
		Assert.Equal(200, PlayerProfile.Coins);
		// Sums every active count label, so three cards pass whether they are different or share
		// one label.
		Assert.Equal(3, Engine.Objects.Where(g => g.name == "m_CardCount" && g.activeInHierarchy).Sum(g => int.Parse(g.GetComponent<UILabel>().text)));
		// The pack draws from the cards level 3 unlocks.
		Assert.All(NinjumpAPI.Player.Cards.Keys, id => Assert.Equal(3, CardManager.GetCardById(id).UnlockLevel));
	}

	[Fact]
	public void Job14_CardsAndOffersStayLockedBelowTheirLevel()
	{
		OpenStore();
		// The locked button's label shows the level that unlocks cards.
		Assert.Equal("Lv 3", Label("m_CardsLockedButtonText"));
		Run("tap m_CardsButton", "wait 1");
		// Tapping the locked button opens no cards screen, and the store's tabs stay shown.
		Assert.Null(Engine.FindActive("m_CardsScreen"));
		Assert.NotNull(Engine.FindActive("m_CostumesButton"));
	}

	[Fact]
	public void Job15_CoinsForJadeWorkAndJadeForMoneyStaysUnpaid()
	{
		OpenStore();
		Run("tap m_CoinsButton", "wait 1");
		Assert.Equal("500", Label("m_CoinItems0/Amount"));
		Assert.Equal("5", Label("m_CoinItems0/Price"));
		Run("tap m_CoinItems0", "wait 2");
		// 5 jade buys 500 coins: 500 + 500 = 1000 coins, and 15 - 5 = 10 jade.
		Assert.Equal(1000, PlayerProfile.Coins);
		Assert.Equal(10, PlayerProfile.Jades);
		Run("tap m_BackButton", "wait 1", "tap m_JadesButton", "wait 1");
		Assert.Equal("$0.99", Label("m_JadeItems0/Price"));
		Run("tap m_JadeItems0", "wait 2");
		// Jade stays at 10, because the money purchase adds nothing here.
		Assert.Equal(10, PlayerProfile.Jades);
	}

	[Fact]
	public void Job16_BuyingATauntTakesCoinsAndEquipsIt()
	{
		OpenStore();
		Run("tap m_TauntsButton", "wait 1");
		Assert.Equal("SELECTED", Label("m_TauntPrice"));
		// Exactly one Checked mark is active: the taunt already equipped.
		Assert.Equal(1, ActiveCount("Checked"));
		Run("tap m_TauntItemPrefab(Clone)[1]");
		Assert.Equal("50", Label("m_TauntPrice"));
		Run("tap m_EquipTauntButton", "wait 2");
		// 500 coins less the 50 taunt price leaves 450.
		Assert.Equal(450, PlayerProfile.Coins);
		Assert.Equal("SELECTED", Label("m_TauntPrice"));
		// The bought taunt now fills the player's Greet slot.
		Assert.Equal(TauntPackManager.GetTauntById("IGT-MGR-002").Taunt, NinjumpAPI.Player.GetTauntByPackName("Greet"));
	}

	[Fact]
	public void Job17_OffersAreListedAndBoughtWithCoinsAndJade()
	{
		OpenStore(200);
		Run("tap m_SpecialOfferButton", "wait 2");
		Assert.Equal(2, ActiveCount("m_SpecialOfferItemPrefab(Clone)"));
		Run("tap m_SpecialOfferItemPrefab(Clone)[0]", "wait 1");
		Assert.Equal("Monk Bundle", Label("m_SpecialOfferTitle"));
		Assert.Equal("400", Label("m_SpecialOfferPrice"));
		Run("tap m_SpecialOfferBuyButton", "wait 3");
		// 500 coins less the 400 bundle price leaves 100, and the bundle's character is equipped.
		Assert.Equal(100, PlayerProfile.Coins);
		Assert.Equal("Monk", PlayerProfile.CurrentCharacterName);
		// A bought offer drops out of the list.
		Assert.Equal(1, ActiveCount("m_SpecialOfferItemPrefab(Clone)"));
		// With one clone left, no index is needed.
		Run("tap m_SpecialOfferItemPrefab(Clone)", "wait 1", "tap m_SpecialOfferBuyButton", "wait 3");
		// The second offer costs 5 jade: 15 - 5 = 10.
		Assert.Equal(10, PlayerProfile.Jades);
		Assert.Equal(6, NinjumpAPI.Player.Cards.Values.Sum());

		// After a logout the next player is offered both.
		Run("tap m_BackButton", "wait 1", "tap m_BackButton", "wait 2", "tap m_SettingsButton", "tap m_LogoutButton", "wait 14");
		OpenStore(200, "nextninja");
		Run("tap m_SpecialOfferButton", "wait 2");
		// The new player sees both offers again, so bought offers are hidden for each player
		// separately.
		Assert.Equal(2, ActiveCount("m_SpecialOfferItemPrefab(Clone)"));
	}
}
