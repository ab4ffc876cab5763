/*
 * Collects statistics for one round and turns them into achievement events and lifetime totals in
 * Settings. Awake registers the instance as Current, records the start time and difficulty, counts
 * the level's cubes from MusicData.Current.Palya and derives MaxPoint from that count. Setting the
 * collection counters raises static events as cubes are picked up. Point reads the live score, and
 * Rating places it against MaxPoint. OnDestroy calls GameFinished, which raises the completion
 * events and updates Settings, and then clears Current.
 */
using System;
using LinqHack;
using UnityEngine;

[Serializable]
internal class IngameInfo : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no round object exists.
    /// </summary>
    public static IngameInfo Current;

    public GameData Data;

    private int _numberOfPointCubeCollected;
    /// <summary>
    /// Time.time of the previous block-cube pickup, used for the 1.5 second double-fail window.
    /// </summary>
    private float _lastBlockCubeCollectedTime;
    private int _numberOfBlockCubeCollected;

    private bool _doubleFailSucces;

    private float _startTime;

    private int _currentFriendIndex;

    private int _point;

    /// <summary>
    /// These events are static, so subscribers stay attached across rounds and instances.
    /// </summary>
    public static event Action<int> PointCubeCollected;
    public static event Action BlockCubeCollected;

    public static event Action<int> DoubleFailAchived;
    public static event Action<int> WithoutBlockCubeAchived;
    public static event Action<int> EasyCompleted;
    public static event Action<int> MediumCompleted;
    public static event Action<int> HardCompleted;
    public static event Action<int> FriendScoreApproaching;
    public static event Action<int> GlobalScoreApproaching;

    public int PointCubeCount
    {
        get; private set;
    }

    public int BlockCubeCount
    {
        get; private set;
    }

    /// <summary>
    /// Invokes the handler only when one is attached, so raising an event with no subscribers does
    /// nothing.
    /// </summary>
    private void FireEvent(Action<int> target, int value)
    {
        if (target != null)
            target.Invoke(value);
    }

    private void FireEvent(Action target)
    {
        if (target != null)
            target.Invoke();
    }

    public int NumberOfPointCubeCollected
    {
        get
        {
            return _numberOfPointCubeCollected;
        }
        set
        {
            // The event carries Settings.PointCubes + 1 rather than the assigned value. It fires
            // before the field changes, so handlers that read this property still see the old
            // count.
            FireEvent(PointCubeCollected, Settings.PointCubes + 1);
            _numberOfPointCubeCollected = value;
        }
    }

    public int NumberOfBlockCubeCollected
    {
        get
        {
            return _numberOfBlockCubeCollected;
        }
        set {
            // Two block-cube pickups less than 1.5 seconds apart count as a double fail. For
            // example, pickups at 10.0 s and 11.2 s trigger it, while pickups at 10.0 s and 11.6 s
            // do not.
            if ((Time.time - _lastBlockCubeCollectedTime) < 1.5f)
            {
                // Assigning doubleFailSucces already raises DoubleFailAchived with 1 from its
                // setter, and the next line raises it again.
                doubleFailSucces = true;
                FireEvent(DoubleFailAchived, 1);
            }
            // Updated on every pickup, so the window is always measured from the immediately
            // preceding pickup.
            _lastBlockCubeCollectedTime = Time.time;

            _numberOfBlockCubeCollected = value;
            FireEvent(BlockCubeCollected);
        }
    }

    public int NumberOfTotalCubeCollected
    {
        // Sum of the two collected counters, not of the cube counts in the level.
        get { return NumberOfPointCubeCollected + NumberOfBlockCubeCollected; }
    }

    public bool doubleFailSucces
    {
        get { return _doubleFailSucces; }
        // Raises DoubleFailAchived on every assignment, whatever the value, before storing it.
        private set
        {
            FireEvent(DoubleFailAchived, 1);
            _doubleFailSucces = value;
        }
    }

    public bool withoutBlockCube
    {
        get
        {
            if (NumberOfBlockCubeCollected > 0) return false;
            return true;
        }
    }

    public float StartTime
    {
        get { return _startTime; }
    }

    /// <summary>
    /// Initialized to the start time in Awake, so TotalTime reads 0 until GameFinished stores the
    /// end time.
    /// </summary>
    public float endTime
    {
        get;
        set;
    }

    public float TotalTime
    {
        get { return (endTime - _startTime); }
    }

    public int AmmoConsumed
    {
        get; set;
    }

    public int GamePercentage
    {
        get; set;
    }

    public Difficulty GameDifficulty {
        get; set;
    }

    public int MaxPoint {
        get;
        private set;
    }

    /// <summary>
    /// Maps Point/MaxPoint into nine bands and returns the band number (1–9) with the position
    /// inside that band (0–1). The band edges match ProgressionData.GetMedalForScorePercentage,
    /// whose medal index is one less than this band number.
    /// </summary>
    public Tuple<int, float> Rating
    {
        get
        {
            float percentage = Point / (float)MaxPoint;
            float lerp;

            // Example: Point 400 and MaxPoint 1000 give 0.4, which falls in the 0.3–0.5 band, so
            // the result is (4, 0.5).
            if (percentage < 0.1f)
            {
                lerp = Mathf.InverseLerp(0f, 0.1f, percentage);
                return new Tuple<int, float>(1, lerp);
            }
            if (percentage < 0.2f)
            {
                lerp = Mathf.InverseLerp(0.1f, 0.2f, percentage);
                return new Tuple<int, float>(2, lerp);
            }
            if (percentage < 0.3f)
            {
                lerp = Mathf.InverseLerp(0.2f, 0.3f, percentage);
                return new Tuple<int, float>(3, lerp);
            }
            if (percentage < 0.5f)
            {
                lerp = Mathf.InverseLerp(0.3f, 0.5f, percentage);
                return new Tuple<int, float>(4, lerp);
            }
            if (percentage < 0.6f)
            {
                lerp = Mathf.InverseLerp(0.5f, 0.6f, percentage);
                return new Tuple<int, float>(5, lerp);
            }
            if (percentage < 0.7f)
            {
                lerp = Mathf.InverseLerp(0.6f, 0.7f, percentage);
                return new Tuple<int, float>(6, lerp);
            }
            if (percentage < 0.85f)
            {
                lerp = Mathf.InverseLerp(0.7f, 0.85f, percentage);
                return new Tuple<int, float>(7, lerp);
            }
            if (percentage < 0.95f)
            {
                lerp = Mathf.InverseLerp(0.85f, 0.95f, percentage);
                return new Tuple<int, float>(8, lerp);
            }

            // InverseLerp clamps, so scores above MaxPoint still give 1. A MaxPoint of 0 makes the
            // ratio infinite or NaN, which fails every test above and ends here.
            return new Tuple<int, float>(9, Mathf.InverseLerp(0.95f, 1f, percentage));
        }
    }

    public int Point
    {
        get {
            // Live score from ScoreManager, truncated toward zero by the int cast.
            return (int)ScoreManager.Current.RealScore;
        }
    }

    private void Awake()
    {
        // The cube counts below need MusicData.Current.Palya to be loaded before this object
        // wakes.
        Current = this;
        _startTime = Time.time;
        endTime = Time.time;

        this.GameDifficulty = DifficultyLevel.CurrentDifficulty;
        

        // Each created IngameInfo counts as one play.
        Settings.PlayCount++;

        Data = new GameData(MusicData.Current.Track);

        PointCubeCount = MusicData.Current.Palya.Cubes.Count(c => c.Type == KockaType.Jo);
        // Linear estimate of 80 points per cube above 47, plus 1380. For example, 60 cubes give
        // 13*80 + 1380 = 2420.
        MaxPoint = (PointCubeCount-47)*80+1380;

        BlockCubeCount = MusicData.Current.Palya.Cubes.Count(c => c.Type == KockaType.Gonosz);
    }

    /// <summary>
    /// Recomputes MaxPoint by giving each cube a value based on its position counted from 1: cubes
    /// 1–8 give 10, 9–24 give 20, 25–48 give 40, and 49 and up give 80. For 60 cubes that is 80 +
    /// 320 + 960 + 960 = 2320, and zero cubes give 0.
    /// </summary>
    public void ResetMaxPoint()
    {
        PointCubeCount = MusicData.Current.Palya.Cubes.Count(c => c.Type == KockaType.Jo);

        Utils.Printf("GoodCubes: {0}", PointCubeCount);
        int pointSum = 0;
        for (int i = PointCubeCount; i > 0; i--)
        {
            if (i > 48)
            {
                pointSum += 80;
            }
            else if (i > 24)
            {
                pointSum += 40;
            }
            else if (i > 8)
            {
                pointSum += 20;
            }
            else
            {
                pointSum += 10;
            }
        }

        this.MaxPoint = pointSum;
    }

    private void OnDestroy()
    {
        // GameFinished runs before Current is cleared, so handlers of the completion events can
        // still read IngameInfo.Current.
        GameFinished();
        IngameInfo.Current = null;
    }

    public void GameFinished()
    {
        // withoutBlockCube depends only on the collected counter, so a level with no block cubes
        // always earns this event.
        if (withoutBlockCube)
        {
            FireEvent(WithoutBlockCubeAchived, 1); 
        }

        // Taken before the increments below, so EasyCompleted receives the number of earlier
        // completions.
        int completed = Settings.EasyCompleted + Settings.MediumCompleted + Settings.HardCompleted;
        if (this.GameDifficulty == Difficulty.VeryEasy)
        {
            Settings.EasyCompleted++;
            FireEvent(EasyCompleted, completed);
        }
        else if (this.GameDifficulty == Difficulty.Normal)
        {
            // Normal also raises EasyCompleted, and Hard raises all three events. With Easy 0,
            // Medium 2 and Hard 1 beforehand, a Normal win sends 3 to EasyCompleted and 4 to
            // MediumCompleted.
            Settings.MediumCompleted++;
            FireEvent(EasyCompleted, completed);
            FireEvent(MediumCompleted, Settings.HardCompleted + Settings.MediumCompleted);
        }
        else if (this.GameDifficulty == Difficulty.Hard)
        {
            Settings.HardCompleted++;
            FireEvent(EasyCompleted, completed);
            FireEvent(MediumCompleted, Settings.HardCompleted + Settings.MediumCompleted);
            FireEvent(HardCompleted, Settings.HardCompleted);
        }
        // Each call adds this round's elapsed time and score to the lifetime totals. OnDestroy
        // makes one such call.
        endTime = Time.time;
        Settings.TotalTime += TotalTime;
        Settings.TotalPoint += Point;
    }
}
