using UnityEngine;

/// <summary>
/// This activates UIRect.AnchorUpdate, which corrects the Anchors of a given UIRect,
/// after waiting some amount of frames.
/// 
/// This is useful in a situation where a rather high-level UIRect is Disabled, and has many
/// children, but not as high-level as itself; during re-enabling, 4 main anchors are skipped,
/// and result in wrong positioning. Enabling Anchor after some frames and Disabling fixes
/// the problem.
/// 
/// This disables itself as well, so attaching to any of the GameObjects is fine.
/// </summary>
[ExecuteInEditMode]
public class UIRectAnchorDisabler : MonoBehaviour
{
    public UIRect Rect;
    public int FrameCount = 3;

    int elapsedFrames = 0;

    void Awake()
    {
        // Falls back to a UIRect on the same object.
        if( Rect == null )
        {
            Rect = GetComponent<UIRect>();
        }
    }

    void Update()
    {
        // Fires on the Update where elapsedFrames equals FrameCount, so a FrameCount of 3 fires on
        // the fourth Update. In edit mode it only counts and never fires.
        if( Application.isPlaying && FrameCount == elapsedFrames )
        {
            Rect.updateAnchors = UIRect.AnchorUpdate.OnEnable;
            Destroy( this );
        }

        elapsedFrames++;
    }
}
