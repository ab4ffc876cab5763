using UnityEngine;

/// <summary>
/// Játékos által kötött addon-használathoz szükséges esemény-továbbítás.
/// </summary>
public class PressCast : AddonCaster
{
	/// <summary>
	/// Addon használata.
	/// </summary>
	public void OnPress(bool pressed)
	{
		if (pressed)
		{
			UseAddon(null);
		}
		else
		{
			UseFinished();
		}
	}
	
	public void Start()
	{
		// Shows the trigger button and routes its presses here; the last PressCast to start
		// receives them.
		TriggerButtonManager.Current.gameObject.SetActive(true);
		TriggerButtonManager.Current.RecieverScript = this;
	}
}
