/*
 * Acts as the settings button. A click opens the settings through SettingsBinding unless the main
 * menu reports another menu already open. Each time the scale animation finishes, Utils.Play is
 * called on it again with fixed flags.
 */
using UnityEngine;

public class SettingsOpen : MonoBehaviour
{
    [SerializeField]
    private SettingsBinding Binder;
    public TweenScale ScaleAnimation;

    private void OnClick()
    {
        if (!MainMenu.Current.rota.AMenuIsOpened)
        {
            Binder.Open();
        }
    }

    // Use this for initialization
	void Start() {
        EventDelegate.Add(ScaleAnimation.onFinished,new EventDelegate.Callback(ResetScaleAnimation));
	}

    void Megbok()
    {
        ScaleAnimation.ResetToBeginning();
        ScaleAnimation.PlayForward();
    }

    void ResetScaleAnimation()
    {
        Utils.Play(ScaleAnimation,false,true);
    }

}
