using UnityEngine;

/// <summary>
/// The game scene's camera for reward screens and popups: they are parented under RewardCamera,
/// which is switched on only while one of them is shown.
/// </summary>
internal class InGameRewardScreenFix : MonoBehaviour
{
	public static InGameRewardScreenFix Current;

	public Camera RewardCamera;

	void Awake()
	{
		Current = this;
	}

	void OnDestroy()
	{
		Current = null;
	}

	public void EnableRewardCamera()
	{
		RewardCamera.gameObject.SetActive(true);
	}

	public void DisableRewardCamera()
	{
		RewardCamera.gameObject.SetActive(false);
	}

	/// <summary>
	/// Called as a reward screen closes: the camera goes off if it was on for a reward screen.
	/// </summary>
	public void DisableCameraIfRewardScreenPresent()
	{
		if (RewardCamera.GetComponentInChildren<RewardScreenManager>() != null) {
			DisableRewardCamera();
		}
	}
}
