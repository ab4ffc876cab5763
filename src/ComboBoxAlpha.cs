/*
 * Fades a combo label and its sprite between colour sets chosen by a fill amount. UpdateAlpha
 * picks the target from threshold ranges and starts a Lerp coroutine, which runs from the current
 * colours. Coroutines share the breakcoroutine flag, so a newly started fade stops the one already
 * running.
 */
using UnityEngine;

public class ComboBoxAlpha : MonoBehaviour 
{
    [SerializeField]
    private UILabel ComboBoxLabel;
    [SerializeField]
    private UISprite ComboBoxSprite;
  
    private float lastScale;
  
    public Color32 BoxMin;
    public Color32 BoxMiddle;
    public Color32 BoxMax;
  
    public Color32 LabelMin;
    public Color32 LabelMiddle;
    public Color32 LabelMax;
  
    public Color32 Hidden;
  
    public float[] VisibleTreshold;
    public float[] Highlightedtreshold;
  
    private bool breakcoroutine;
    public static Color32 TriangleWhite = (Color32)new Color(1f, 1f, 1f, 1f);
    public static Color TriangleColored = Color.blue;
  
    private void Awake()
    {
        lastScale = transform.localScale.x;
    }
  
    public void UpdateAlpha(float fillamount)
    {
        // VisibleTreshold needs three entries and Highlightedtreshold two; ranges are tested in
        // order, so a value on a shared boundary takes the first match.
        if (fillamount >= VisibleTreshold[0] && fillamount <= VisibleTreshold[1])
        {
            StartCoroutine(Lerp(ComboBoxSprite.color, BoxMin, ComboBoxLabel.color, LabelMin, 0.5f));
        }
        else if (fillamount >= VisibleTreshold[1] && fillamount <= VisibleTreshold[2])
        {
            StartCoroutine(Lerp(ComboBoxSprite.color, BoxMiddle, ComboBoxLabel.color, LabelMiddle, 0.5f));
        }
        else if (fillamount >= Highlightedtreshold[0] && fillamount <= Highlightedtreshold[1])
        {
            StartCoroutine(Lerp(ComboBoxSprite.color, BoxMax, ComboBoxLabel.color, LabelMax, 0.5f));
        }
        else
        {
            StartCoroutine(Lerp(ComboBoxSprite.color, Hidden, ComboBoxLabel.color, Hidden, 0.5f));
        }
    }

    private System.Collections.IEnumerator Lerp(Color32 BoxFrom, Color32 BoxTo, Color32 LabelFrom, Color32 LabelTo, float duration = 0.5f)
    {
        // Raising the flag and waiting one frame lets a running fade see it and exit before this
        // one clears it.
        breakcoroutine = true;
        yield return null;
        var lerp = 0.0f;
        breakcoroutine = false;
        while (lerp < 1.0)
        {
            if (breakcoroutine)
            {
                yield break;
            }
            // With duration 0.5 at 60 fps, each step adds about 0.033, so a fade takes about 30
            // frames; Color.Lerp clamps, so an overshoot past 1 still ends on the target.
            lerp += Time.deltaTime / duration;
            ComboBoxSprite.color = Color.Lerp(BoxFrom, BoxTo, lerp);
            ComboBoxLabel.color = Color.Lerp(LabelFrom, LabelTo, lerp);
            yield return null;
        }
    }
}
