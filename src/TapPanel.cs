/*
 * Tutorial step that finishes once the ship has been seen both left of centre (negative
 * ShipOffset) and right of it (positive), in either order.
 */
using System.Collections;
using UnityEngine;

public class TapPanel : TutorialInputPanel
{
    private bool _wasInLeft = false;
    private bool _wasInRight = false;
    private bool _wasInMiddle = false;

    protected override IEnumerator CompleteCondition()
    {
        // The flags are never reset, so running Animate again ends this step at once.
        while ( !_wasInLeft || !_wasInRight )
        {
            // Frames with the ship exactly centred are skipped, so only a moved ship is sampled.
            while ( Ship.Current.ShipOffset == 0f )
            {
                yield return null;
            }

            if ( Ship.Current.ShipOffset < 0f )
                _wasInLeft = true;
            if ( Ship.Current.ShipOffset == 0f )
                _wasInMiddle = true;
            if ( Ship.Current.ShipOffset > 0f )
                _wasInRight = true;
            yield return null;
        }

    }

    private bool IsOutOfLane( float lane )
    {
        float shipLane = Mathf.Clamp( Ship.Current.LanePrecise, 0, 2 );
        return Mathf.Abs( lane - shipLane ) > 0.005f;
    }
}
