// The store, purchases, popups and ads: the managers under EntryPoint, the menu's store screen, the popup
// prefabs that PopupScreenBinding loads from Resources and the store_pack items (AssetBundle).
using System;
using System.Collections.Generic;
using System.Linq;
using MusicEngine;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	// store_pack: each item's bundle name (the catalogue's bundle_name), the name its prefab carries and its description.
	static readonly string[,] StorePack = {
		{ "Ship1", "Starter", "The ship every pilot starts with." },
		{ "Ship2", "Falcon", "A sleeker ship that brings 25 ammo with it." },
		{ "Ship3", "Comet", "The finest ship of the fleet." },
		{ "Addon1", "Magnet", "Shoots the bad cube ahead in your lane." },
		{ "Addon2", "Magnet II", "A boost of speed whenever you press the trigger." },
		{ "Ammo1", "Ammo pack", "Ammo for your addons." },
		{ "Booster1", "Booster", "Two and a half times the coins and xp of your next run." },
		{ "Crystal1", "Free crystals", "Crystals for watching an ad." },
		{ "Crystal2", "Crystal pack, no ads", "A pack of crystals, and no more ads." },
		{ "Crystal3", "Big crystal pack", "A big pack of crystals." },
		{ "Crystal4", "Donation", "Support the game, and play without ads." } };

	// AssetManager's fallback when no ship is active: the first ship's game model.
	static GameObject StDefaultShip;

	static partial void StoreResources()
	{
		StDefaultShip = null;
		for (int i = 0; i < StorePack.GetLength(0); i++) {
			StItemPrefabs(StorePack[i, 0], StorePack[i, 1], StorePack[i, 2]);
		}
		Resource("Prefabs/Shared/SingleItemPopupScreen", StSingleItemPopup());
		Resource("Prefabs/Ingame/DonatePopupScreen", StDonatePopup());
		var fb = StWindow("FacebookPopup").AddComponent<PopupFacebookLike>();
		fb.Fader = StFade(fb.gameObject);
		Text(fb.gameObject, "Title", "*LikeUs*");
		Button(fb.gameObject, "Like", fb, "LikeButtonClicked", "Like");
		Button(fb.gameObject, "Close", fb, "CloseButtonClicked", "Close");
		Resource("Prefabs/Menu/FacebookPopup/FacebookPopup", fb.gameObject);
		var xmas = StWindow("ChristmasPopup").AddComponent<ChristmasPopup>();
		xmas.Fader = StFade(xmas.gameObject);
		xmas.Scalers = new[] { StScale(xmas.gameObject) };
		xmas.Title = Label(xmas.gameObject, "Title", "");
		xmas.Date = Label(xmas.gameObject, "Date", "");
		xmas.GiftBox = Sprite(xmas.gameObject, "GiftBox", "GiftBox").gameObject;
		xmas.GiftShip = StModel(xmas.gameObject, "GiftShip");
		Button(xmas.gameObject, "Close", xmas, "CloseWindow", "Close");
		Resource("Prefabs/Menu/ChristmasPopup/ChristmasPopup", xmas.gameObject);
	}

	// A prefab root, kept out of the scene before anything is added, so nothing on it wakes.
	static GameObject StRoot(string name) { return Prefab(new GameObject(name)); }

	static GameObject StWindow(string name) { return StRoot(name).AddComponent<UIWidget>().gameObject; }

	// Tweens that code plays (off until then): a fade of go's widget to 1, a small scale-up.
	static TweenAlpha StFade(GameObject go, float from = 0f)
	{
		var t = Tween<TweenAlpha>(go, 0.25f);
		t.from = from;
		return t;
	}

	static TweenScale StScale(GameObject go)
	{
		var t = Tween<TweenScale>(go, 0.1f);
		t.to = Vector3.one * 1.1f;
		return t;
	}

	// The blank placeholder model of an item.
	static GameObject StModel(GameObject parent, string name)
	{
		var go = Obj(name, parent);
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		go.AddComponent<MeshRenderer>();
		return go;
	}

	static GameObject StHidden(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	// <bundle>StorePrefab.prefab: the Item subclass the bundle name tells, its texts and a turning model;
	// ships and addons also get <bundle>GamePrefab.prefab, the model the game scene flies.
	static void StItemPrefabs(string bundle, string name, string description)
	{
		var root = StRoot(bundle + "StorePrefab");
		var model = StModel(root, "Model");
		var rotate = model.AddComponent<RotateObject>();
		rotate.enabled = false;
		rotate.RotationVector = new Vector3(0f, 30f, 0f);
		rotate.RotateBackSpeed = 2f;
		rotate.Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		Item item;
		if (bundle.StartsWith("Ship")) {
			item = Set(root.AddComponent<ShipAsset>(), "RotationObject", rotate);
		} else if (bundle.StartsWith("Addon")) {
			item = root.AddComponent<AddonAsset>();
			item.StoreCategory = StoreCategory.Addon;
		} else if (bundle.StartsWith("Ammo")) {
			item = Set(root.AddComponent<AmmoAsset>(), "RotationObject", rotate);
		} else if (bundle.StartsWith("Booster")) {
			item = root.AddComponent<BoosterAsset>();
			item.StoreCategory = StoreCategory.Consumables;
		} else {
			var crystal = root.AddComponent<CrystalAsset>();
			crystal.AssetAndriodIAPId = "zalvora." + bundle.ToLowerInvariant();
			item = crystal;
		}
		Set(item, "Names", new[] { name });
		Label(root, "Name", name);
		Set(item, "ShortDescriptions", new[] { description });
		Set(item, "LongDescriptions", new[] { description });
		item.RecieverScripts = new Behaviour[] { rotate };
		if (!(item is ShipAsset)) {
			// The pack size (ammo, boosters, crystals) or an addon's ammo bonus under the model.
			var count = root.AddComponent<ShowItemNumberPropertyOnLabel>();
			Set(count, "StoreItem", item);
			Set(count, "Label", Label(root, "Count", ""));
			StEnum(count, "InfoToShow", item is AddonAsset ? "InitialAmmoBonus" : "ItemParam");
		}
		BundleAsset("store_pack", bundle + "StorePrefab.prefab", root);
		if (item is IngameAsset) {
			var game = BundleAsset("store_pack", bundle + "GamePrefab.prefab", item is ShipAsset ? StShipGamePrefab(bundle) : StAddonGamePrefab(bundle));
			StDefaultShip = StDefaultShip ?? game;
		}
	}

	static void StEnum(Component c, string field, string value)
	{
		var f = InspectorFields(c.GetType()).First(x => x.Name == field);
		f.SetValue(c, Enum.Parse(f.FieldType, value));
	}

	// The flying ship: a model with two addon places.
	static GameObject StShipGamePrefab(string bundle)
	{
		var root = StRoot(bundle + "GamePrefab");
		StModel(root, "Model");
		var left = Obj("AddonPlaceLeft", root).transform;
		left.localPosition = new Vector3(-1f, 0f, 0f);
		var right = Obj("AddonPlaceRight", root).transform;
		right.localPosition = new Vector3(1f, 0f, 0f);
		root.AddComponent<IngameShipAsset>().AddonPlaces = new[] { left, right };
		return root;
	}

	// The addons. Addon1 shoots the bad cube ahead in its lane when the collision warning comes (CubeAutoCast), once per
	// interval (TimeLimit); Shooter finds no target of its own, so it is not fired by the trigger. Addon2 is a boost
	// (SwiftLane) whose charges the trigger button spends (PressCast).
	static GameObject StAddonGamePrefab(string bundle)
	{
		var root = StRoot(bundle + "GamePrefab");
		if (bundle == "Addon2") {
			root.AddComponent<PressCast>();
			root.AddComponent<TimeLimit>().UseInterval = 1.5f;
			root.AddComponent<SwiftLane>().SpeedBonus = 1.5f;
			return root;
		}
		var cast = root.AddComponent<CubeAutoCast>();
		cast.CastType = CollisionWarningType.Distance;
		cast.CastDistance = 150f;
		cast.AllowCurrentLane = true;
		cast.AllowBadCubes = true;
		root.AddComponent<TimeLimit>().UseInterval = 3f;
		var shooter = root.AddComponent<Shooter>();
		shooter.Speed = 0.3f;
		shooter.Fx = Clip(bundle + "Shot");
		shooter.Representation = StRoot(bundle + "Gun");
		StModel(shooter.Representation, "Model");
		shooter.Projectile = StRoot(bundle + "Projectile").AddComponent<ShooterProjectile>();
		return root;
	}

	// Store and billing managers, popups and ads live under EntryPoint, for menu and game alike.
	static partial void LauncherStore(GameObject entry)
	{
		var assets = Add<AssetManager>(entry, "AssetManager");
		assets.array = new List<string>();
		assets._DefaultShip = StDefaultShip;
		Add<IAPRegister>(entry, "IAPRegister");
		Add<RewardedAdTracker>(entry, "RewardedAdTracker");
		var popups = Add<PopupScreenManager>(entry, "PopupScreenManager");
		popups.LikeChance = 30;
		popups.BoosterChance = 50;
		popups.MainMenuChance = 30;
		popups.MusicInfoChance = 30;
		popups.LowAmmoMultiplier = 3;
		popups.RunWayDisplayOffset = 0.5f;
		Add<PopupScreenBinding>(entry, "PopupScreenBinding");

		var binder = Add<PopupBinder>(entry, "PopupBinder");
		binder.PopupPrefab = StPopup("Popup", "Ok");
		binder.DialoguePrefab = StPopup("DialogPopup", "Ok", "No");
		binder.LoadingPopupPrefab = StPopup("LoadingPopup");
		var loading = StRoot("Loading").AddComponent<LoadingRotation>();
		loading.Anchor = loading.gameObject.AddComponent<UIAnchor>();
		loading.Widget = Sprite(loading.gameObject, "Spinner", "Loading");
		loading.Error = StHidden(Sprite(loading.gameObject, "Error", "LoadingError").gameObject).GetComponent<UIWidget>();
		binder.LoadingPrefab = loading.gameObject;

		// The runs counted for the popups' pacing (AdManager and its networks come with LauncherCore).
		Add<RoundCounter>(entry, "RoundCounter");
	}

	// A PopupBinder popup: title, message, one PopupButton per key (it closes the popup with its key) and a fade.
	static Popup StPopup(string name, params string[] keys)
	{
		var p = StRoot(name).AddComponent<Popup>();
		p.Blocker = Add<BoxCollider>(p.gameObject, "Blocker");
		p.Blocker.enabled = false;
		p.Background = Sprite(p.gameObject, "Window", "PopupWindow");
		p.PopupWindow = p.Background.gameObject;
		p.Tweens = new UITweener[] { StFade(p.PopupWindow) };
		p.Title = Label(p.PopupWindow, "Title", "");
		p.Message = Label(p.PopupWindow, "Message", "");
		p.Buttons = Array.ConvertAll(keys, key => {
			var label = Text(p.PopupWindow, key, key);
			Collider(label.gameObject);
			return label.gameObject.AddComponent<PopupButton>();
		});
		return p;
	}

	// The offer of one item (PopupScreenBinding.Create): model, texts, price and the buttons the offer type shows.
	static GameObject StSingleItemPopup()
	{
		var root = StWindow("SingleItemPopupScreen");
		var s = root.AddComponent<SingleItemPopupScreen>();
		s.Fader = StFade(root);
		s.PopupGoFullScreen = root.AddComponent<GoFullScreen>();
		s.BlockInput = Add<BoxCollider>(root, "Blocker");
		s.BlockInput.enabled = false;
		s.ModelContainer = Obj("Models", root);
		s.ItemContainer = Obj("Item", s.ModelContainer);
		s.Piedestal = Sprite(s.ModelContainer, "Piedestal", "Piedestal").gameObject;
		s.FeedbackContainer = Obj("Feedback", root);
		s.FeedbackWindow = StHidden(Text(s.FeedbackContainer, "Thanks", "*PurchaseCompleteTitle*").gameObject);
		Button(s.FeedbackWindow, "Ok", s, "CloseButtonClicked", "Ok");
		s.ItemNameLabel = Label(root, "Name", "");
		s.ItemDescriptionLabel = Label(root, "Description", "");
		s.ItemPriceLabel = Label(root, "Price", "");
		s.SaleTween = StFade(Sprite(root, "Sale", "SaleBadge").gameObject);
		s.SaleTween.GetComponent<UIWidget>().alpha = 0f;
		s.SaleLabel = Label(s.SaleTween.gameObject, "Percent", "");
		s.UnlockedLabel = StHidden(Text(root, "Unlocked", "*Unlocked*").gameObject);
		s.LoadingCircle = StHidden(Sprite(root, "LoadingCircle", "Loading").gameObject);
		s.Timer = StHidden(Obj("Timer", root)).AddComponent<CountDownTimer>();
		s.Timer.TimerLabel = Label(s.Timer.gameObject, "Time", "");
		var buy = StHidden(Obj("Buy", root));
		buy.AddComponent<UITexture>();
		Text(buy, "Label", "*Buy*");
		Collider(buy);
		EventDelegate.Add(buy.AddComponent<UIButton>().onClick, new EventDelegate(s, "BuyButtonClicked"));
		s.BuyButton = buy;
		s.GrayBuyButton = new Texture2D(1, 1);
		s.GreenBuyButton = new Texture2D(1, 1);
		s.BuyCurrencies = new List<GameObject> { StHidden(Sprite(buy, "Coin", "Coin").gameObject), StHidden(Sprite(buy, "Crystal", "Crystal").gameObject) };
		s.UserMoney = StHidden(Obj("Wallet", root));
		s.UserCurrencies = new List<GameObject> { StHidden(Sprite(s.UserMoney, "CoinIcon", "Coin").gameObject), StHidden(Sprite(s.UserMoney, "CrystalIcon", "Crystal").gameObject) };
		s.UserCoinLabel = Label(s.UserMoney, "Coins", "");
		s.UserCrystalLabel = Label(s.UserMoney, "Crystals", "");
		s.UserCoinLabel.gameObject.SetActive(false);
		s.UserCrystalLabel.gameObject.SetActive(false);
		s.VideoAdButton = StHidden(Button(root, "Watch Ad", s, "VideoAdButtonClicked").gameObject);
		Text(s.VideoAdButton, "Label", "*WatchAd*");
		s.GotoStoreButton = StHidden(Button(root, "Go To Store", s, "GotoStoreButtonClicked").gameObject);
		Text(s.GotoStoreButton, "Label", "*GoToStore*");
		s.CloseButton = Button(root, "Close", s, "CloseButtonClicked", "Close").gameObject;
		s.CrystalWithItemBuyButton = StHidden(Obj("CrystalWithItem", root));
		s.IAPButton = StHidden(Obj("IAP", root));
		// The error shown when buying fails; closing it closes the offer.
		var error = StHidden(Obj("Error", root)).AddComponent<ErrorFeedbackPopup>();
		error.inputBlocker = Obj("Blocker", error.gameObject);
		error.Tween = StFade(Sprite(error.gameObject, "Window", "PopupWindow").gameObject);
		Text(error.Tween.gameObject, "Message", "*PopupErrorDescription*");
		Button(error.Tween.gameObject, "Close", error, "CloseButtonClick", "Close");
		s.ErrorPopup = error.gameObject;
		return root;
	}

	// The donation offer after a level-up (PopupScreenBinding.CreateDonatePopup).
	static GameObject StDonatePopup()
	{
		var root = StWindow("DonatePopupScreen");
		var d = root.AddComponent<DonatingPopupScreen>();
		d.Fader = StFade(root);
		d.PopupGoFullScreen = root.AddComponent<GoFullScreen>();
		d.InputBlocker = Add<BoxCollider>(root, "Blocker");
		d.DonateWidgets = Obj("Donate", root);
		d.Price = Label(d.DonateWidgets, "Price", "");
		d.DescriptionTween = StScale(Text(d.DonateWidgets, "Description", "*DonateDescription*").gameObject);
		d.DonateTween = StScale(Button(d.DonateWidgets, "Donate", d, "DonateButtonClicked").gameObject);
		Text(d.DonateTween.gameObject, "Label", "*Donate*");
		d.AdFreeLabel = StHidden(Text(d.DonateWidgets, "AdFree", "*AdFree*").gameObject);
		Button(d.DonateWidgets, "Close", d, "CloseButtonClicked", "Close");
		d.ThankYouWidgets = StHidden(Text(root, "Thanks", "*ThankYou*").gameObject);
		return root;
	}

	// The store screen (a TabScreen, one tab per StoreCategory in order) with its item scroll view, and the
	// ad-free and free-crystal buttons that open it on their item.
	static partial void MenuStore(GameObject ui)
	{
		var store = Add<StoreScreen>(ui, "Store Screen");
		store.gameObject.AddComponent<UIPanel>();
		store.Tweens = new UITweener[] { StFade(store.gameObject) };
		store.StorePanelTween = Add<TweenPosition>(store.gameObject, "Panel");
		store.StorePanelTween.enabled = false;
		store.Clipper = Add<ClipTextureFillResizer>(store.gameObject, "Clipper");
		store.Clipper.Textures = new UITexture[0];
		store.Clipper.Aspects = new float[0];
		store.Clipper.Values = new float[0];
		store.CoinObject = Obj("Coins", store.gameObject);
		store.CoinCounter = Label(store.CoinObject, "Count", "");
		store.CrystalObject = Obj("Crystals", store.gameObject);
		store.CrystalCounter = Label(store.CrystalObject, "Count", "");
		store.ChargeCounterObject = Add<UIWidget>(store.gameObject, "Charges");
		store.ChargeCounterText = Label(store.ChargeCounterObject.gameObject, "Text", "");
		store.ChargeCounterValue = Label(store.ChargeCounterObject.gameObject, "Value", "");
		store.LeftPanelCollider = Add<BoxCollider>(store.gameObject, "LeftPanel");
		store.RightPanelCollider = Add<BoxCollider>(store.gameObject, "RightPanel");
		store.LeftPanelCollider.enabled = store.RightPanelCollider.enabled = false;
		store.HighlightSpring = Add<SpringPosition>(store.gameObject, "Highlight");
		store.HighlightSpring.enabled = false;
		var tabs = (StoreCategory[])Enum.GetValues(typeof(StoreCategory));
		store.Buttons = Array.ConvertAll(tabs, cat => {
			var tab = Button(store.gameObject, cat + " Tab", null, null, cat.ToString()).gameObject.AddComponent<StoreTabButton>();
			tab.Category = cat;
			((TabButton)tab).Owner = store;
			tab.transform.localPosition = new Vector3(-600f, 150f - 100f * (int)cat, 0f);
			return (TabButton)tab;
		});
		store.ActiveTab = store.Buttons[0];
		Button(store.gameObject, "Back", null, null, "Back").gameObject.AddComponent<SwitchScreenButton>().FallBackToMenu = true;
		store.ScrollView = StScrollView(store);
		StSwipe(store.ScrollView, "Left", -1);
		StSwipe(store.ScrollView, "Right", 1);
		Obj("Active Ship", store.gameObject).AddComponent<ChildActiveShip>();
		// Like a screen in a scene file, the store wakes when it first opens, once the items are there.
		store.gameObject.SetActive(false);

		var corner = ui.transform.Find("MainMenu Screen") != null ? ui.transform.Find("MainMenu Screen").gameObject : ui;
		var adFree = Button(corner, "Ad Free", null, null).gameObject;
		Text(adFree, "Label", "*NoAds*");
		adFree.AddComponent<AdFreeButton>();
		Add<UITexture>(adFree, "NoAd").gameObject.AddComponent<NoAdLabel>();
		var watchAd = Button(corner, "Watch Ad", null, null).gameObject;
		Text(watchAd, "Label", "*FreeCrystals*");
		watchAd.AddComponent<WatchRewardedAdButton>();
	}

	// The items in a row: the grid under a clipped view, centred by UICenterOnChild; labels and buttons for the centred item.
	static StoreScrollViewManager StScrollView(StoreScreen store)
	{
		var go = Obj("ScrollView", store.gameObject);
		var widget = go.AddComponent<UIWidget>();
		widget.width = 1000;
		widget.height = 400;
		var m = go.AddComponent<StoreScrollViewManager>();
		m.Store = store;
		var view = Obj("View", go);
		view.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 1000f, 400f);
		m.View = view.AddComponent<UIScrollView>();
		var grid = Obj("Grid", view);
		m.Grid = grid.AddComponent<UIGrid>();
		m.Grid.cellWidth = 300f;
		m.Centerer = grid.AddComponent<UICenterOnChild>();
		m.GridAnchor = grid.AddComponent<UIAnchor>();
		m.TweenInContainer = StContainer(view, "TweenIn");
		m.TweenOutContainer = StContainer(view, "TweenOut");
		m.DistanceObj = Obj("Center", go);
		m.ScrollviewDragCollider = Add<BoxCollider>(go, "DragArea");

		// One row entry: the frame the item's store model is put in, scaled by its distance from the centre.
		var entry = StRoot("StoreItem");
		entry.AddComponent<UIWidget>().width = 300;
		var display = entry.AddComponent<StoreDisplayItem>();
		display.ParentContainer = Obj("Container", entry);
		var scale = entry.AddComponent<ScrollViewDistanceScale>();
		scale.Target = display.ParentContainer.transform;
		scale.MinimumScale = Vector3.one * 0.6f;
		scale.MaximumScale = Vector3.one;
		StScale(entry);
		m.Prefab = entry;
		m.NoItemsNoticePrefab = StRoot("NoItems");
		m.NoItemsNoticePrefab.AddComponent<UIWidget>();
		Text(m.NoItemsNoticePrefab, "Text", "*StoreNoItems*");

		m.MiddleLabel = Label(go, "Name", "");
		m.LeftLabel = Label(go, "Description", "");
		m.RightLabel = Label(go, "Info", "");
		m.MiddleLabelTween = StFade(m.MiddleLabel.gameObject);
		m.LeftLabelTween = StFade(m.LeftLabel.gameObject);
		m.RightLabelTween = StFade(m.RightLabel.gameObject);
		m.BuyButton = StInteraction(m, "Buy", StoreItemInteractionButton.StoreItemInteractionType.Buy);
		m.UpgradeButton = StInteraction(m, "Upgrade", StoreItemInteractionButton.StoreItemInteractionType.Upgrade);
		m.EquipButton = StInteraction(m, "Equip", StoreItemInteractionButton.StoreItemInteractionType.Equip);
		m.UpgradeArrow = StFade(Sprite(go, "UpgradeArrow", "Arrow").gameObject);
		m.UpgradeArrow.GetComponent<UIWidget>().alpha = 0f;
		m.LockedSprite = Add<UITexture>(go, "Locked");
		m.LockedSpriteLabel = Label(m.LockedSprite.gameObject, "Text", "");
		m.LockedSprite.gameObject.SetActive(false);
		m.NewOrSaleItemBadge = StFade(Sprite(go, "NewOrSale", "Badge").gameObject);
		m.NewOrSaleItemBadge.GetComponent<UIWidget>().alpha = 0f;
		m.NewOrSaleItemLabel = Label(m.NewOrSaleItemBadge.gameObject, "Text", "");
		m.SaleItemPercentageLabel = Label(m.NewOrSaleItemBadge.gameObject, "Percent", "");
		return m;
	}

	static UIWidget StContainer(GameObject parent, string name)
	{
		var w = Add<UIWidget>(parent, name);
		Tween<TweenPosition>(w.gameObject, 0.3f);
		w.gameObject.SetActive(false);
		return w;
	}

	// Buy, Upgrade or Equip under the centred item: price label, currency icons, equipped mark.
	static StoreItemInteractionButton StInteraction(StoreScrollViewManager m, string name, StoreItemInteractionButton.StoreItemInteractionType type)
	{
		var go = Obj(name, m.gameObject);
		var b = go.AddComponent<StoreItemInteractionButton>();
		b.Behaviour = type;
		b.view = m;
		b.Widget = b.Background = go.AddComponent<UITexture>();
		Collider(go);
		b.scale = StScale(go);
		b.Label = Label(go, "Label", name);
		if (type != StoreItemInteractionButton.StoreItemInteractionType.Equip) {
			b.CoinIcon = Sprite(go, "Coin", "Coin");
			b.CrystalIcon = Sprite(go, "Crystal", "Crystal");
		}
		b.Equipped = Add<UITexture>(go, "Equipped");
		b.Equipped.enabled = false;
		go.SetActive(false);
		return b;
	}

	// A swipe on the row, for the console: centres the neighbouring item on that side.
	static void StSwipe(StoreScrollViewManager m, string name, int step)
	{
		var swipe = Button(m.gameObject, name, null, null, name).gameObject.AddComponent<StoreSwipe>();
		swipe.Centerer = m.Centerer;
		swipe.Step = step;
	}

	sealed class StoreSwipe : MonoBehaviour
	{
		public UICenterOnChild Centerer;
		public int Step;

		void OnClick()
		{
			var row = NGUITools.GetChildList(Centerer.transform, true, false).OrderBy(t => t.position.x).ToList();
			int i = row.FindIndex(t => t.gameObject == Centerer.centeredObject) + Step;
			if (i >= 0 && i < row.Count) {
				Centerer.CenterOn(row[i]);
			}
		}
	}
}
