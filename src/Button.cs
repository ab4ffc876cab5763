/*
 * Abstract base for clickable NGUI buttons. Awake fills any unassigned sprite, label, collider and
 * localization references from this object or its children, then adds a widget collider. OnClick
 * raises the Click event unless Disabled is set.
 */
using Extentions;
using UnityEngine;
using System;

    public abstract class Button : MonoBehaviour {
        public UISprite Background;
        public UILabel Text;
        public BoxCollider Collider;
        public UILocalize LocalizationScript;
        private bool disabled;

        public event EventHandler Click;

        public bool Disabled {
            get { return disabled; }
            set { disabled = value; }
        }

        protected virtual void Awake() {
            if(Background == null) Background = GetComponentInChildren<UISprite>();
            if(Text == null) Text = GetComponentInChildren<UILabel>();
            if(Collider == null) Collider = GetComponent<BoxCollider>();
            if(LocalizationScript == null) LocalizationScript = GetComponentInChildren<UILocalize>();
            NGUITools.AddWidgetCollider(gameObject);
        }

        protected virtual void Start() {
        }

        public void OnClick() {
            if(!Disabled) {
                // Click is raised with null event args. With no subscribers the press is only
                // logged, with this button as the context object.
                if(Click != null) Click(this, null);
                else Debug.Log("The button pressed doesn't have any events attached to it", this);
            }
        }
    }
