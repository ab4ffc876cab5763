/*
 * Merges the left and right trigger buttons into one press signal for RecieverScript. The signal
 * stays pressed while either button is held and is released only when both are up.
 */
using UnityEngine;

public class TriggerButtonManager : MonoBehaviour
{
	public TriggerButton LeftButton;
	public TriggerButton RightButton;

	public PressCast RecieverScript;

	public static TriggerButtonManager Current;

	void Awake()
	{
		Current = this;
		// Current is set before the object hides itself, so the buttons can still call this
		// manager while it is inactive.
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		Current = null;
	}

	public void OnButtonPress(TriggerButton reciever)
	{
		// Every button change also marks ship input as captured.
		Ship.Current.InputCaptured = true;
		
		if (LeftButton.Pressed || RightButton.Pressed)
		{
			Debug.Log("OnButtonPress true");
			RecieverScript.OnPress(true);
		}
		else
		{
			Debug.Log("OnButtonPress false");
			RecieverScript.OnPress(false);			
		}
	}
}
