using UnityEngine;

/// <summary>
/// Ütközésre figyelmeztető eseményre automatikus addon-használat.
/// </summary>
class CubeAutoCast : AddonCaster
{
    /// <summary>
    /// Esemény típusa.
    /// </summary>
    public CollisionWarningType CastType;

    /// <summary>
    /// Milyen távol előre.
    /// </summary>
    public float CastDistance;

    /// <summary>
    /// Milyen hosszan előre (idő).
    /// </summary>
    public float CastTime;

    /// <summary>
    /// Az esemény bekövetkezésének távolsága.
    /// </summary>
    public float CastIncludeDistance;

    /// <summary>
    /// Ha igaz, a hajó mögött lévő dobozokra is kiváltódik az esemény.
    /// </summary>
    public bool AllowBehindShip;

	public bool AllowCurrentLane;

	public bool AllowOtherLanes;

	public bool AllowGoodCubes;

	public bool AllowBadCubes;

	void Start()
    {
        // These settings live on the shared DobozManager, so with several CubeAutoCasts the last
        // one to start wins.
        DobozManager.Current.CollisionWarningType = CastType;
        DobozManager.Current.CollisionWarningDistance = CastDistance;
        DobozManager.Current.CollisionWarningTime = CastTime;
        DobozManager.Current.CollisionWarningIncludeDistance = CastIncludeDistance;

        DobozManager.Current.CollisionWarning += HandleCollisionWarning;
    }

    void HandleCollisionWarning(object sender, CollisionWarningEventArgs e)
	{
		// Rounds to the nearest whole lane: LanePrecise 1.6 gives lane 2.
		int currentLane = Mathf.RoundToInt(Ship.Current.LanePrecise);

		if (!e.Cube.Captured)
		{
			// This equals AllowBehindShip || TimeDifference > 0, and a zero difference counts as
			// behind.
			if (AllowBehindShip || (!AllowBehindShip && e.TimeDifference > 0))
			{
				if (AllowCurrentLane && currentLane == e.Cube.DobozData.Lane || AllowOtherLanes && currentLane != e.Cube.DobozData.Lane)
				{
					// Only Jo and Gonosz cubes can fire the addon.
					if (AllowGoodCubes && e.Cube.DobozData.Type == KockaType.Jo || AllowBadCubes && e.Cube.DobozData.Type == KockaType.Gonosz)
					{
						UseAddon(e);
					}
				}
				else
				{
					// Cleared only when the lane test fails; a cube rejected by the type test
					// keeps its WarningIssued flag.
					e.Cube.WarningIssued = false;
				}
			}
		}
    }
}
