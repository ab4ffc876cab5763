/*
 * Button base with a selected state shown by LerpTween. Select and Deselect play the tween forward
 * or back only when the condition holds and the tween is not already running. Each returns whether
 * it played.
 */
using UnityEngine;

    public abstract class LerpableButton : Button {

        public UITweener LerpTween;
        protected LerpableButton() : base() {
        }

        public virtual void Lerp(bool forward, bool instantly) {
            Utils.Play(LerpTween, forward, instantly);
        }
        protected override void Awake() {
            base.Awake();
        }

        public virtual bool Select(bool condition = true) {
            if(!LerpTween.enabled && condition) { Lerp(true, false); return true; }
            return false;
        }

        public virtual bool Deselect(bool condition = true) {
            if(!LerpTween.enabled && condition) { Lerp(false, false); return true; }
            return false;
        }
    }
