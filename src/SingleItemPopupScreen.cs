/*
 * Popup for one store item: it shows a 3D preview, name, description, price, sale badge and the
 * action button for its PopupScreenType, and handles buying, rewarded ads and store redirects.
 * Initialize saves the item and starts UnlockInitE or InitE as a coroutine; both instantiate the
 * item's StorePrefab into ItemContainer and fill the labels one frame later. A successful buy
 * moves ItemContainer into FeedbackContainer, and a failure goes through GetItemError. Closing
 * fades Fader out, then OnWindowClosed restores input or the camera, signals PopupScreenManager
 * and destroys the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MeldeNor.Advertisement;

class SingleItemPopupScreen : MonoBehaviour
{
	public List<GameObject> BuyCurrencies;

	public List<GameObject> UserCurrencies;

	public UILabel ItemNameLabel;

	public UILabel ItemDescriptionLabel;
	
	public UILabel ItemPriceLabel;
	
	public UILabel UserCoinLabel;
	
	public UILabel UserCrystalLabel;

	public GameObject VideoAdButton;

	public GameObject BuyButton;
	
	public Texture GrayBuyButton;
	
	public Texture GreenBuyButton;

	public GameObject UserMoney;

	public GameObject GotoStoreButton;
	
	public BoxCollider BlockInput;

	public GameObject UnlockedLabel;


	//a képernyő azon része, ahova visszerkerül az elem a vásárlás után
	public GameObject FeedbackWindow;

	public GameObject CloseButton;

	public GameObject Piedestal;

	public GameObject LoadingCircle;


	public GameObject ItemContainer;

	public TweenAlpha Fader;

	/// <summary>
	/// model containerje, amit a vásárlás alatt el kell rejteni mert alatta a feedback
	/// </summary>
	public GameObject ModelContainer;

	/// <summary>
	/// az ablak elrejtése után ennek kell látozónak lennie
	/// </summary>
	public GameObject FeedbackContainer;


	public GameObject ErrorPopup;

	public CountDownTimer Timer;

	public GameObject CrystalWithItemBuyButton;

	public GameObject IAPButton;

	public GoFullScreen PopupGoFullScreen;

	public TweenAlpha SaleTween;

	public UILabel SaleLabel;

	private Item item;

	private int languageID;

	/// <summary>
	/// Local position used in the menu scene; outside the menu the popup is placed 1000 units in
	/// front of the reward camera instead.
	/// </summary>
	Vector3 fixedPosition = new Vector3(0, 0, -400);
	const float firstPreviewShipScale = 0.9f;
	/// <summary>
	/// A custom description from Initialize takes precedence over item.LongDescription; it is only
	/// overwritten by a non-empty value.
	/// </summary>
	string desc;

	/// <summary>
	/// Feldolgozza az eseményt, amikor a felhasználó lokális pontszáma változik.
	/// </summary>
	/// <param name="newCoinCount">Pont.</param>
	void OnCoinCountChanged(int newCoinCount)
	{
		this.UserCoinLabel.text = newCoinCount.ToString();
	}

	void OnCrystalCountChanged(int newCrystalCount)
	{
		this.UserCrystalLabel.text = newCrystalCount.ToString();
	}

	/// <summary>
	/// The coin and crystal events are static, so these handlers are removed here, even when InitE
	/// never added them, so they never call into a destroyed popup.
	/// </summary>
	void OnDestroy()
	{
		MusiLocalUser.OnCoinCountChanged -= OnCoinCountChanged;
		MusiLocalUser.OnCrystalCountChanged -= OnCrystalCountChanged;
	}

	/// <summary>
	/// The popup is activated before its set-up coroutine starts, and for WatchAd a rewarded ad is
	/// requested ahead of VideoAdButtonClicked, which shows the same ad type.
	/// </summary>
	public void Initialize(Item itemToDisplay, bool isItUnlockScreen, PopupScreenType buyType, string description = null)
	{
		if (!string.IsNullOrEmpty(description))
			this.desc = description;
		this.gameObject.SetActive(true);
		if (buyType == PopupScreenType.WatchAd)
		{
			MeldeNor.Advertisement.AdManager.Current.FetchAd(MeldeNor.Advertisement.AdType.Rewarded);
		}
		item = itemToDisplay;
		languageID = 0;
		if (isItUnlockScreen)
			Work.Do(UnlockInitE());
		else
			Work.Do(InitE(buyType));
	}

	/// <summary>
	/// Unlock view: the reward camera is always used, GotoStoreButton and UnlockedLabel are shown,
	/// and no price, sale or timer is set.
	/// </summary>
	private IEnumerator UnlockInitE()
	{
		InGameRewardScreenFix.Current.EnableRewardCamera();
		PopupGoFullScreen.CameraToUse = InGameRewardScreenFix.Current.RewardCamera;
		transform.parent = InGameRewardScreenFix.Current.RewardCamera.transform;
		transform.localPosition = new Vector3(0, 0, 1000);

		Fader.Play(true);

		GameObject model = Instantiate(item.StorePrefab) as GameObject;

		model.transform.parent = ItemContainer.transform;

		model.transform.rotation = Quaternion.identity;
		model.transform.localPosition = Vector3.zero;
		model.transform.localScale = Vector3.one * firstPreviewShipScale;

		if (model.GetComponentInChildren<RotateObject>() != null)
			model.GetComponentInChildren<RotateObject>().enabled = true;

		ParticleSystem[] particleSystems = model.GetComponentsInChildren<ParticleSystem>();

		if (particleSystems != null)
		{
			for (int i = 0; i < particleSystems.Length; i++)
			{
				// Each particle renderer gets its own material copy with renderQueue 4000, which
				// draws it after the standard transparent queue of 3000.
				Material material = Instantiate(particleSystems[i].GetComponent<Renderer>().material) as Material;
				material.renderQueue = 4000;
				particleSystems[i].GetComponent<Renderer>().material = material;
			}
		}

		this.GotoStoreButton.SetActive(true);
		this.UnlockedLabel.SetActive(true);
	
		yield return null;

		// The layer is set recursively, so every child of the prefab gets layer 5 as well.
		Utils.SetLayerRecursively(model, 5);

		this.transform.localScale = Vector3.one;

		this.ItemNameLabel.text = item.Name;
		// Unlike InitE, an empty LongDescription is still written here when no custom text was
		// given.
		if (!string.IsNullOrEmpty(this.desc))
			this.ItemDescriptionLabel.text = this.desc;
		else
			this.ItemDescriptionLabel.text = item.LongDescription;
	}
	private IEnumerator InitE(PopupScreenType buyType)
	{
		// In the menu, input stays blocked until the Fader finishes fading in; in game the popup
		// is attached to the reward camera.
		if (movingscript.CurrentLevel == Scene.Menu)
		{
			MenuManager.Current.BlockInput(true);
			EventDelegate.Add(Fader.onFinished,delegate
			{
				MenuManager.Current.BlockInput(false);
			});
			transform.localPosition = fixedPosition;
		}
		else
		{
			InGameRewardScreenFix.Current.EnableRewardCamera();
			PopupGoFullScreen.CameraToUse = InGameRewardScreenFix.Current.RewardCamera;
			transform.parent = InGameRewardScreenFix.Current.RewardCamera.transform;
			transform.localPosition = new Vector3(0, 0, 1000);

		}
		Fader.Play(true);

		if (item.ForSale)
		{
			// Example: Price 200 and SalePrice 150 give (1 - 0.75) * 100 = 25, shown as "-25%";
			// Price 300 and SalePrice 200 give 33.3, shown as "-33%".
			float SaleItemPercentage = (1.0f - ((float)(item.SalePrice) / (float)(item.Price))) * 100; //kedvezmény százalékban
			string displayPercent = "-" + Convert.ToInt32(SaleItemPercentage) + "%";
			SaleLabel.text = displayPercent;
			SaleTween.PlayForward();
		}

		// Each screen type turns on one action button; only BuyOnScreen also shows the player's
		// currency and its live count.
		switch (buyType)
		{
		case PopupScreenType.WatchAd:
			VideoAdButton.SetActive(true);
			break;
		case PopupScreenType.GoToStore:
			GotoStoreButton.SetActive(true);
			break;
		case PopupScreenType.BuyOnScreen:
			//ez fülönböző typu eladható dolgoknál lesz bekapcsolva
			BuyButton.SetActive(true);

			switch (item.Currency)
			{
			// Index 0 in BuyCurrencies and UserCurrencies is the coin icon, and index 1 is the
			// crystal icon.
			case AssetCurrency.Coin:
				{
					int id = 0;
					BuyCurrencies[id].SetActive(true);
					UserCurrencies[id].SetActive(true);
				}
				this.UserCoinLabel.text = MusiLocalUser.LocalUser.CoinCount.ToString();
				this.UserCoinLabel.gameObject.SetActive(true);
				MusiLocalUser.OnCoinCountChanged += OnCoinCountChanged;
				this.UserMoney.SetActive(true);
				break;
			case AssetCurrency.Crystal:
				{
					int id = 1;
					BuyCurrencies[id].SetActive(true);
					UserCurrencies[id].SetActive(true);
				}
				this.UserCrystalLabel.text = MusiLocalUser.LocalUser.CrystalCount.ToString();
				this.UserCrystalLabel.gameObject.SetActive(true);
				MusiLocalUser.OnCrystalCountChanged += OnCrystalCountChanged;
				this.UserMoney.SetActive(true);
				break;
			default:
				break;
			}

			// Addons whose BaseItem is not -1 get the green buy button texture.
			AddonAsset itemAsAddon = item as AddonAsset;
			if (itemAsAddon != null && itemAsAddon.BaseItem != -1)
			{
				this.BuyButton.GetComponent<UITexture>().mainTexture = GreenBuyButton;
			}
			break;
		case PopupScreenType.RealCurrency:
			BuyButton.SetActive(true);
			break;
		default:
			break;
		}

		GameObject model = Instantiate(item.StorePrefab) as GameObject;

		model.transform.parent = ItemContainer.transform;

		model.transform.rotation = Quaternion.identity;
		model.transform.localPosition = Vector3.zero;
		model.transform.localScale = Vector3.one * firstPreviewShipScale;

		if (model.GetComponentInChildren<RotateObject>() != null)
		{
			model.GetComponentInChildren<RotateObject>().enabled = true;
		}

		ParticleSystem[] particleSystems = model.GetComponentsInChildren<ParticleSystem>();

		if (particleSystems != null)
		{
			for (int i = 0; i < particleSystems.Length; i++)
			{
				Material material = Instantiate(particleSystems[i].GetComponent<Renderer>().material) as Material;
				material.renderQueue = 4000;
				particleSystems[i].GetComponent<Renderer>().material = material;
			}
		}
		yield return null;
		if (item.ForSale)
		{
			// Remaining seconds come from the local clock, e.g. 3600.4 seconds left starts the
			// timer at 3600; an ended sale gives a negative value.
			Timer.StartTimer(Convert.ToInt32((item.SaleEnd - DateTime.Now).TotalSeconds));
			Timer.gameObject.SetActive(true);
		}

		Utils.SetLayerRecursively(model, 5);
		

		this.transform.localScale = Vector3.one;

		this.ItemNameLabel.text = item.Name;

		// If neither the custom text nor LongDescription has content, the label keeps its existing
		// text.
		if (!string.IsNullOrEmpty(this.desc))
			this.ItemDescriptionLabel.text = this.desc;
		else if(!string.IsNullOrEmpty(item.LongDescription))
			this.ItemDescriptionLabel.text = item.LongDescription;
		// Crystal items show their DisplayedPrice string, and the label is left untouched if the
		// item isn't a CrystalAsset; other items show SalePrice while on sale, otherwise Price.
		if (item.Category == AssetCategory.Crystal)
		{
			CrystalAsset crystal = item as CrystalAsset;
			if (crystal != null)
			{
				this.ItemPriceLabel.text = crystal.DisplayedPrice;
				this.ItemPriceLabel.enabled = true;
			}
		}
		else if (item.ForSale)
		{
			this.ItemPriceLabel.text = item.SalePrice.ToString();
		}
		else
		{
			this.ItemPriceLabel.text = item.Price.ToString();
		}
	}

	/// <summary>
	/// Input is blocked before StoreScreen takes over with this item.
	/// </summary>
	public void GotoStoreButtonClicked()
	{
		BlockInput.enabled = true;
		StoreScreen.OpenOrSetRedirect(item);
	}

	public void VideoAdButtonClicked()
	{
		BlockInput.enabled = true;
		this.ShowAd(AdType.Rewarded, 100);//legyen 100% esélye mivel itt nem kérdezem le mert kettő is van, és ha mindkettő 19+, akkor is megjenleine az egyik
	}
	void ShowAd(AdType type, int baseChance, float delay = 0, bool skipNextAds = false, bool timeOut = false)
	{
		BlockInput.enabled = true;
		Popup LoadingPopup = PopupBinder.CreateLoadingPopup(Localization.Get("Loading"), String.Empty);
		// The loading popup stays open until the ad callback arrives. Closed grants the item and
		// then refreshes the ammo indicator, Failed shows the error view, and any other result
		// does nothing here.
		MeldeNor.Advertisement.AdManager.Current.ShowAd(type, baseChance, delegate(AdResult res)
		{
			if (LoadingPopup != null)
				LoadingPopup.Close("Ad result came back");
			switch (res)
			{			
			case AdResult.Closed:
				Work.Do(BuyWithAdEnumerator()).ContinueWith(delegate
				{
					Ship.Current.InitAmmoIndicator();
				});
				break;
			case AdResult.Failed:
				GetItemError();
				break;
			default:
				break;
			}
		}, delay, skipNextAds, timeOut);
	}

	/// <summary>
	/// Grants the item through Cache3.BuyItem with true and waits for it; only RanToCompletion
	/// leads to the same feedback view as BuyCallback.
	/// </summary>
	private IEnumerator BuyWithAdEnumerator()
	{
		Work workOfBuy = Cache3.BuyItem(item, true);
		yield return workOfBuy;
		if (workOfBuy.Status == WorkStatus.RanToCompletion)
		{
			Piedestal.SetActive(false);
			LoadingCircle.SetActive(false);
			ItemContainer.transform.parent = FeedbackContainer.transform;
			ItemContainer.transform.localPosition = Vector3.zero;
			this.FeedbackWindow.SetActive(true);
			this.CloseButton.SetActive(false);
		}
		else
		{
			GetItemError();
		}
	}

	public void BuyButtonClicked()
	{
		BlockInput.enabled = true;
		// The buy button is hidden and the spinner shown until BuyCallback reports the result.
		this.BuyButton.SetActive(false);
		this.LoadingCircle.SetActive(true);
		item.Buy(BuyCallback, false);
	}

	void BuyCallback(PurchaseResult result)
	{
		if (result == PurchaseResult.Success)
		{
			// On success the item is marked owned and equipped by its category, with ammo only
			// refreshing the indicator. The active ship and addon are then sent to WebService,
			// with -1 when no addon is active.
			AssetManager.Current.GetItemById(item.Id).PlayerHas = true;

			switch (item.Category)
			{
				case AssetCategory.Addon:
					AssetManager.ActiveAddon = item as AddonAsset;
					break;
				case AssetCategory.Ship:
					AssetManager.ActiveShip = item as ShipAsset;
					break;
				case AssetCategory.Ammo:
					Ship.Current.InitAmmoIndicator();
					break;
				default:
					break;
			}

			int addonId = AssetManager.ActiveAddon == null ? -1 : AssetManager.ActiveAddon.Id;
			WebService.ModifyActiveSetup(AssetManager.ActiveShip.Id, addonId);

			// The pedestal and spinner are hidden, and the preview moves into FeedbackContainer at
			// its origin as the purchase feedback.
			Piedestal.SetActive(false);
			LoadingCircle.SetActive(false);
			ItemContainer.transform.parent = FeedbackContainer.transform;
			ItemContainer.transform.localPosition = Vector3.zero;
			this.FeedbackWindow.SetActive(true);
			this.CloseButton.SetActive(false);
		}
		else
		{
			GetItemError();
		}
	}

	void GetItemError()
	{
		LoadingCircle.SetActive(false);
		ItemContainer.SetActive(false);
		ErrorPopup.SetActive(true);
		// The true flag makes CloseButtonClicked a one-shot callback, so closing the error popup
		// also closes this window once.
		EventDelegate.Add(ErrorPopup.GetComponent<ErrorFeedbackPopup>().OnPopupClosed, CloseButtonClicked,true);
	}

	public void InactivateBuyButton()
	{
		// Besides the grey texture, the collider is disabled so the button no longer receives
		// clicks.
		this.BuyButton.GetComponent<UITexture>().mainTexture = GrayBuyButton;
		this.BuyButton.GetComponent<BoxCollider>().enabled = false;
	}

	void OnApplicationPause(bool isPaused)
	{
		if(!isPaused)
		{
			// When the app resumes, the timer restarts from the wall clock, so time spent paused
			// is counted.
			Timer.RestartTimerFrom(Convert.ToInt32((item.SaleEnd - DateTime.Now).TotalSeconds));
		}
	}

	void CloseFromFailedPurchase(object sender, PopupClosedEventArgs e)
	{
		CloseButtonClicked();
	}

	public void CloseButtonClicked()
	{
		BlockInput.enabled = true;
		ModelContainer.SetActive(false);
		FeedbackContainer.SetActive(false);
		SaleTween.PlayReverse();
		// OnWindowClosed is added as a one-shot before the reverse fade starts, so it runs once
		// when the fade-out finishes.
		EventDelegate.Add(Fader.onFinished,OnWindowClosed,true);
		Fader.Play(false);
	}

	/// <summary>
	/// Undoes what InitE set up: menu input is unblocked, or the reward camera is hidden in game.
	/// PopupScreenManager's OnFinished runs before the popup is destroyed.
	/// </summary>
	void OnWindowClosed()
	{
		if (movingscript.CurrentLevel == Scene.Menu)
		{
			MenuManager.Current.BlockInput(false);
		}
		else
		{
			InGameRewardScreenFix.Current.RewardCamera.gameObject.SetActive(false);
		}
		EventDelegate.Execute(PopupScreenManager.Current.OnFinished);
		Destroy(this.gameObject);
	}
}
