using UnityEngine;

/// <summary>
/// The reward screen's box of coins and gems. The counts roll up from zero over Duration seconds;
/// a tap shows the final counts at once. A kind with a zero count is hidden.
/// </summary>
internal class RewardBoxTapScript : MonoBehaviour
{
	public UILabel CoinLabel;
	public UILabel GemLabel;
	public float Duration = 1f;

	int _coins, _gems;
	float _elapsed;

	public void SetValues(int coinCount, int gemCount)
	{
		_coins = coinCount;
		_gems = gemCount;
		_elapsed = 0f;
		CoinLabel.gameObject.SetActive(coinCount > 0);
		GemLabel.gameObject.SetActive(gemCount > 0);
		Show(0f);
	}

	void Update()
	{
		if (_elapsed < Duration) {
			_elapsed += Time.unscaledDeltaTime;
			Show(Duration > 0f ? _elapsed / Duration : 1f);
		}
	}

	void OnClick()
	{
		_elapsed = Duration;
		Show(1f);
	}

	void Show(float t)
	{
		t = Mathf.Clamp01(t);
		CoinLabel.text = Mathf.RoundToInt(_coins * t).ToString();
		GemLabel.text = Mathf.RoundToInt(_gems * t).ToString();
	}
}
