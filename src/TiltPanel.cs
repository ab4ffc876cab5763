/*
 * Tutorial step that completes after the ship offset has been negative and positive, which takes
 * at least two frames.
 */
using System.Collections;
using UnityEngine;

public class TiltPanel : TutorialInputPanel
{
    private bool _tiltLeft = false;
    private bool _tiltRight = false;

    protected override IEnumerator CompleteCondition()
    {
        // Reset on each run, so every Animate needs a fresh left and right tilt.
        _tiltLeft = false;
        _tiltRight = false;
        while ( !_tiltLeft || !_tiltRight )
        {
            if ( Ship.Current.ShipOffset < 0 )
                _tiltLeft = true;
            if ( Ship.Current.ShipOffset > 0 )
                _tiltRight = true;
            yield return null;
        }
    }
}
