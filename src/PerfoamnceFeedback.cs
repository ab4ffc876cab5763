/*
 * Gives periodic performance feedback during the tutorial quest; outside the quest the object
 * deactivates itself. The coroutine records a percentage baseline after WaitTime, then checks
 * again every WaitTime while Control.Current.ShouldUpdate holds. In 2D mode it plays Positive if
 * the percentage held or rose since the last check and Negative otherwise, refreshing widget
 * visibility each frame during playback. Otherwise it moves the object along the track ahead of
 * the ship. The baseline is updated after each check.
 */
using UnityEngine;
using System.Collections;

public class PerfoamnceFeedback : MonoBehaviour {

    public Animation Positive, Negative;
    public UIPanel Panel;

    /// <summary>
    /// Holds -1 until PlayAnimation records the first baseline.
    /// </summary>
    public float bestPercentage = -1;
    public float WaitTime = 5;

    private Transform _transform, followTrans;
    public float zoffset = 0;
    public float XOffsetDivisor = 3;
    public float UpOffset = 2;
    private UILabel positiveLabel, negativeLabel;
    private UIWidget[] widgets;
    public float lastDistance = 0;
    public bool twoD;

    private Work _scoreAnimation;

    // Use this for initialization
    void Start()
    {
        if (Settings.Tutorial.TutorialQuest)
        {
            _transform = transform;
            followTrans = Camera.main.transform;
            positiveLabel = Positive.GetComponent<UILabel>();
            negativeLabel = Negative.GetComponent<UILabel>();
            widgets = GetComponentsInChildren<UIWidget>();
            _scoreAnimation = Work.Do(PlayAnimation(), true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The coroutine loops forever, so it is cancelled when the object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (_scoreAnimation != null)
        {
            _scoreAnimation.Cancel();
        }
    }

    private IEnumerator PlayAnimation()
    {
        yield return Work.Delay(WaitTime);

        bestPercentage = ScoreManager.Current.CurrentPercentage;        

        while (true)
        {
            yield return Work.Delay(WaitTime);

            if (Control.Current != null && Control.Current.ShouldUpdate)
            {
                if (twoD)
                {
                    // The comparison uses >=, so 80 against a baseline of 80 still plays Positive.
                    if (ScoreManager.Current.CurrentPercentage >= bestPercentage)
                    {
                        Positive.Play();
                        Utils.Printf("PERFOAMNCEFEEDBACK: Feedback title is: {0}", positiveLabel.text);
                    }

                    else
                    {
                        Negative.Play();
                        Utils.Printf("PERFOAMNCEFEEDBACK: Feedback title is: {0}", negativeLabel.text);
                    }

                    // While either animation plays, each frame makes every child widget and both
                    // labels recompute visibility and invalidates the panel. A further WaitTime
                    // pause follows.
                    while (Positive.isPlaying || Negative.isPlaying)
                    {
                        for (int i = 0; i < widgets.Length; i++)
                        {
                            widgets[i].UpdateVisibility(false, true);
                        }

                        positiveLabel.UpdateVisibility(false, true);
                        negativeLabel.UpdateVisibility(false, true);
                        Panel.Invalidate(true);
                        yield return null;
                    }

                    yield return Work.Delay(WaitTime);
                }
                else
                {
                	// The track index comes from the ship distance plus zoffset and sets the
                	// rotation; the position uses the same distance raised by UpOffset. Placement
                	// happens only once per check, not every frame.
                	lastDistance = MusicData.Current.Palya.Distance2IndexFast(Ship.Current.Distance + zoffset, 0);
                    
                    transform.rotation = MusicData.Current.Palya.Index2Rotation(lastDistance);

                    transform.position = MusicData.Current.Palya.Distance2Position(Ship.Current.Distance + zoffset, 0, UpOffset);
                }

                // The baseline is replaced only when a check actually ran.
                bestPercentage = ScoreManager.Current.CurrentPercentage;   
            }
        }
    }
}
