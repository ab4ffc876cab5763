/*
 * Base for tutorial overlays: Animate activates the panel, fades its UIPanel alpha from 0 to 1,
 * waits for the subclass's CompleteCondition, fades back to 0 and deactivates it. Subclasses only
 * override CompleteCondition.
 */
using System.Collections;
using UnityEngine;

public class TutorialInputPanel : MonoBehaviour
{
    private UIPanel selfPanel;
    void Start()
    {
        // Caches the panel that AnimatePanel fades, and hides the overlay until Animate activates
        // it.
        selfPanel = GetComponent<UIPanel>();
        gameObject.SetActive( false );
    }

    public IEnumerator Animate( float Speed )
    {
        gameObject.SetActive( true );

        Work fadeInWork = Work.Do( AnimatePanel( 0f, 1f, Speed ) );
        yield return fadeInWork;

        Work conditionWork = Work.Do( CompleteCondition() );
        yield return conditionWork;

        Work fadeOutWork = Work.Do( AnimatePanel( 1f, 0f, Speed ) );
        yield return fadeOutWork;

        gameObject.SetActive( false );

        yield break;
    }

    protected virtual IEnumerator CompleteCondition()
    {
        // The base condition is met at once, so a plain panel fades in and straight back out.
        yield break;
    }

    IEnumerator AnimatePanel( float from, float to, float speed )
    {
        float lerpValue = 0f;
        // lerpValue grows by deltaTime*speed each frame and Lerp clamps above 1, so the last frame
        // sets alpha to 'to'; with speed 2 a fade lasts about 0.5 s, and speed 0 never ends.
        while ( lerpValue <= 1f )
        {
            lerpValue += Time.deltaTime * speed;
            selfPanel.alpha = Mathf.Lerp( from, to, lerpValue );
            yield return null;
        }
    }
}
