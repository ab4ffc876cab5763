using UnityEngine;

/// <summary>
/// Script for a button that starts game.
/// Modified for the Launch game scene in demo verison.
/// (clicking starts animation)
/// </summary>
class SelectSongButton : MonoBehaviour
{
    public TweenScale ScaleAnimation;

    public PickerManager _picker
    {
        get { return PickerManager.Current; }
    }

    private void Awake()
    {
        // Not one-shot: ResetScaleAnimation runs every time the scale tween finishes.
        EventDelegate.Add(ScaleAnimation.onFinished, this.ResetScaleAnimation);
    }

    // Hopefully release reference for analyzer threds so that we can
    // stop the analyzer on quit.
    private void OnDestroy()
    {
        // Clears the static MusicAnalyzer reference when this button is destroyed.
        MusicAnalyzer.Current = null;
    }

    private void OnClick()
    {
        // Taps are ignored while a popup or menu has set AMenuIsOpened.
        if (!MainMenu.Current.rota.AMenuIsOpened)
        {
            Megbok();
        }
    }

    private void Megbok()
    {
        //Play animation here
        ScaleAnimation.ResetToBeginning();
        ScaleAnimation.Play(true);
    }

    private void ResetScaleAnimation()
    {
        Utils.Play(ScaleAnimation, false, true);
    }
}
