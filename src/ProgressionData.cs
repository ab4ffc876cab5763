/// <summary>
/// Holds the cumulative XP threshold per level, computed once in the static constructor, and nine
/// medal sprite names with matching localization keys. GetLevelForXP searches the threshold table,
/// and GetMedalForScore maps a score ratio to a medal index 0–8 that indexes both name arrays.
/// </summary>
internal static class ProgressionData
{
    /// <summary>
    /// 26 entries, so levels run 0–25.
    /// </summary>
    private static int[] _xpForLevels = new int[26];
    public static readonly string[] MedalSpriteNames;
    public static readonly string[] MedalSpriteNamesKey;

    static ProgressionData()
    {
        MedalSpriteNames = new[]
        {
            "Érem bronz",
            "Érem ezüst",
            "Érem arany",
            "Platina",
            "Smaragd",
            "Gyémánt kék",
            "Obszidián",
            "Rubin",
            "Gyémánt piros"
        };

        MedalSpriteNamesKey = new[]
                                  {
                                      "*Bronze*",
                                      "*Silver*",
                                      "*Gold*",
                                      "*Platinum*",
                                      "*Emerald*",
                                      "*Diamond*",
                                      "*Obsidian*",
                                      "*Ruby*",
                                      "*GrandMaster*"
                                  };

        _xpForLevels[0] = 0;
        int xpPerLevel = 500;
        int xpChange = 500;
        int previousXp = 0;

        int totalXp = 0;
        for (int i = 1; i < _xpForLevels.Length; i++)
        {
            // Each level's cost grows by the truncated value of 500*(1.1*i). Level 1 costs 1050
            // and level 2 costs 2150, giving thresholds 0, 1050, 3200.
            xpPerLevel += (int)(xpChange * (i / 10f + i));

            totalXp += xpPerLevel;
            _xpForLevels[i] = totalXp;
        }
    }

    public static int[] XPForLevels
    {
        get { return _xpForLevels; }
    }

    public static int GetLevelForXP(int xp)
    {
        int level = 0;

        // Steps past every threshold not above xp, capped at the last index. xp 0 gives 1, 1050 to
        // 3199 give 2, and negative xp gives 0.
        while (_xpForLevels[level] <= xp && level < _xpForLevels.Length - 1)
        {
            level++;
        }

        return level;
    }

    public static int GetMedalForScore(int maxScore, int value)
    {
        // A maxScore of 0 with a positive value gives infinity and medal 8.
        float percentage = value/(float)maxScore;
        return GetMedalForScorePercentage(percentage);
    }

    /// <summary>
    /// Same band edges as IngameInfo.Rating; for example, 0.4 returns 3.
    /// </summary>
    public static int GetMedalForScorePercentage(float percentage)
    {
        if (percentage < 0.1f)
        {
            return 0;
        }
        if (percentage < 0.2f)
        {
            return 1;
        }
        if (percentage < 0.3f)
        {
            return 2;
        }
        if (percentage < 0.5f)
        {
            return 3;
        }
        if (percentage < 0.6f)
        {
            return 4;
        }
        if (percentage < 0.7f)
        {
            return 5;
        }
        if (percentage < 0.85f)
        {
            return 6;
        }
        if (percentage < 0.95f)
        {
            return 7;
        }

        return 8;
    }
}
