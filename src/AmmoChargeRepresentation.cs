using UnityEngine;

/// <summary>
/// Shows the addon's ammo: the number of charges left, on its label.
/// </summary>
public class AmmoChargeRepresentation : MonoBehaviour
{
	public UILabel Label;

	public void UpdateRepresentation(int charges)
	{
		Label.text = charges.ToString();
	}
}
