using System;
using UnityEngine;

class RewardScreenBinding : MonoBehaviour
{
    public static RewardScreenBinding Current;

    [SerializeField]
    private RewardScreenManager Prefab;
    public Boolean HasOpenedScreen;

    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        Current = null;
    }

    public void ShowRewardsFor(Reward[] rewards)
    {
        // Only one reward screen opens at a time, and null rewards are ignored. HasOpenedScreen
        // blocks further screens while it stays true.
        if (HasOpenedScreen || rewards == null)
        {
            return;
        }
        HasOpenedScreen = true;

        var rewardPopup = Utils.InstantiateScript<RewardScreenManager>(Prefab, Vector3.zero, Quaternion.identity, "Reward Screen", UIRoot.list[0].transform, Vector3.one);
        if (movingscript.CurrentLevel == Scene.Game)
        {
            // In the game scene the screen goes under the reward camera at z 1000 so that camera
            // renders it.
            InGameRewardScreenFix.Current.EnableRewardCamera();
            rewardPopup.transform.parent = InGameRewardScreenFix.Current.RewardCamera.transform;
            rewardPopup.transform.localPosition = new Vector3(0f, 0f, 1000f);
        }
        else
        {
            rewardPopup.transform.localPosition = new Vector3(0f, 0f, 0f); //Dont apply the reward's z-position into unit level scene.
        }

        rewardPopup.OpenFor(rewards);
    }

    /// <summary>
    /// Returns true if there is any rewards from a levelup. Accepts the rewards from the menu manager.
    /// </summary>
    /// <param name="rewards"></param>
    /// <returns></returns>
    public bool IsThereLevelupReward(Reward[] rewards)
    {
        // A null array throws. An empty array returns false. Returns true at the first LevelUp
        // entry.
        for (int i = 0; i < rewards.Length; i++)
        {
            if (rewards[i].RewardFor == RewardScreenType.LevelUp)
                return true;
        }

        return false;
    }
}
