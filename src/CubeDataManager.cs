/*
 * Holds per-difficulty tuning values and keeps a static registry keyed by Difficulty, filled in
 * Awake, so Active returns the instance for DifficultyLevel.CurrentDifficulty.
 */
using StageManager.Chart.V2;
using System.Collections.Generic;
using UnityEngine;

public class CubeDataManager : MonoBehaviour
{
    private static Dictionary<Difficulty, CubeDataManager> _managers = new Dictionary<Difficulty, CubeDataManager>();

    public static CubeDataManager Active
    {
        get
        {
            // The dictionary indexer throws KeyNotFoundException when no manager for the current
            // difficulty has run Awake.
            return _managers[DifficultyLevel.CurrentDifficulty];
        }
    }

    public Difficulty Difficulty;
    public float MinDistanceHard = 0;
    public float MinDistance = 0;
    public float MinHeight = 0.12f;
    public int MinTimeIntervalHard = 10;
    public int MinTimeInterval = 16;
    public float MinFalloff = 0.1f;
    public int FalloffDistance = 10;
    public int StartingDistance = 200;
    public float BaseThreshold = 0.2f;
    public int MaxConsecutive = 4;
    public float SensitivityGainPerSec = 0.01f;
    public float BaseSpeed = 0.4f;
    public float BadCubePercentage = 0.6f;
    public float MinimumStrength = 0.01f;
    public float FrontWindowTime = 0.2f;
    public float BackWindowTime = 0.2f;
    public float MinimumTimeBetweenCubes = 0.1f;
    public float MaximumTimeBetweenCubes = 1f;
    public float SearchDelayTime = 3f;
    
    public float SteepAnalysisDistance = 0.4f;
    public float SteepAnalysisTriggerValue = 12;
    public int SteepAnalysisThreshold = 10;



    void Awake()
    {
        // A later instance with the same Difficulty replaces the earlier one.
        _managers[Difficulty] = this;
    }

    void OnDestroy()
    {
        // Empties the whole registry, not only this instance's entry.
        _managers.Clear();
    }
}
