using UnityEngine;

/// <summary>
/// This class is used for modifying a bunch of UILocalizes at once.
/// Usually, disabling a UILocalize disables 2 NGUI components (UILabel and UILocalize.)
/// But since Relog uses Popup system, most of UILabels it uses, doesn't stay. It instantiates and destroys.
/// Continuously disabling a bunch of UILocalize classes, each of which disables a UILabel, can slow down the game.
/// Relog has many scrollview-like UILabel groups, which isn't present on the game before, so there can be many
/// UILabel/UILocalize pairs enabled at the same time. This class is just a workaround until something generic
/// comes out of NGUI v3.
/// </summary>
class UILocalizeDisabler : MonoBehaviour
{
    public UILocalize target;

    byte frameCount = 0;

    /// <summary>
    /// The first Update only counts. The second disables target and removes this component, so
    /// target stays enabled for one frame after this starts.
    /// </summary>
    void Update()
    {
        if( frameCount == 0 )
        {
            frameCount++;
        }
        else
        {
            target.enabled = false;
            Destroy( this );
        }
    }
}
