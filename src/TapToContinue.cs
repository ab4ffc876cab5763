/*
 * Tutorial panel that completes on the first OnPress call; pressed is ignored, so a press or a
 * release both count, and the flag never resets.
 */
using System.Collections;
using UnityEngine;

public class TapToContinue : TutorialInputPanel
{
    bool _pressed = false;

    protected override IEnumerator CompleteCondition()
    {
        while ( !_pressed )
        {
            yield return null;
        }
    }

    public void OnPress( bool pressed )
    {
        _pressed = true;
    }
}
