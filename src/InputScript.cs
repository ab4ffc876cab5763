/*
 * Forwards NGUI press and release on this widget to the left or right side flag of the current
 * ship, chosen by Left.
 */
using UnityEngine;

public class InputScript : MonoBehaviour
{
	public bool Left;

	void OnPress(bool pressed)
	{
		if (Left)
		{
			Ship.Current.LeftSidePressed = pressed;
		}
		else
		{
			Ship.Current.RightSidePressed = pressed;
		}
	}
}
