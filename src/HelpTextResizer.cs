/*
 * After enabling, waits one frame and then 0.08 seconds, and raises the label to MinHeight if it
 * is shorter.
 */
using UnityEngine;
using System.Collections;

public class HelpTextResizer : MonoBehaviour 
{
    [SerializeField]
    private UILabel helpLabel;
    
    public int MinHeight;

    void OnEnable()
    {
        Work.Do(resize(), true);
    }

    IEnumerator resize()
    {
        yield return null;

        yield return Work.Delay(0.08f);

        if (this.helpLabel.height < MinHeight)
        {
            // ClampContent is set first so the label keeps the fixed MinHeight instead of resizing
            // to its text.
            this.helpLabel.overflowMethod = UILabel.Overflow.ClampContent;
            this.helpLabel.height = MinHeight;
        }
    }

}
