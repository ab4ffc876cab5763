/*
 * Each time it is enabled, shows its UITexture (alpha 1) if no IAP has been purchased and hides it
 * (alpha 0) otherwise; the check isn't repeated while it stays enabled.
 */
using MeldeNor.Advertisement;
using UnityEngine;

public class NoAdLabel : MonoBehaviour {

    void OnEnable()
    {
        if ( !AdManager.Current.CurrentConfigurations.HasPurchasedIAP )
        {
            this.gameObject.GetComponent<UITexture>().alpha = 1f;
        }
        else
        {
            this.gameObject.GetComponent<UITexture>().alpha = 0f;
        }
    }
}
