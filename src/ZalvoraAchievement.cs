/*
 * Tracks progress through one tiered achievement: an ordered array of levels, each with a target
 * score and an id, plus a running achieved amount. The constructor skips past tiers the starting
 * amount already meets. The AchivedAmount setter takes new totals, recomputes the percentage of
 * the current tier, and moves on to the next tier when a tier reaches 100 percent. SetAchivements
 * builds the game's achievement sets from Settings values and subscribes each unfinished one to an
 * IngameInfo event, whose invocation list is the only thing holding these instances.
 */
using UnityEngine;

public class ZalvoraAchievement 
{
    private AchievementLevels[] _achievements;
    private int _currentLevel;
    private int lastUploadedPercentage;
    private int _achivedAmount;

    public ZalvoraAchievement(AchievementLevels[] AchievementCollection, int firstAchivedAmount)
    {
        this._achievements = AchievementCollection;
        this._achivedAmount = firstAchivedAmount;

        // Each pass checks only the current tier and steps at most once, stopping at the last
        // tier. With tiers 1337, 5000 and 30000 and an amount of 6000, pass one moves to level 1,
        // pass two to level 2, and pass three stays put.
        for (int i = 0; i < _achievements.Length; i++) 
        {
            if (TargetAmount <= AchivedAmount && _currentLevel < _achievements.Length - 1) 
            {
                _currentLevel++;
            }
        }
    }

    public int CurrentLevel { get { return _currentLevel; } private set { _currentLevel = value; _achivedAmount = _achivedAmount; } }
    /// <summary>
    /// True only on the last tier at 100 percent or more; reaching 100 percent on an earlier tier
    /// just advances the level.
    /// </summary>
    public bool Completed { get { return Percentage >= 100 && _currentLevel == _achievements.Length - 1; } }
    public string Identifier { get { return _achievements[_currentLevel].AchievementID; } }
    public int TargetAmount { get { return _achievements[_currentLevel].TargetScore; } }
    /// <summary>
    /// Truncates toward zero: 1000 out of 1337 is 74.79, which gives 74.
    /// </summary>
    public int Percentage { get { return (int)(((float)AchivedAmount / (float)TargetAmount) * 100); } }

    public int AchivedAmount 
    {
        get 
        {
            return _achivedAmount;
        }
        // The value is a new total, not an increment, and writes are ignored once Completed is
        // true. The tier check runs only when the clamped percentage differs from the last one
        // seen. With tiers 10 and 50, setting 10 gives 100 and moves to the 50 tier; setting 11
        // then gives 22.
        set 
        {
            if (!Completed) 
            {
                _achivedAmount = value;

                int currentPercentage = Mathf.Clamp(Percentage, 0, 100);

                if (currentPercentage != lastUploadedPercentage) 
                {
                    lastUploadedPercentage = currentPercentage;

                    // On the last tier no step is taken, so reaching 100 there makes Completed
                    // true and freezes later writes.
                    if (currentPercentage >= 100 && _currentLevel < _achievements.Length - 1) 
                    {
                        _currentLevel++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Its int parameter fits the IngameInfo events, which deliver the new total straight to the
    /// setter.
    /// </summary>
    public void DelegateVoid(int delegateInt)
    {
        AchivedAmount = delegateInt;
    }

    /// <summary>
    /// Instances that are already Completed at startup are never subscribed and receive no further
    /// updates.
    /// </summary>
    public static void SetAchivements() 
    {
        AchievementLevels[] pointCubes = new AchievementLevels[3];
        pointCubes[0] = new AchievementLevels(1337, "PointCubeEasy");
        pointCubes[1] = new AchievementLevels(5000, "PointCubeMedium");
        pointCubes[2] = new AchievementLevels(30000, "PointCubeHard");

        var PointCubeCollect = new ZalvoraAchievement(pointCubes, Settings.PointCubes);
        if (!PointCubeCollect.Completed) IngameInfo.PointCubeCollected += PointCubeCollect.DelegateVoid;


        AchievementLevels[] noBlockCube = new AchievementLevels[1];
        noBlockCube[0] = new AchievementLevels(1, "noBlockCube");

        var noBlockCubeCollect = new ZalvoraAchievement(noBlockCube, Settings.NoBlockCube);
        if (!noBlockCubeCollect.Completed) IngameInfo.WithoutBlockCubeAchived += noBlockCubeCollect.DelegateVoid;

        AchievementLevels[] easyCleared = new AchievementLevels[3];
        easyCleared[0] = new AchievementLevels(10, "easyCompletedEasy");
        easyCleared[1] = new AchievementLevels(50, "easyCompletedMedium");
        easyCleared[2] = new AchievementLevels(300, "easyCompletedHard");
        var easyClear = new ZalvoraAchievement(easyCleared, Settings.EasyCompleted);
        if (!easyClear.Completed) IngameInfo.EasyCompleted += easyClear.DelegateVoid;

        AchievementLevels[] mediumCleared = new AchievementLevels[3];
        mediumCleared[0] = new AchievementLevels(10, "mediumCompletedEasy");
        mediumCleared[1] = new AchievementLevels(50, "mediumCompletedMedium");
        mediumCleared[2] = new AchievementLevels(300, "mediumCompletedHard");
        var mediumClear = new ZalvoraAchievement(mediumCleared, Settings.MediumCompleted);
        if (!mediumClear.Completed) IngameInfo.MediumCompleted += mediumClear.DelegateVoid;

        AchievementLevels[] hardCleared = new AchievementLevels[3];
        hardCleared[0] = new AchievementLevels(10, "hardCompletedEasy");
        hardCleared[1] = new AchievementLevels(50, "hardCompletedMedium");
        hardCleared[2] = new AchievementLevels(300, "hardCompletedHard");
        var hardClear = new ZalvoraAchievement(hardCleared, Settings.HardCompleted);
        if (!hardClear.Completed) IngameInfo.HardCompleted += hardClear.DelegateVoid;

        AchievementLevels[] companion = new AchievementLevels[1];
        companion[0] = new AchievementLevels(5, "activeFriends");
        var facecompanion = new ZalvoraAchievement(companion, Settings.HighestFriendNumber);
        if (!facecompanion.Completed) {
        }

        AchievementLevels[] allPointCube = new AchievementLevels[1];
        allPointCube[0] = new AchievementLevels(1, "allPointCube");
        var pointCubeCollector = new ZalvoraAchievement(allPointCube, Settings.AllPointCube);
        if (!pointCubeCollector.Completed) IngameInfo.WithoutBlockCubeAchived += pointCubeCollector.DelegateVoid;

        AchievementLevels[] doubleFail = new AchievementLevels[1];
        doubleFail[0] = new AchievementLevels(1, "doubleFail");
        var doubleFailTrigger = new ZalvoraAchievement(doubleFail, Settings.AllPointCube);
        if (!doubleFailTrigger.Completed) IngameInfo.DoubleFailAchived += doubleFailTrigger.DelegateVoid;
    }
}

/// <summary>
/// Plain data for one tier: the score to reach and the identifier reported while this tier is
/// current.
/// </summary>
public class AchievementLevels 
{
    public int TargetScore;
    public string AchievementID;

    public AchievementLevels(int targetScore, string achievementID)
    {
        TargetScore = targetScore;
        AchievementID = achievementID;
    }
}
