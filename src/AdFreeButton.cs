/*
 * On click, finds the first store item whose Id is 63 and passes it to
 * StoreScreen.OpenOrSetRedirect; does nothing if none exists.
 */
using MeldeNor.Advertisement;
using UnityEngine;

public class AdFreeButton : MonoBehaviour
{
    public void OnClick()
    {
        foreach( Item item in AssetManager.Current.Items )
        {
            if( item.Id == 63 )
            {
                StoreScreen.OpenOrSetRedirect( item );
                break;
            }
        }
    }
}
