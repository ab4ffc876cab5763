using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles Cube Sorter logic per difficulty level.
/// </summary>
public class CubeSortDataManager : MonoBehaviour
{
    /// <summary>
    /// difficulty level.
    /// </summary>
    public Difficulty Difficulty;

    /// <summary>
    /// The min and max number of consecutive seq. per lane.
    /// </summary>
    public int MinConsecutive;
    public int MaxConsece = 3;

    /// <summary>
    /// Whether to use normal sorting.
    /// </summary>
    public bool NormalSorting;

    /// <summary>
    /// The ratio of good cubes.
    /// </summary>
    public float GoodRatio = 0.3f;

    /// <summary>
    /// Number of cubes in segment
    /// </summary>
    public int NumOfCubesInSegment = 30;

    /// <summary>
    /// The time it takes to move between lanes during a force move.
    /// </summary>
    public float ForceMoveTime = 1f;

    /// <summary>
    /// The reaction time and its multiplier.
    /// </summary>
    public float ReactionTime = 0.125f;
    public float ReactionTimeMulti = 2f;

    /// <summary>
    /// The current and other lane multipliers.
    /// </summary>
    public int CurrentLaneMultiplier = 1;
    public int OtherLaneMultiplier = 1;

    /// <summary>
    /// The number of cubes in 100 m
    /// </summary>
    public float CubeDensity = 1f;

    /// <summary>
    /// Miniumum distance between cubes so no overlapping happens.
    /// </summary>
    public float MinimalDistance = 10f;

    /// <summary>
    /// difficulty - manager dict.
    /// </summary>
    private static Dictionary<Difficulty, CubeSortDataManager> _managers = new Dictionary<Difficulty, CubeSortDataManager>();

    /// <summary>
    /// Gets the manager of the current difficulty.
    /// </summary>
    public static CubeSortDataManager Active
    {
        // Throws KeyNotFoundException when no manager for the current difficulty has awoken.
        get { return _managers[DifficultyLevel.CurrentDifficulty]; }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // One manager per difficulty; a later Awake with the same difficulty replaces the earlier
        // one.
        _managers[Difficulty] = this;
    }

    /// <summary>
    /// Called when destructed.
    /// </summary>
    private void OnDestroy()
    {
        // Empties the whole static map, not only this entry, so Active fails until managers awake
        // again.
        _managers.Clear();
    }
}
