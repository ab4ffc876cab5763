/*
 * Keeps the player's score. AddPoints adds to the real score, raises ScoreChanged and notifies the
 * point pool. Start picks the track's norm score for the current difficulty and divides it by the
 * game's max point, so NormScore scales the real score. CurrentPercentage compares the real score
 * with the most points possible up to the current point cube.
 */
using UnityEngine;

class ScoreManager : MonoBehaviour
{
    [SerializeField]
    private GameObject AnimFab;
    public UILabel pontLabel;
    public static ScoreManager Current;

    private float _realScore;

    private float lastTick;
    public float NormValue;
    public event ScoreChangedEventHandler ScoreChanged;
    private int _displayedScore;

    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        Current = null;
    }

    void Start()
    {
        if (DifficultyLevel.CurrentDifficulty == Difficulty.Easy)
        {
            NormValue = MusicData.Current.Track.EasyNormScore;
        }
        else if (DifficultyLevel.CurrentDifficulty == Difficulty.Normal)
        {
            NormValue = MusicData.Current.Track.NormalNormScore;
        }
        else if (DifficultyLevel.CurrentDifficulty == Difficulty.Hard)
        {
            NormValue = MusicData.Current.Track.HardNormScore;
        }

        // A norm score of -1 is left as it is and not divided.
        if(NormValue != -1)
            NormValue = NormValue / IngameInfo.Current.MaxPoint;
        DisplayedScore = 0;
    }

    public float RealScore
    {
        get { return _realScore; }
    }

    public float NormScore
    {
        get { return NormValue * _realScore; }
    }

    public float CurrentPercentage 
    {
        get
        {
            return (RealScore) / CurrentMaxPoint(DobozManager.Current.PointCubeIndex);
        }
    }

    /// <summary>
    /// Sums per-cube values: cubes 1 to 8 are worth 10, 9 to 23 are worth 20, 24 to 45 are worth
    /// 40, and 46 is worth 80. For example, cube 10 gives 8*10 + 2*20 = 120. A value of 0 or below
    /// never matches, so all 47 steps are summed to 1420.
    /// </summary>
    private float CurrentMaxPoint(int currentCube)
    {
        int maxPoint = 0;
        int pointInc = 10;
        if (currentCube < 47)
        {
            for (int i = 0; i < 47; i++)
            {
                maxPoint += pointInc;
                if (currentCube == i + 1)
                    break;

                if (i == 7)
                    pointInc = 20;
                else if (i == 22)
                    pointInc = 40;
                else if (i == 44)
                    pointInc = 80;
            }
            return maxPoint;
        }
        // From cube 47 on, each cube adds 80 to a base of 1380; for example, cube 50 gives 1620.
        return (currentCube - 47) * 80 + 1380;
    }

	public int DisplayedScore
	{
		get
		{
			return _displayedScore;
		}
		set
		{
			// Writes to the label of the instance in Current, not necessarily this one.
			Current.pontLabel.text = value.ToString();
			_displayedScore = value;
		}
	}
	#region Event handlers
    public virtual void OnScoreChanged()
    {
        if (ScoreChanged != null)
            ScoreChanged(this, null);
    }
	#endregion

    public void AddPoints(int number)
    {
        _realScore += number;
        this.OnScoreChanged();
        PointsPoolManager.Current.OnPointCollected(number);
    }
}
