using UnityEngine;

/// <summary>
/// Limitálás addon-használathoz, ahol véletlen faktor dönt arról hogy van-e megfelelő idő használathoz.
/// </summary>
public class RandomLimit : AddonLimiter
{
	/// <summary>
	/// Esélye hogy nem lesz elérhető. (0 = nincs limit, 1 = soha nem lesz elérhető)
	/// </summary>
	public float Chance;
	
	public override bool IsAvailable()
	{
		// A fresh roll on every call: Chance 0.25 passes about three calls in four.
		var roll = Random.Range(0f, 1f);
		return roll >= Chance;
	}
}
