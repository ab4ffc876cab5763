/*
 * Store tab that, when selected, also switches the store scroll view to its own category.
 */
using UnityEngine;
class StoreTabButton : TabButton {

    public StoreCategory Category;
    public StoreScreen Owner{ get{ return (StoreScreen)base.Owner; } }
    public override void Select() {
        base.Select();
        Owner.ScrollView.CurrentCategory = Category;
    }



}
