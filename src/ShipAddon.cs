using MeldeNor.Advertisement;
using System;
using UnityEngine;

/// <summary>
/// Jármű extra funkciójának script-szintű leírása.
/// </summary>
public class ShipAddon : MonoBehaviour
{   
    /// <summary>
	/// A funkció ikonjaként megjelenő textúra.
	/// </summary>
	[Obsolete("Most nincs megjelenítve az addon icon")]
	public Texture2D AddonTexture;
	
	/// <summary>
	/// Jelenlegi akkumulátor tölés.
	/// </summary>
	[HideInInspector]
	public int BatteryCharges;
	
	/// <summary>
	/// Egy használat során elfogyasztott töltés.
	/// </summary>
	[HideInInspector]
	public int ChargeConsumedPerUse;
	
	
	/// <summary>
	/// Subclasses set up in Initialize, which is called once from Start.
	/// </summary>
	void Start()
	{
		Initialize();
	}
	
	/// <summary>
	/// Addon beállítása bevetésre kész állapotra.
	/// </summary>
	protected virtual void Initialize()
	{
	}
	
	/// <summary>
	/// Addon használata.
	/// </summary>
	public void UseAddon(System.EventArgs e)
	{
		//Elhasznált lőszer számának növelése, valamint a töltés fogyasztása.
		IngameInfo.Current.AmmoConsumed += Mathf.Abs(ChargeConsumedPerUse);
		// Abs makes a negative ChargeConsumedPerUse still subtract, so -2 and 2 both remove two
		// charges. Charges are spent before HandleUsed runs.
		BatteryCharges -= Mathf.Abs(ChargeConsumedPerUse);
		
		//Addon hatásának kezelése.
		HandleUsed(e);
	}

	/// <summary>
	/// Addon használatának befejezése.
	/// </summary>
	public virtual void UseFinished(System.EventArgs e)
	{

	}

	protected virtual void HandleUsed(System.EventArgs e)
	{
	}
}
