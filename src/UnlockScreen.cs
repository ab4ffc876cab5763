/*
 * Window for a newly unlocked item. Initialize runs a coroutine through Work.Do that places the
 * window in the menu, or in other scenes under the reward camera. The coroutine then fades the
 * window in and spawns the item's store model in the container. Closing hides the model, fades out
 * and destroys the window when the fade ends. In the menu scene, menu input is blocked during each
 * fade.
 */
using UnityEngine;
using System.Collections;
using Extentions;
using LinqHack;
class UnlockScreen : MonoBehaviour {
    public GameObject ItemContainer;
    public UILabel ItemNameLabel;
    public TweenAlpha Fader;
    public GameObject ModelContainer;

    public void Initialize(Item item) {
        Work.Do(InitE(item), true);
    }

    IEnumerator InitE(Item item) {
        
        if (movingscript.CurrentLevel == Scene.Menu) {
            MenuManager.Current.BlockInput(true);
            EventDelegate.Add(Fader.onFinished, delegate() {
                MenuManager.Current.BlockInput(false);
            });
            transform.localPosition = Vector3.zero;
        } else {
            InGameRewardScreenFix.Current.EnableRewardCamera();
            GetComponentInChildren<GoFullScreen>().CameraToUse = InGameRewardScreenFix.Current.RewardCamera;
            transform.parent = InGameRewardScreenFix.Current.RewardCamera.transform;
            // Placed 1000 units along the reward camera's local z axis, which is its viewing
            // direction.
            transform.localPosition = new Vector3(0, 0, 1000);
        }
        Fader.Play(true);
        GameObject model = Instantiate(item.StorePrefab) as GameObject;
        model.transform.parent = ItemContainer.transform;
        model.transform.rotation = Quaternion.identity;
        model.transform.localPosition = Vector3.zero;
        model.transform.localScale = Vector3.one;
        // The model's layer is set recursively one frame after it is instantiated.
        yield return null;
        Utils.SetLayerRecursively(model, 5);
        transform.localScale = Vector3.one;
        ItemNameLabel.text = item.Name;
        yield break;
    }
    public void CloseButtonClicked() {
        if (movingscript.CurrentLevel == Scene.Menu) {
            MenuManager.Current.BlockInput(true);
            EventDelegate.Add(Fader.onFinished, delegate() {
                MenuManager.Current.BlockInput(false);
            });
        }
        ModelContainer.SetActive(false);
        // Added as a one-shot callback, so the window is destroyed only after the fade-out
        // finishes.
        EventDelegate.Add(Fader.onFinished, OnWindowClosed, true);
        Fader.Play(false);
    }
    void OnWindowClosed() {
        if (movingscript.CurrentLevel == Scene.Menu) {
            MenuManager.Current.BlockInput(false);
        }
        Destroy(gameObject);
    }
}
