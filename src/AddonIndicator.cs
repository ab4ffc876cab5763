/*
 * Publishes the latest awakened instance through Current and draws a fill level on FirstLine,
 * tinted white when available and red otherwise.
 */
using UnityEngine;

public class AddonIndicator : MonoBehaviour
{
    public static AddonIndicator Current;

    public AmmoChargeRepresentation AmmoIndicator;
    public UISprite FirstLine;
    public UISprite SecondLine;

    void Awake()
    {
        Current = this;
    }

    void OnDestroy()
    {
        Current = null;
    }

    public void SetFill( float value,bool isAvailable )
    {
        if( isAvailable == true )
            FirstLine.color = Color.white;
        else
            FirstLine.color = Color.red;
        FirstLine.fillAmount = value;
    }
}
