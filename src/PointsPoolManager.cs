/*
 * Shows floating "+N" score labels from a pool of ten, alternating the left and right label
 * animations.
 */
using UnityEngine;

class PointsPoolManager : MonoBehaviour
{
    public static PointsPoolManager Current;
    public GameObjectPool<GainedPointPoolObject> pool;
    [SerializeField] private GainedPointPoolObject GainedPointPrefab;
    int _dispayedScore = 0;
    public bool SpawnLeft = true;

    // Use this for initialization
    void Awake()
    {
        Current = this;
        pool = new GameObjectPool<GainedPointPoolObject>(10, GainedPointPrefab, transform);
    } 

    public void OnDestroy()
    {
        Current = null;
    }

    public void OnPointCollected(int amount)
    {
        int pointsToShow = 0;
        // With NormValue not -1, only the rise in NormScore, rounded to a multiple of 10, since
        // the last label is shown: rounded 50 after 40 shown gives +10, and no rise shows nothing;
        // otherwise the raw amount is shown.
        if(ScoreManager.Current.NormValue != -1.0f)
        {
            float normScore = ScoreManager.Current.NormScore;
            int roundScore = (int)MathUtils.RoundToNearestMultiple(normScore, 10f);
            int result = roundScore - _dispayedScore;
            if (result > 0)
            {
                pointsToShow = result;
                _dispayedScore += pointsToShow;
            }
            else
            {
                return;
            }
        }
        else
        {
            pointsToShow = amount;
        }

        GainedPointPoolObject newPoint = pool.Get();
        newPoint.realPoint = pointsToShow;
        newPoint.point = pointsToShow;
        newPoint.Label.text = "+" + pointsToShow.ToString();
        if (SpawnLeft)
            newPoint.GetComponent<Animation>().Play("MiniLabelAnimLeft");
        else
            newPoint.GetComponent<Animation>().Play("MiniLabelAnimRight");

        SpawnLeft = !SpawnLeft;
    }
}
