/*
 * Spreads work across frames. The single static instance counts Update calls, and ShouldRun tells
 * a caller whether the current frame is its turn. Every call returns true until the first Update
 * has run.
 */
using UnityEngine;
using UnityEngine.Serialization;

class FrameScheduler : MonoBehaviour
{
    public static FrameScheduler Instance;

    public int FramePartitions
    {
        get { return framePartitions; }
    }
    [SerializeField]
    [FormerlySerializedAs("FramePartitions")]
    int framePartitions;

    int FrameCount;

    bool FirstFrame = true;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Update()
    {
        FrameCount++;

        FirstFrame = false;
    }

    /// <summary>
    /// Partitioned mode clamps frameParam to a slot from 0 to FramePartitions - 1; with 4
    /// partitions, slot 1 runs on frames 1, 5, 9 and so on. Otherwise the call returns true on
    /// every frameParam-th frame, at least every frame. FramePartitions must be positive for the
    /// modulo.
    /// </summary>
    public bool ShouldRun(bool partitioned = false, int frameParam = 1)
    {
        if (FirstFrame)
        {
            return true;
        }

        if (partitioned)
        {
            frameParam = Mathf.Clamp(frameParam, 0, FramePartitions - 1);

            return ((FrameCount % FramePartitions) == frameParam);
        }

        else
        {
            frameParam = Mathf.Max(frameParam, 1);

            return ((FrameCount % frameParam) == 0);
        }
    }
}
