/*
 * Tutorial panel that stays open until a ControlSelectButton calls ControlSelected; the flag is
 * never cleared, so later runs complete at once.
 */
using System.Collections;
using UnityEngine;

public class ControlSelectPanel : TutorialInputPanel
{
    bool _selected = false;

    protected override IEnumerator CompleteCondition()
    {
        while ( !_selected )
        {
            yield return null;
        }
    }

    public void ControlSelected()
    {
        _selected = true;
    }
}
