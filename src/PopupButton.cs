/*
 * A popup button that, when clicked, closes its parent popup with its localization key as the
 * result.
 */
using System;
using UnityEngine;

class PopupButton : Button
{
    private Popup parentPopup; //This indicates which popup this button is court of

    public Popup ParentPopup { get { return this.parentPopup; } set { this.parentPopup = value; } }

    //Bindings
    protected override void Awake()
    {
        base.Awake();

        this.Click += this.ClickHandler;
    }

    protected override void Start()
    {
        base.Start();
            
        if (this.ParentPopup == null)
        {
            // Falls back to the most recently awakened popup when no parent was assigned.
            this.ParentPopup = Popup.Current;
        }

        Utils.Assert(this.ParentPopup != null, "Please set field \"p\" for this script");
    }

    protected virtual void ClickHandler(object sender, EventArgs e)
    {
        // The key becomes the popup's close key and the Work job's result.
        this.ParentPopup.ButtonClicked(this.LocalizationScript.key);
    }
}
