using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class StoreTests : HostTest
{
	/// <summary>
	/// Prefix of the store row's buttons; Left, Right, Buy, Equip and Upgrade are all looked up
	/// under it.
	/// </summary>
	const string Row = "UI Root/Store Screen/ScrollView/";

	// A returning Facebook player whom the server knows with these coins, XP and items; logged in, items loaded, menu up.
	PlayerState BootAs(int coin, int xp, params string[] owned)
	{
		// The batch is handled before Boot so that the record for "fb_player" exists and can be
		// given coins, XP and items before the game logs in as that player.
		Server.HandleBatch("{\"nonce\":1,\"messages\":[{\"action\":10000,\"ws_version\":2000,\"tp_id\":\"fb_player\"}]}");
		var player = Server.GetPlayerByTpId("fb_player");
		player.Coin = coin;
		player.Xp = xp;
		player.Owned.UnionWith(owned);
		Choose(SocialPlatformType.Facebook);
		Boot();
		Assert.True(RunUntil(() => AssetManager.Current.ItemsLoaded && IAPRegister.Current != null && UM_InAppPurchaseManager.instance.IsInited), "no items");
		Assert.True(RunUntil(MainMenuIsUp), "no main menu");
		// Proves the game's session maps to the very record edited above, so later checks on
		// player reflect what the game did.
		Assert.Same(player, Server.PlayerOfSession(MusiLocalUser.LocalUser.SessionId));
		return player;
	}

	static StoreScrollViewManager Settled()
	{
		// A non-null centred item with unblocked input means the store's opening or scroll has
		// finished; 10 real seconds is the limit.
		Assert.True(RunUntil(() => StoreScrollViewManager.Current != null && StoreScrollViewManager.Current.CenteredItem != null && !MenuManager.Current.InputIsBlocked, 10), "the store did not settle");
		return StoreScrollViewManager.Current;
	}

	// The store from the menu's ring; then the given tab (the active one takes no tap), and the row's item names in order.
	static string[] Tab(string tab)
	{
		if (StoreScrollViewManager.Current == null) {
			MainMenu.Current.rota.PressButton(MainMenuButtonType.Store);
			Settled();
		}
		// Compares the category enum's name with the tab text, so a tab name must match its enum
		// member exactly.
		if (StoreScrollViewManager.Current.CurrentCategory.ToString() != tab) {
			Tap("UI Root/Store Screen/" + tab + " Tab");
		}
		// Items are read after settling, because the row is rebuilt only once the tab change has
		// gone through.
		return Settled().CurrentItems.Select(i => i.Name).ToArray();
	}

	// Swipes the row to its start, then along until the named item is centred.
	static void Centre(string name)
	{
		// Four Left taps put the row back at its start, however it was scrolled before.
		for (int i = 0; i < 4; i++) {
			Tap(Row + "Left");
		}
		// At most four Right taps, so only items among a row's first five can be centred; the
		// assert below fails otherwise.
		for (int i = 0; i < 4 && Settled().CenteredItem.DisplayedItem.Name != name; i++) {
			Tap(Row + "Right");
		}
		Assert.Equal(name, Settled().CenteredItem.DisplayedItem.Name);
	}

	static PurchaseResult Buy(int id)
	{
		PurchaseResult? result = null;
		// Calls the item's Buy directly, without the UI; the callback fills result once the
		// purchase has finished.
		AssetManager.Current.GetItemById(id).Buy(r => result = r);
		// The result arrives through server work over later frames, so it is polled rather than
		// read right after Buy.
		Assert.True(RunUntil(() => result != null), "no purchase result");
		return result.Value;
	}

	[Fact]
	public void TheStoreShowsTheCatalogueByTabAndBuysAndEquipsShips()
	{
		var player = BootAs(2000, 3200);
		Assert.Equal(new[] { "Magnet" }, Tab("Addon"));
		Assert.Equal(new[] { "Booster", "Ammo pack" }, Tab("Consumables"));
		Assert.Equal(4, Tab("Crystal").Length);
		Assert.Equal(new[] { "Starter", "Falcon", "Comet" }, Tab("Ship"));

		Centre("Falcon");
		Tap(Row + "Buy");
		Assert.True(RunUntil(() => player.ActiveShip == "ship-1"), "the server did not equip the new ship");
		Assert.Contains("ship-1", player.Owned);
		// 2000 coins at boot less the Falcon's price leaves 1200, so the buy cost 800; the server
		// and the local count must agree.
		Assert.Equal(1200, player.Coin);
		Assert.Equal(1200, MusiLocalUser.LocalUser.CoinCount);
		Assert.Equal(1, AssetManager.ActiveShip.Id);
		// Buying a ship also equips it, so the centred item's button already reads "Equipped".
		Assert.Equal("Equipped", Settled().EquipButton.Label.text);

		Centre("Starter");
		Tap(Row + "Equip");
		Assert.True(RunUntil(() => player.ActiveShip == "ship-0"), "the server did not equip the first ship");
		Assert.Equal(0, AssetManager.ActiveShip.Id);
	}

	[Fact]
	public void TheStoresBackReturnsToTheMenu()
	{
		BootAs(0, 0);
		Tab("Ship");
		Tap("UI Root/Store Screen/Back");
		Assert.True(RunUntil(MainMenuIsUp, 5), "the menu did not come back");
	}

	[Fact]
	public void TheActiveAddonIsUpgradedToItsNextTier()
	{
		var player = BootAs(0, 3200, "addon-10");
		Assert.Equal(new[] { "Magnet" }, Tab("Addon"));
		Tap(Row + "Equip");
		Assert.True(RunUntil(() => player.ActiveAddon == "addon-10"), "the addon was not equipped");
		// Upgrade acts on the equipped addon, so the Equip tap above has to come first.
		Tap(Row + "Upgrade");
		Assert.True(RunUntil(() => player.ActiveAddon == "addon-11"), "the next tier was not equipped");
		Assert.Equal(5, player.Crystal);
		// After the upgrade, the centred item shows the next tier's name.
		Assert.Equal("Magnet II", Settled().CenteredItem.DisplayedItem.Name);
	}

	[Fact]
	public void TooLittleMoneyIsRefusedWithTheNoMoneyPopup()
	{
		var player = BootAs(1000, 3200);
		Tab("Ship");
		Centre("Comet");
		Tap(Row + "Buy");
		// The refusal only shows as a popup, which appears some frames after the tap.
		Assert.True(RunUntil(() => Engine.FindByPath("UI Root/Popup/Window/Title") != null), "no popup");
		Assert.Equal(Localization.Get("NotEnoughCoins"), Engine.FindByPath("UI Root/Popup/Window/Title").GetComponent<UILabel>().text);
		// Buying item 2 directly returns the same refusal; coins, ownership and PlayerHas stay
		// untouched.
		Assert.Equal(PurchaseResult.NotEnoughtMoney, Buy(2));
		Assert.Equal(1000, player.Coin);
		Assert.DoesNotContain("ship-2", player.Owned);
		Assert.False(AssetManager.Current.GetItemById(2).PlayerHas);
	}

	[Fact]
	public void TheMenuAsksALevelFivePlayerForALikeOnceAndTheLikeIsRewarded()
	{
		var player = BootAs(0, 13000);
		// Set before the menu is reloaded on the next line, so the reloaded menu reads it when it
		// decides on the like popup.
		PopupScreenManager.Current.LikeChance = 100;
		movingscript.LoadScene(Scene.Menu);
		Assert.True(RunUntil(() => Engine.FindByPath("UI Root/FBPopup") != null && !MenuManager.Current.InputIsBlocked), "no like popup");
		Tap("UI Root/FBPopup/Like");
		// Liked is set locally only after the like was sent, and the popup closes afterwards.
		Assert.True(RunUntil(() => MusiLocalUser.LocalUser.Liked && Engine.FindByPath("UI Root/FBPopup") == null), "the like was not sent");
		Assert.True(player.Liked && Settings.LikeScreenShown);
		// The like's crystal reward must show in the local count as well.
		Assert.Equal(player.Crystal, MusiLocalUser.LocalUser.CrystalCount);
	}

	[Fact]
	public void RewardedAdsBuyThreeTimesADayThenTheFourthIsRefused()
	{
		var player = BootAs(0, 0);
		int crystals = player.Crystal;
		// The array initializer runs the four Buy calls in order; the fourth is refused.
		Assert.Equal(new[] { PurchaseResult.Success, PurchaseResult.Success, PurchaseResult.Success, PurchaseResult.MaxAdWatchReached },
			new[] { Buy(30), Buy(30), Buy(30), Buy(30) });
		// Three successes added 15 crystals, so 5 each; the refused fourth added none.
		Assert.Equal(crystals + 15, player.Crystal);
		Assert.Equal(player.Crystal, MusiLocalUser.LocalUser.CrystalCount);
	}

	[Fact]
	public void AnUnpaidRealMoneyPurchaseGrantsNothing()
	{
		var player = BootAs(0, 0);
		int crystals = player.Crystal;
		Assert.Equal(PurchaseResult.IAPError, Buy(64));
		// Thirty more frames give any late grant time to arrive before the unchanged balance is
		// checked.
		Frames(30);
		Assert.Equal(crystals, player.Crystal);
		Assert.Equal(crystals, MusiLocalUser.LocalUser.CrystalCount);
		Assert.False(player.HasPurchased);
	}

	[Fact]
	public void APaidPurchaseIsGrantedOnceTheServerAcceptsItAndARefusedOneIsKeptForARetry()
	{
		// The billing stand-in outlives the engine: drop the handlers of earlier tests' IAPRegisters, as a new process would.
		typeof(UM_InAppPurchaseManager).GetField("OnPurchaseFlowFinishedAction", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		var player = BootAs(0, 0);
		int crystals = player.Crystal;
		var billing = UM_InAppPurchaseManager.instance;
		// Simulates the billing layer reporting a paid receipt for a crystal pack with order id
		// "order-1".
		billing.CompletePurchaseForTest("zalvora.crystal3", "{\"purchaseState\":0,\"orderId\":\"order-1\"}", "sig");
		// The grant of 250 crystals shows locally only after the server has accepted the receipt.
		Assert.True(RunUntil(() => MusiLocalUser.LocalUser.CrystalCount == crystals + 250), "the paid pack was not granted");
		Assert.True(player.HasPurchased);

		// The same order id again; the server refuses it, and the register keeps it as its one
		// failed purchase while the balance stays at +250.
		billing.CompletePurchaseForTest("zalvora.crystal3", "{\"purchaseState\":0,\"orderId\":\"order-1\"}", "sig");
		Assert.True(RunUntil(() => IAPRegister.Current.GetFailedPurchases().Count == 1), "the refused receipt was not kept");
		Assert.Equal(crystals + 250, player.Crystal);
	}
}
