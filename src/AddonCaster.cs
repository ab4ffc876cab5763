using UnityEngine;

/// <summary>
/// Base class for addon casting mechanism.
/// </summary>
public class AddonCaster : MonoBehaviour
{
	private AddonLimiter[] limits;
	
	private ShipAddon targetAddon;
	
	AddonLimiter ShownLimiter = null;

	/// <summary>
	/// Ready to use addon?
	/// </summary>
	public bool IsAvailable()
	{
		// Every limiter must agree, and with no limiters the addon is always available. The loop
		// stops at the first refusal, so later limiters are not evaluated.
		for (int i = 0; i < limits.Length; i++)
		{
			if (!limits[i].IsAvailable())
			{
				return false;
			}
		}
		return true;
	}

	private void Awake()
	{
		limits = GetComponents<AddonLimiter>();
		targetAddon = GetComponent<ShipAddon>();
		// ShownLimiter ends up as the last limiter found, or null when there are none.
		foreach (AddonLimiter addonLimiter in limits) {
			//ha nemnull akkor látható az addon "töltésjelző"
			ShownLimiter = addonLimiter;
		}
	}

	private void Update()
	{
		if(ShownLimiter != null)
		{
			// Only this limiter has Progress called every frame, and that call is where TimeLimit
			// and OverheatLimit account for stopped music.
			AddonIndicator.Current.SetFill(ShownLimiter.Progress(), ShownLimiter.IsAvailable());
		}
	}
	
	/// <summary>
	/// Use addon.
	/// </summary>
	public void UseAddon(System.EventArgs e)
	{
		if (HasEnoughAmmo() && IsAvailable())
		{
			// Limiters record the use before the addon spends charges and acts.
			for (int i = 0; i < limits.Length; i++)
			{
				limits[i].AddonUsed();
			}
			targetAddon.UseAddon(e);
			AddonIndicator.Current.AmmoIndicator.UpdateRepresentation(targetAddon.BatteryCharges);
		}
	}

	private bool HasEnoughAmmo()
	{
		return targetAddon.BatteryCharges >= targetAddon.ChargeConsumedPerUse;
	}

	/// <summary>
	/// Signal the end of using the addon.
	/// </summary>
	public void UseFinished()
	{
		targetAddon.UseFinished(null);
	}
}
