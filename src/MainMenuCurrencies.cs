using UnityEngine;

/// <summary>
/// The main menu's coin and crystal counters, kept current from the local user's events. They
/// are shown once the tutorial quest is done.
/// </summary>
class MainMenuCurrencies : MonoBehaviour
{
	public static MainMenuCurrencies Current;

	/// <summary>
	/// Holds the counters and their icons.
	/// </summary>
	public UIWidget Container;
	public UILabel CoinLabel;
	public UILabel CrystalLabel;

	void Awake()
	{
		Current = this;
	}

	void OnDestroy()
	{
		Current = null;
	}

	void OnEnable()
	{
		MusiLocalUser.OnCoinCountChanged += HandleCoinCountChanged;
		MusiLocalUser.OnCrystalCountChanged += HandleCrystalCountChanged;
		ForceRecheck();
	}

	void OnDisable()
	{
		MusiLocalUser.OnCoinCountChanged -= HandleCoinCountChanged;
		MusiLocalUser.OnCrystalCountChanged -= HandleCrystalCountChanged;
	}

	/// <summary>
	/// Reads the tutorial state and both counts again.
	/// </summary>
	public void ForceRecheck()
	{
		Container.gameObject.SetActive(Settings.Tutorial.TutorialQuest);
		HandleCoinCountChanged(MusiLocalUser.LocalUser.CoinCount);
		HandleCrystalCountChanged(MusiLocalUser.LocalUser.CrystalCount);
	}

	void HandleCoinCountChanged(int coins)
	{
		CoinLabel.text = coins.ToString();
	}

	void HandleCrystalCountChanged(int crystals)
	{
		CrystalLabel.text = crystals.ToString();
	}
}
