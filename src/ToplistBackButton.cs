using UnityEngine;

/// <summary>
/// Adds a widget collider in Awake so NGUI delivers clicks.
/// </summary>
public class ToplistBackButton : MonoBehaviour
{
    void Awake()
    {
        NGUITools.AddWidgetCollider(gameObject);
    }

    public void OnClick()
    {
        //if Immediate back button clicked, container already tweens it's widgets
        if (!ToplistContainer.Current.CollidersLocked)
        {
            PlayAudio.Current.Play(Sound.ClickSound);
            Work.Do(MenuManager.Current.ChangeScreen(MenuManager.Current.PreviousScreen, true), true);
        }
    }
}
