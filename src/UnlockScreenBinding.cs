/*
 * Scene-wide access point that opens an UnlockScreen for the local user. Once items are loaded and
 * the cached local user is available, it takes the items whose UnlockLevel equals the level
 * computed from the user's XP. It shows the one with the highest Price in an instance of the
 * prefab under the first UIRoot.
 */
using UnityEngine;
using LinqHack;
using Extentions;
class UnlockScreenBinding : MonoBehaviour {

    public static UnlockScreenBinding Current;
    public UnlockScreen Prefab;

    void Awake() {
        Current = this;
    }

    void OnDestroy() {
        Current = null;
    }

    public void Create() {
        var localuser = Cache3.GetLocalUser();
        if (localuser.Status == WorkStatus.RanToCompletion) {
            Create(ProgressionData.GetLevelForXP(localuser.Result.XP));
        }
    }

    public void Create(int level) {
        if (AssetManager.Current.ItemsLoaded && Cache3.GetLocalUser().Status == WorkStatus.RanToCompletion) {
            MusiLocalUser user = Cache3.GetLocalUser().Result;
            int userLvl = ProgressionData.GetLevelForXP(user.XP);
            Item[] availableitems = AssetManager.Current.Items.Where(delegate(Item arg) {
                return arg.UnlockLevel == userLvl;
            }).ToArray();
            if (availableitems != null && availableitems.Length > 0) {
                int idx = 0;
                // Ties keep the earlier item, since only a strictly higher price replaces idx.
                for (int i = 1; i < availableitems.Length; i++) {
                    if (availableitems[i].Price > availableitems[idx].Price) idx = i;
                }
                UnlockScreen unlockScreen = Utils.InstantiateScript(Prefab, parent: UIRoot.list[0].transform);
                unlockScreen.Initialize(availableitems[idx]);
            }
        }
    }
}
