/*
 * Holds the live HUD in a static Current, copies the HUD color from GameColorManager into newColor
 * every frame for the bars to read, and passes cube pickups on to the left and right bars.
 */
using UnityEngine;

class HUDManagerScript : MonoBehaviour
{
	public static HUDManagerScript Current;

	public HUDLeftBarScript LeftBar;
	public HUDRightBarScript RightBar;
	public HUDTopBarScript TopBar;
   
	[HideInInspector]
	public Color newColor;

	public void Awake()
	{
		Current = this;
	}

	public void OnDestroy()
	{
		Current = null;
	}
	
	public void Start()
	{
		newColor = GameColorManager.Current.HudColor.Color;
	}
    
	public void Update()
	{
		newColor = GameColorManager.Current.HudColor.Color;
	}

	public void PointCubeCollected()
	{
		if(LeftBar.ComboCount <= 4)
			LeftBar.PointCollected();

		RightBar.SetRanksState();               
	}

	public void GreyCubeCollected()
	{
		if(LeftBar.ComboCount >= 1)
			LeftBar.GreyCollected();
	}
}
