/*
 * On click, passes MenuManager's screen change to TargetScreen, with FallBackToMenu, to Work.Do.
 */
using System;
using Extentions;
using HoloToolkit.Persistence;
using UnityEngine;
using Object = UnityEngine.Object;

public class SwitchScreenButton : MonoBehaviour {
     public MenuScreen TargetScreen;
     public bool FallBackToMenu;
     public void OnClick() {
          Work.Do(MenuManager.Current.ChangeScreen(TargetScreen, FallBackToMenu), true);
     }
}
