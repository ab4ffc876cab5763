/*
 * Tracks whether this button is held, from NGUI press events or the F key. It reports every change
 * to TriggerButtonManager.Current, which must exist.
 */
using UnityEngine;

public class TriggerButton : MonoBehaviour
{
	public bool Pressed;
	

	public void OnPress(bool pressed)
	{
		Pressed = pressed;
		TriggerButtonManager.Current.OnButtonPress(this);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F))
		{
			Debug.Log("Keydown update true");
			OnPress(true);
		}
		else if (Input.GetKeyUp(KeyCode.F))
		{
			Debug.Log("Keydown update false");
			OnPress(false);			
		}
	}
}
