/*
 * Describes the runway before or after a track. Awake publishes the instance through the static
 * Start or End field, depending on Position. Calculate must run before anything else reads the
 * positions: it matches one runway speed to the track's first or last point, builds a
 * cumulative-distance lookup, and places the runway behind the track start or ahead of its end.
 * GatherPoints then samples that line into an octree.
 */
using LinqHack;
using UnityEngine;

class RunwayData : MonoBehaviour
{
    public enum RunwayPosition
    {
        Start = -1,
        End = -2
    }
    public RunwayPosition Position;
    public float RunwayTime;
    public float StartingSpeed;
    public AnimationCurve SpeedCurve;
    public float EndingSpeed;
    [HideInInspector]
    public Vector3 StartPosition;
    [HideInInspector]
    public Vector3 EndPosition;
    [HideInInspector]
    public float Length;
    [HideInInspector]
    public Quaternion Rotation;
    [HideInInspector]
    public float[] SpeedLookup;

    public static RunwayData Start = null, End = null;

    void Awake()
    {
        switch (Position)
        {
            case RunwayPosition.Start:
                Start = this;
                break;
            case RunwayPosition.End:
                End = this;
                break;
        }
    }

    void OnDestroy()
    {
        // Destroying either runway clears both static references.
        Start = null;
        End = null;
    }

    public void GatherPoints(Octleaf<int> octree, Vector3 upOffset)
    {
        float sampleRate = MusicDataManager.Current.CollisionSampleRate;

        float A = 0;
        while (A < Length)
        {
            float b = A / Length;
            Vector3 position = Vector3.Lerp(StartPosition, EndPosition, b);
            // Points are tagged with the Position value, -1 for the start runway and -2 for the
            // end runway.
            octree.Add(new OctObject<int>(position + upOffset, (int)Position));

            A += sampleRate;
        }
    }

    public RunwayData Calculate(PalyaData pdata)
    {
        // The start runway ends at the track's first speed, and the end runway starts at the
        // track's last speed.
        if (Position == RunwayPosition.Start)
            EndingSpeed = pdata[0].Speed;
        else
            StartingSpeed = pdata.Last().Speed;

        //Calc lookup
        float[] Lookup = new float[(int)(RunwayTime * 100)];
        float Distance = 0;
        for (int i = 0; i < Lookup.Length; i++)
        {
            // There is one entry per hundredth of a second, and each adds the curve-interpolated
            // speed to the running total. For example, with three entries, a linear curve and
            // speeds from 10 to 20, the speeds are 10, 15 and 20, the lookup is 10, 25, 45 and
            // Length is 45.
            float Part = SpeedCurve.Evaluate(i / (float)(Lookup.Length - 1));
            float Speed = Mathf.Lerp(StartingSpeed, EndingSpeed, Part);
            Distance += Speed;
            Lookup[i] = Distance;
        }
        SpeedLookup = Lookup;
        Length = Distance;

        if (Position == RunwayPosition.Start)
        {
            TrackPosition po = pdata[0];
            // The start runway extends backward, rotated 180 degrees about y, from the first track
            // point by its length and ends on that point.
            StartPosition = po.Position + po.Rotation * Quaternion.Euler(0, 180, 0) * (Vector3.forward * Distance);
            EndPosition = po.Position;
            Rotation = po.Rotation;
        }
        else
        {
            StartPosition = pdata.Last().Position;
            // The end runway starts at the last track point and extends forward along its
            // rotation.
            EndPosition = StartPosition + pdata.Last().Rotation * (Vector3.forward * Distance);
            Rotation = pdata.Last().Rotation;
        }

        return this;
    }
}
