/*
 * Editor helper: ticking DoIt sets the alpha of each active widget on this object and its children
 * to 1 or 0, following ToVisible, on the next Update and then unticks itself. ExecuteInEditMode
 * lets this run outside play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WidgetAlpha : MonoBehaviour
{
    [SerializeField]
    private bool ToVisible;

    [SerializeField]
    private bool DoIt;

    private void Update()
    {
        if (DoIt)
        {
            DoIt = false;
            var wids = GetComponentsInChildren<UIWidget>();
            foreach (var wid in wids)
            {
                wid.alpha = ToVisible ? 1 : 0;
            }
        }
    }
}
