/*
 * Holds progression records together with an array of rewards.
 */
using UnityEngine;

class ProgressionResult
{
    public Progression[] Progressions;
    public Reward[] Rewards;
}
