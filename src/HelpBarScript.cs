/*
 * Runs the help tab of the settings bar. On enable it waits one frame, resets the scroll view,
 * refreshes its panel and shows the labels, then hides and reshows the panel over the next two
 * frames. ShowNthElement repositions the table after a short delay and scrolls so the chosen child
 * sits at the view's origin. Start does this for the first child two frames after creation and
 * then removes UIStretch. SetAnchors switches every child widget between one-time and per-frame
 * anchoring.
 */
using System;
using UnityEngine;

public class HelpBarScript : BarScript
{
    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private UIPanel _scrollViewPanel;
    [SerializeField]
    private UITable _table;
    [SerializeField]
    private UILabel[] _labels;
    float _currentPos;
    public static HelpBarScript Current;

    private void OnEnable()
    {
        Work.Do(OnEnableE(), true);
    }
    
    System.Collections.IEnumerator OnEnableE()
    {
        // The first yield defers the reset to the frame after activation.
        yield return null;

        this._scrollView.ResetPosition();
        this._scrollViewPanel.Refresh();
        this.EnableLabels(true);

        yield return null;

        // The alpha flicker runs as its own job, one frame after the labels are shown.
        Work.Do(HackThingsRight(), true);

        yield return null;
    }

    private void EnableLabels(bool enabled)
    {
        foreach (var lbl in this._labels)
        {
            lbl.enabled = enabled;
        }
    }

    System.Collections.IEnumerator HackThingsRight()
    {
        yield return null;
        // The panel is hidden for one frame and shown again on the next.
        this._scrollViewPanel.alpha = 0;

        yield return null;
        this._scrollViewPanel.alpha = 1;
    }
    
    public void ShowNthElement(int numOfElement)
    {
        Work.Do(this._showNthElementInner(numOfElement), true);
    }

    System.Collections.IEnumerator _showNthElementInner(int numOfElement)
    {
        // Waits for _placeWidgets, so the table children are laid out before their positions are
        // read.
        yield return Work.Do(this._placeWidgets(), true);

        var table_children = this._table.GetChildList();
        if(numOfElement-1 > table_children.Count)
        {
            throw new ArgumentOutOfRangeException("numOfElement", "numOfElement is higher than the num of the children in the table");
        }
        // numOfElement is one-based, so 1 selects the first child.
        var pos = table_children[numOfElement - 1];
        var offset = pos.localPosition.y;
        // Moving the scroll view by the negated child y brings that child to the origin. A child
        // at y = -120 gives a scroll view y of 120.
        this._scrollView.transform.localPosition = new Vector3(0f, -1f * offset, 0f);
    }

    System.Collections.IEnumerator Start()
    {
        yield return null;
        yield return null;

        this.ShowNthElement(1);

        // UIStretch is removed once the first element is shown, so it no longer resizes this
        // object.
        Destroy(this.GetComponent<UIStretch>());
    }

    System.Collections.IEnumerator _placeWidgets()
    {
        // Repositioning waits 0.05 seconds of delay before the table is rebuilt.
        yield return Work.Delay(0.05f);
        this._table.Reposition();
    }

    public void EnableAnchors()
    {
        SetAnchors(true);
    }

    public void DisableAnchors()
    {
        SetAnchors(false);
    }

    void SetAnchors(bool onEnable)
    {
        var widgets = this._table.GetComponentsInChildren<UIWidget>();
        foreach (var wid in widgets)
        {
            // true gives AnchorUpdate.OnEnable, so anchors are computed when enabled. false gives
            // OnUpdate, so they are recomputed every frame.
            wid.updateAnchors = onEnable? UIWidget.AnchorUpdate.OnEnable : UIWidget.AnchorUpdate.OnUpdate;
        }
        // The panel is marked dirty, invalidated and refreshed so its widgets redraw with the new
        // anchor setting.
        this._scrollViewPanel.SetDirty();
        this._scrollViewPanel.Invalidate(true);
        this._scrollViewPanel.Refresh();
    }

    private void OnDestroy()
    {
        Current = null;
    }

    public override void OnKill(bool killed)
    {
        // Only the final kill, after SettingsButton.Kill's fade, hides the labels. The early
        // OnKill(false) call leaves them visible.
        if (killed)
        {
            EnableLabels(false);
        }
    }
}
