using UnityEngine;

/// <summary>
/// Sebesség hozzáadása a játékosnak.
/// </summary>
public class SwiftLane : ShipAddon
{
	/// <summary>
	/// Hozzáadott előrehaladási sebesség.
	/// </summary>
	public float SpeedBonus;

	protected override void Initialize()
	{
		// This assigns rather than adds, so the last SwiftLane to start sets the bonus.
		Ship.Current.SpeedBonus = SpeedBonus;
	}
}
