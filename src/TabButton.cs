/*
 * Tab header driven by its owning TabScreen. A click on an inactive tab first asks the owner,
 * which retires the old tab and blocks input. If accepted, the tab shows its alpha tween object,
 * plays its move tween, unblocks input when that finishes and selects itself. Selecting disables
 * the tab's own collider and plays the color tween; Kill fades the tab out and resets its tweens
 * once the fade ends.
 */
using UnityEngine;


    public class TabButton : MonoBehaviour {
        public TweenPosition MoveTween;
        public TweenAlpha AlphaTween;
        public TweenColor ColorTween;
        public BarScript Barscript;
        public TabScreen Owner;
        public void OnClick() {
       
            bool cont = true;
            // Clicking the already active tab skips the owner, as happens when TabScreen re-clicks
            // ActiveTab on open.
            if(Owner.ActiveTab != this) {
                cont = Owner.OnTabButtonPress(this);
            }
            if(cont) {
                if(AlphaTween != null)
                    AlphaTween.gameObject.SetActive(true);
                if(MoveTween != null) {
                    MoveTween.PlayForward();
                    EventDelegate.Add(MoveTween.onFinished, delegate() {
                        MenuManager.Current.BlockInput(false);
                    }, true);
                } else
                    MenuManager.Current.BlockInput(false);
                Select();
                //Enable the barscript for this tab since the noe active one is the clicked one
            }
        }

        public virtual void Deselect() {
            GetComponent<Collider>().enabled = true;
            if(ColorTween != null)
            ColorTween.PlayReverse();
        }
        public virtual void Select() {
            if(Barscript != null) Barscript.gameObject.SetActive(true);
            GetComponent<Collider>().enabled = false;
            if(ColorTween != null)
            ColorTween.PlayForward();
        }

        public void Kill() {
            if(Barscript != null)
                Barscript.OnKill(false);
            if(AlphaTween != null) {
                EventDelegate.Add(AlphaTween.onFinished, delegate() {
                    Barscript.gameObject.SetActive(false);
                    MoveTween.ResetToBeginning();
                    AlphaTween.ResetToBeginning();
                    AlphaTween.Sample(0, false);
                    Barscript.OnKill(true);
                }, true);
                
          
                AlphaTween.PlayForward();

            }
        }
    }
