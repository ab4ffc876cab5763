/*
 * Moves this object along a three-segment path from Point1 through Point2 and Point3 to Point4,
 * driven by the fraction time/maxTime. Start waits one frame, then measures the path and stores
 * each segment's share of it in static limits. The static Sample reads those limits and the
 * instance that Awake stores in Current.
 */
using System.Collections;
using UnityEngine;

public class ProgressMeter : MonoBehaviour
{
    [SerializeField]
    private GameObject Point1, Point2, Point3, Point4;
    private static ProgressMeter Current;
    private static float Limit1, Limit2;

    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        Current = null;
    }

    IEnumerator Start()
    {
        yield return null;

        float Distance1_2 = Vector3.Distance(Point1.transform.localPosition, Point2.transform.localPosition);
        float Distance2_3 = Vector3.Distance(Point2.transform.localPosition, Point3.transform.localPosition);
        // The last segment is given the same share as the first, so the total is d12*2+d23. For
        // example, d12=2 and d23=6 give a total of 10, Limit1 = 0.2 and Limit2 = 0.6.
        float TotalDistance = Distance1_2 * 2f + Distance2_3;
        Limit1 = Distance1_2 / TotalDistance;
        Limit2 = Distance2_3 / TotalDistance;

        yield break;
    }

    public static void Sample(float time, float maxTime)
    {
        float progress = time / maxTime;
        if (progress < Limit1)
        {
            float a = progress / Limit1;
            Current.transform.localPosition = Vector3.Lerp(Current.Point1.transform.localPosition, Current.Point2.transform.localPosition, a);
        }
        else if (progress < Limit1 + Limit2) {
            // Rescales progress into the middle segment: with the limits above, progress 0.5 gives
            // (0.5-0.2)/0.6 = 0.5, halfway from Point2 to Point3.
            float a = (progress - Limit1) / Limit2;
            Current.transform.localPosition = Vector3.Lerp(Current.Point2.transform.localPosition, Current.Point3.transform.localPosition, a);
        }
        else {
            // Vector3.Lerp clamps its factor, so a progress above 1 leaves the object at Point4.
            float a = (progress - Limit1 - Limit2) / Limit1;
            Current.transform.localPosition = Vector3.Lerp(Current.Point3.transform.localPosition, Current.Point4.transform.localPosition, a);
        }
    }
}
