/*
 * Screen with a set of TabButtons and a highlight that springs to the active tab. Opening
 * re-clicks ActiveTab and snaps the highlight to it. Closing deselects and kills it, then resets
 * ActiveTab to the first button. OnTabButtonPress is the owner callback a TabButton uses when
 * another tab is clicked: it retires the old tab, moves the highlight and blocks menu input until
 * the new tab's move tween ends.
 */
using System;
using Extentions;
using UnityEngine;
using Object = UnityEngine.Object;

    public class TabScreen : TweenAnimatedScreen {
        public TabButton[] Buttons;
        public BoxCollider LeftPanelCollider;
        public BoxCollider RightPanelCollider;
        public SpringPosition HighlightSpring; 
        public TabButton ActiveTab;

        public void SetActiveTabByIndex(int index) {
            ActiveTab = Buttons[index];
        }

        public void ActivateTabByIndex(int index) {
            Buttons[index].OnClick();
        }

        protected override void HandleOpen() {
            base.HandleOpen();
            ActiveTab.OnClick();
            HighlightSpring.transform.localPosition = new Vector3(0, ActiveTab.transform.localPosition.y);
        }

        protected override void HandleClose() {
            base.HandleClose();
            ActiveTab.Deselect();
            ActiveTab.Kill();
            SetActiveTabByIndex(0);
        }


        public virtual bool OnTabButtonPress(TabButton pressedButton) {
            ActiveTab.Kill();
            ActiveTab.Deselect();
            ActiveTab = pressedButton;
            Utils.Play(HighlightSpring, new Vector3(0f, pressedButton.transform.localPosition.y, 0f));
            MenuManager.Current.BlockInput(true);
            return true;
        }

        /// <summary>
        /// Sets the chosen panel colliders to Block. Any type other than Left or Right sets both.
        /// </summary>
        public void BlockInput(bool Block, BlockType type = BlockType.Both) {
            switch (type) {
                case BlockType.Left:
                    LeftPanelCollider.enabled = Block;
                    break;
                case BlockType.Right:
                    RightPanelCollider.enabled = Block;
                    break;
                case BlockType.Both:
                default:
                    RightPanelCollider.enabled = Block;
                    LeftPanelCollider.enabled = Block;
                    break;
            }

        }
    }
