/*
 * Animates a pooled score popup. On scheduled frames it eases both its shown +N value and its
 * pending realPoint toward zero, and adds the amount taken off realPoint to ScoreManager's
 * DisplayedScore. EnableUpdate starts this and counts the popup as active. OnVirtualized uncounts
 * it, plays the top bar ScaleTween with false once none remain, and clears the label.
 */
using System;


using Object = UnityEngine.Object;
using UnityEngine;
using Debug = UnityEngine.Debug;

internal class GainedPointPoolObject : MonoPoolObject
{
    public UILabel Label;
    public float point;

    public static int ActiveGainedPointPoolObjects = 0;

    /// <summary>
    /// Shadows the component's enabled property; it only gates Update's work and does not stop
    /// Update calls.
    /// </summary>
    private bool enabled = false;

    public int realPoint;

    void Update()
    {
        if (!enabled || Utils.Approximately(realPoint, 0f) || !FrameScheduler.Instance.ShouldRun(true, 0))
        {
            return;
		}

        // The lerp factor scales with FramePartitions because this runs only on scheduler slot 0.
        // With factor 0.3 and realPoint 100, the lerp gives 70, so igainpoint is 30 and realPoint
        // drops to 70. At realPoint 1 the floor makes igainpoint 1, so the last point still moves.
        int ipoint = Mathf.FloorToInt(Mathf.Lerp(point, 0, Time.deltaTime * 9f * FrameScheduler.Instance.FramePartitions));
        int igainpoint = Mathf.FloorToInt(realPoint) - Mathf.FloorToInt(Mathf.Lerp(realPoint, 0, Time.deltaTime * 9f * FrameScheduler.Instance.FramePartitions));

        if (realPoint > 0)
        {
            if (realPoint >= igainpoint)
            {
                ScoreManager.Current.DisplayedScore += igainpoint;
                realPoint -= igainpoint;
            }
            else
            {
                ScoreManager.Current.DisplayedScore += realPoint;
                realPoint = 0;
            }
        }

        point = ipoint;
        Label.text = "+" + point;
    }

    public void EnableUpdate()
    {
        ActiveGainedPointPoolObjects += 1;
        enabled = true;
    }

    protected override void OnVirtualized()
    {
        ActiveGainedPointPoolObjects -= 1;
        if (ActiveGainedPointPoolObjects == 0)
        {
            HUDManagerScript.Current.TopBar.ScaleTween.Play(false);
        }

        base.OnVirtualized();
        enabled = false;
        Label.text = string.Empty;
        point = 0;
    }

    public void MakeVirtual()
    {
        PointsPoolManager.Current.pool.Virtualize(this);
    }
}
