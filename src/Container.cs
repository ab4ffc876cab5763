/*
 * A pooled, virtualized list view for NGUI. A fixed set of RowScript instances, sized to the
 * visible rows plus a buffer, is reused to show any number of CurrentList items inside a
 * UIScrollView. Assigning CurrentList, or a change event from an observable list, calls Fill. Fill
 * sizes the pool, binds the first items, sizes the placeholder that gives the scroll view its
 * extent and resets the panel. Each Update compares the scroll position with the last frame, and
 * ManagePool decides from the Offset thresholds whether Recycle should rebind the rows. Row clicks
 * come back through ElementClicked and the RowClicked event.
 */
using LinqHack;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using HoloToolkit.Persistence;
using Extentions;
using UnityEngine;


/// <summary>
/// Event data carrying the list item of the clicked row.
/// </summary>
public class RowScriptClickedEventArgs : EventArgs {

    public object SelectedElement;

    public RowScriptClickedEventArgs(object element) {
        this.SelectedElement = element;
    }

}
class Container : MonoBehaviour {

    public event EventHandler<RowScriptClickedEventArgs> RowClicked;
    
    #region ATTRIBUTES
    [SerializeField]
    protected RowScript Prefab;
    private bool _colliderslocked;
    public UIGrid Grid;
    [SerializeField]
    protected UIScrollView ScrollView;
    /// <summary>
    /// Two scroll thresholds: ManagePool recycles when the position drops below Offset[0] or rises
    /// above Offset[1].
    /// </summary>
    [SerializeField]
    protected float [] Offset;
    /// <summary>
    /// Extra pooled rows beyond MaxVisibleRows. Start forces it to a nonnegative even number, so
    /// half of it can be split around the view.
    /// </summary>
    public int BufferSize = 6;
    [SerializeField]
    protected RowScript[] _Rows;
    public object SelectedItem;
    [SerializeField]
    protected SearchBoxScript SearchBox;
    [SerializeField]
    protected Container.ContainerStyle GridStyle;
    public TweenAlpha[] Panels;
    public Clipper PanelClipper;
    [SerializeField]
    protected UnityEngine.Vector3 defaultPanelPosition = UnityEngine.Vector3.zero;
    [SerializeField]
    protected UnityEngine.Vector4 defaultClipRange = UnityEngine.Vector4.zero;
    [SerializeField]
    protected UnityEngine.Vector3 RowsOffset = UnityEngine.Vector3.zero;
    public UIWidget PlaceHolder;
    /// <summary>
    /// Scroll view position from the previous frame, used by Update to detect movement.
    /// </summary>
    protected float LastY;
    protected float LastX;
    public TweenPosition SpringToTopTween;
    public bool IsSearched;
    protected System.Collections.IList _currentList;

    #endregion
    #region PROPERTIES
    public bool CollidersLocked {
        get { return _colliderslocked; }
        set { _colliderslocked = value; }
    }

    public RowScript[] Rows {
        get { return _Rows; }
        set { _Rows = value; }
    }

    /// <summary>
    /// Cells that fit in the panel's base clip region, rounded up. For example, a clip 500 high
    /// with cells 120 high gives 5. Any style other than Horizontal uses the vertical formula.
    /// </summary>
    public virtual int MaxVisibleRows {
        get {
            switch (GridStyle) {
                case ContainerStyle.Vertical:
                    return UnityEngine.Mathf.CeilToInt(ScrollView.panel.baseClipRegion.w / Grid.cellHeight);
                case ContainerStyle.Horizontal:
                    return UnityEngine.Mathf.CeilToInt(ScrollView.panel.baseClipRegion.z / Grid.cellWidth);
                default:
                    goto case ContainerStyle.Vertical;
            }
        }
    }
    /// <summary>
    /// Pool size. For example, 5 visible rows and BufferSize 6 give 11 rows.
    /// </summary>
    public int RowsLength { get { return MaxVisibleRows + BufferSize; } }
    /// <summary>
    /// Item index at the top of the view: how many whole cells the scroll view has moved, clamped
    /// at 0. For example, y 250 with cellHeight 100 gives 2. A search box inside the grid adds one
    /// when vertical and subtracts one when horizontal.
    /// </summary>
    public int TopRowIndexInCurrentlist {
        get {
            int result = 0;
            switch (GridStyle) {
                case ContainerStyle.Horizontal:
                    result = UnityEngine.Mathf.FloorToInt((ScrollView.transform.localPosition.x / Grid.cellWidth));
                    if (SearchBox != null && SearchBox.InsideGrid) {
                        result--;
                    }
                    break;
                case ContainerStyle.Vertical:
                    result = UnityEngine.Mathf.FloorToInt((ScrollView.transform.localPosition.y / Grid.cellHeight));
                    if (SearchBox != null && SearchBox.InsideGrid) {
                        result++;
                    }
                    break;
                default:
                    XCode.NSLog("Wrong Gridstyle set.");
                    break;
            }
            result = result < 0 ? 0 : result;
            return result;
        }
    }
    /// <summary>
    /// Top index plus the visible row count, clamped at 0. In horizontal mode any search box,
    /// inside the grid or not, subtracts one.
    /// </summary>
    public int BottomRowIndex {
        get {
            int result = 0;
            switch (GridStyle) {
                case ContainerStyle.Horizontal:
                    result = MaxVisibleRows + TopRowIndexInCurrentlist;
                    if (SearchBox != null) {
                        result--;
                    }
                    break;
                case ContainerStyle.Vertical:
                    result = MaxVisibleRows + TopRowIndexInCurrentlist;
                    break;
                default:
                    XCode.NSLog("Wrong Gridstyle set.");
                    break;
            }
            result = result < 0 ? 0 : result;
            return result;
        }
    }
    /// <summary>
    /// Moves the change subscription from the old list to the new one when either implements
    /// INotifyCollectionChanged, so only the current list can trigger Fill. It then refills
    /// immediately.
    /// </summary>
    public System.Collections.IList CurrentList {
        get { return _currentList; }
        set {
            var old = _currentList as INotifyCollectionChanged;
            if (old != null)
                old.CollectionChanged -= HandleCollectionChanged;
            var notifier = value as INotifyCollectionChanged;
            if (notifier != null) 
                notifier.CollectionChanged += HandleCollectionChanged;
            _currentList = value;
            Fill();
 
        }
    }

    void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
        Fill();
    }

    /// <summary>
    /// Step between consecutive cells along the scroll axis: (0, cellHeight) when vertical,
    /// otherwise (cellWidth, 0).
    /// </summary>
    public UnityEngine.Vector3 GetGridDistance() {
        return GridStyle == ContainerStyle.Vertical ? new UnityEngine.Vector3(0, Grid.cellHeight) : new UnityEngine.Vector3(Grid.cellWidth, 0);
    }
    /// <summary>
    /// One cell of vertical space for a search box placed inside a vertical grid, and zero in every
    /// other case.
    /// </summary>
    protected UnityEngine.Vector3 SearchboxOffset {
        get {
            if(GridStyle == ContainerStyle.Vertical && SearchBox != null && SearchBox.InsideGrid) {
                return new UnityEngine.Vector3(0, Grid.cellHeight);
            }
            return UnityEngine.Vector3.zero;
        }
    }
    #endregion
    #region UNITY
    /// <summary>
    /// Normalizes BufferSize and captures the default clip range and panel position. Each default
    /// is captured only if still zero, so zero counts as unset.
    /// </summary>
    protected virtual void Start () {
        if (BufferSize % 2 != 0 || BufferSize < 0) {
            // An odd or negative value is rounded to a multiple of 2 by MathUtils, then made
            // nonnegative with Abs.
            BufferSize = BufferSize == 0 ? 2 : UnityEngine.Mathf.Abs(MathUtils.RoundToNearestMultiple(BufferSize, 2));
            UnityEngine.Debug.LogWarning("BufferSize must be a nonnegative even number! Changing to: " + BufferSize);
        }


        if(SearchBox != null && SearchBox.InsideGrid) {
            // Shifts the rows one cell along the axis so the search box keeps the first slot.
            // Recycle and the placeholder size both add RowsOffset.
            RowsOffset += GetGridDistance();
        }
        // Ensures ManagePool, Recycle and _ResetPanelPosition can index Offset[0] and Offset[1].
        if (Offset == null) Offset = new float[2];

        // Clipper.Clip both applies and returns a clip range, so with a clipper present this line
        // also sets the panel's clip.
        if(defaultClipRange == UnityEngine.Vector4.zero)
            defaultClipRange = PanelClipper == null ? ScrollView.panel.finalClipRegion : PanelClipper.Clip();

        if(defaultPanelPosition == UnityEngine.Vector3.zero)
            defaultPanelPosition = ScrollView.panel.transform.localPosition;

    }

    public void Refresh()
    {
        Fill();
    }

    /// <summary>
    /// Rebinds the rows from the start of CurrentList. The pool is built only on the first call
    /// that finds Rows null or empty, and is reused afterwards; a later change in RowsLength does
    /// not resize it.
    /// </summary>
    protected virtual void Fill() {
        int rowCount;
        // rowCount -1 marks a null or empty list. The scroll view is switched to custom movement
        // with a zero vector, and every pooled row is hidden below.
        if (_currentList == null || _currentList.Count == 0) {
            rowCount = -1;
            ScrollView.movement = UIScrollView.Movement.Custom;
            ScrollView.customMovement = UnityEngine.Vector2.zero;

        } else {
            // Axis scrolling is enabled only when the items outnumber the visible rows; otherwise
            // the movement mode is not changed here.
            if (_currentList.Count > MaxVisibleRows) {
                ScrollView.movement = GridStyle == ContainerStyle.Horizontal ? UIScrollView.Movement.Horizontal : UIScrollView.Movement.Vertical;
            }
            // Active rows are the item count capped at the pool size. For example, 3 items in an
            // 11-row pool activate 3.
            rowCount = _currentList.Count < RowsLength ? _currentList.Count : RowsLength;
        }
        if (Rows == null || Rows.Length == 0) {
            Rows = new RowScript[RowsLength];
            for (int row = 0; row < Rows.Length; row++) {
                Rows[row] = CreateOrGetRow();
                Rows[row].gameObject.SetActive(true);
            }
        }
        // Rows past rowCount are deactivated; with rowCount -1 that is every row.
        for (int i = 0; i < Rows.Length; i++) {
            Rows[i].gameObject.SetActive(i < rowCount);
        }
        if (rowCount == -1) {
            _PreparePlaceHolder(); _ResetPanelPosition();
            return;
        }
        // Binds items 0 to main-1 to the rows of the same index at their stacked positions, and
        // names each row by its index.
        int main = UnityEngine.Mathf.Min(Rows.Length, CurrentList.Count);
        for (int row = 0; row < main; row++) {
            Rows[row].name = row.ToString();
            SetRow(row, row, GetPositionForIndex(row));
        }
        _PreparePlaceHolder();
        _ResetPanelPosition();
        ManageSpringTop();
    }

    /// <summary>
    /// Instantiates the prefab as a child of the grid with unit local scale. It is virtual, so
    /// subclasses can supply rows another way.
    /// </summary>
    protected virtual RowScript CreateOrGetRow() {
        UnityEngine.Transform localparent = Grid.transform;
        UnityEngine.Vector3 localscale = UnityEngine.Vector3.one;
        return Utils.InstantiateScript(Prefab, default(UnityEngine.Vector3), default(UnityEngine.Quaternion), null, localparent, localscale);
    }

    protected virtual void _RepositionGridElements() {
        for (int i = 0; i < Rows.Length; i++) {
            Rows[i].transform.localPosition = GetPositionForIndex(i);
        }
    }
    /// <summary>
    /// Slot position: each index steps one cell down when vertical or left when horizontal, minus
    /// the search box offset. Example: vertical, cellHeight 100, search box in the grid, index 2
    /// gives (0, -200) - (0, 100) = (0, -300).
    /// </summary>
    protected virtual UnityEngine.Vector3 GetPositionForIndex(int index) {
        UnityEngine.Vector3 cached = SearchBox != null && SearchBox.InsideGrid ? SearchboxOffset : UnityEngine.Vector3.zero;
        return (index * -1 * GetGridDistance()) - cached;
    }

	/// <summary>
	/// The placeholder spans every item plus RowsOffset, so the scroll view can travel the whole
	/// list while only the pooled rows exist. An empty list still reserves one cell. Example: 20
	/// items, cellHeight 100 and RowsOffset.y 100 give height 2100.
	/// </summary>
	protected virtual void _PreparePlaceHolder() {
        int count = (CurrentList == null || CurrentList.Count == 0) ? 1 : CurrentList.Count;
		if (GridStyle == ContainerStyle.Vertical){
			PlaceHolder.height = (int) (count * Grid.cellHeight + RowsOffset.y);
        } else {
            PlaceHolder.width = (int) (count * Grid.cellWidth + RowsOffset.x);
		}
    }

    /// <summary>
    /// Returns the scroll view to its default position and sets both thresholds half a buffer ahead
    /// of it. For example, default y 0, cellHeight 100 and BufferSize 6 give Offset 300 and 300.
    /// LastX and LastY are reset, so the next Update sees no movement.
    /// </summary>
    protected void _ResetPanelPosition() {
        ScrollView.transform.localPosition = defaultPanelPosition;
        ScrollView.ResetPosition();
            if (GridStyle == ContainerStyle.Vertical) {
                Offset[0] = defaultPanelPosition.y + Grid.cellHeight*(BufferSize/2);
            } else {
                Offset[0] = defaultPanelPosition.x + Grid.cellWidth*(BufferSize/2);
            }
            Offset[1] = Offset[0];
        
        LastY = ScrollView.transform.localPosition.y;
        LastX = ScrollView.transform.localPosition.x;
    }
    /// <summary>
    /// Row recycling and the spring check run only when the position has changed; the position is
    /// then stored for the next frame.
    /// </summary>
    protected virtual void Update () {
        UnityEngine.Vector2 delta = new UnityEngine.Vector2(ScrollView.transform.localPosition.x - LastX, ScrollView.transform.localPosition.y - LastY);
        if (delta != UnityEngine.Vector2.zero) {
            ManagePool(delta);
            ManageSpringTop();
        }
        LastY = ScrollView.transform.localPosition.y;
        LastX = ScrollView.transform.localPosition.x;
    }
    /// <summary>
    /// Plays SpringToTopTween forward once the view has scrolled beyond one cell, and in reverse
    /// otherwise. It does nothing unless both a search box and the tween exist.
    /// </summary>
    protected void ManageSpringTop () {
        if(SearchBox == null || SpringToTopTween == null) {
            return;
        }
        float posToCompare = 0;
        float limit = 0;

        switch (GridStyle) {
            case ContainerStyle.Vertical:
                posToCompare = ScrollView.transform.localPosition.y;
                limit = GetGridDistance().y;
                break;
            case ContainerStyle.Horizontal:
                posToCompare = ScrollView.transform.localPosition.x;
                limit = GetGridDistance().x;
                break;
        }
        SpringToTopTween.Play(posToCompare > limit);
    }
    #endregion

    /// <summary>
    /// Records the selection and raises RowClicked. Without subscribers, SelectedItem is left
    /// unchanged.
    /// </summary>
    public virtual void ElementClicked(object element) {
        if (RowClicked != null) {
            SelectedItem = element;
            RowClicked(this, new RowScriptClickedEventArgs(element));
        }
    }

    /// <summary>
    /// Returns true only when Recycle was called. Nothing is done at or beyond either end of the
    /// scrollable range.
    /// </summary>
    protected virtual bool ManagePool (UnityEngine.Vector2 delta) {
        if (CurrentList == null) {
            return false;
        }
        UnityEngine.Vector3 currentPosition = ScrollView.transform.localPosition;
        if (GridStyle == ContainerStyle.Horizontal) {
            if (currentPosition.x <= 0 || currentPosition.x >= Grid.cellWidth * CurrentList.Count) {
                return false;
            }
        } else if (GridStyle == ContainerStyle.Vertical) {
            if (currentPosition.y <= 0 || currentPosition.y >= Grid.cellHeight * CurrentList.Count) {
                return false;
            }
            // Moving forward past the upper threshold: the count is the number of cells beyond it,
            // rounded up. For example, y 450 with Offset[1] 300 and cellHeight 100 gives 2.
            if (delta.y > 0 && currentPosition.y > Offset[1]) { 
                int num = UnityEngine.Mathf.CeilToInt((currentPosition.y - Offset[1]) / Grid.cellHeight);
                Recycle(num);
                return true;
            } else if (delta.y < 0 && currentPosition.y < Offset[0]) {
                // Moving back below the lower threshold: the count is the cells below it, rounded
                // up, the same way.
                int num = UnityEngine.Mathf.CeilToInt((Offset[0] - currentPosition.y) / Grid.cellHeight);
                Recycle(num);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Rebinds the whole pool to a contiguous run of items around the current top index, then moves
    /// the threshold window. A positive count starts half a buffer above the top and fills forward.
    /// A negative count ends half a buffer past the bottom and fills backward. Zero does nothing.
    /// </summary>
    protected void Recycle(int count) {
        if (count == 0) {
            return;
        }
        int topCurrentIndex = TopRowIndexInCurrentlist;
        var offset = GetGridDistance();
        float distance = GridStyle == ContainerStyle.Vertical ? Grid.cellHeight : Grid.cellWidth;
        if (count > 0) {
            // The start index is clamped to the list, then pulled back so the run does not pass
            // the last item. Example: top 10, BufferSize 6 and 11 rows give 7 to 17 with 40 items;
            // with 12 items the start moves back to 1, ending at item 11.
            int clampedtoIndex = UnityEngine.Mathf.Clamp(topCurrentIndex - BufferSize / 2, 0, CurrentList.Count - 1);
            if (clampedtoIndex + Rows.Length - 1 > CurrentList.Count - 1)
                clampedtoIndex = CurrentList.Count - 1 - Rows.Length + 1;
            // Each position is the item index times the cell step plus RowsOffset, negated, so a
            // row sits at its item's place along the placeholder.
            UnityEngine.Vector3 init = clampedtoIndex * offset;
            init += RowsOffset;
            for (int i = 0; i < Rows.Length; i++) {
                // Only indices inside the list are bound; rows for which the check fails keep
                // their current content.
                if (clampedtoIndex < CurrentList.Count && clampedtoIndex > -1) {
                    SetRow(i, clampedtoIndex, -init);
                    init += offset;
                    clampedtoIndex++;
                }
            }

        } else {
            // Backward case: the run ends half a buffer past BottomRowIndex, clamped to the last
            // item, and fills from the last slot back.
            int clampedtoIndex = UnityEngine.Mathf.Clamp(BottomRowIndex + BufferSize / 2, 0, CurrentList.Count - 1);
            UnityEngine.Vector3 init = clampedtoIndex * offset;
            init += RowsOffset;
            for (int i = Rows.Length - 1; i >= 0; i--) {
                if (clampedtoIndex > -1) {
                    SetRow(i, clampedtoIndex, -init);
                    init -= offset;
                    clampedtoIndex--;
                }
            }
        }

        // The new window is built from the top index read before rebinding. Example: top 10 and
        // cellHeight 100 give Offset 900 and 1000.
        Offset[0] = (topCurrentIndex - 1) * distance;
        Offset[1] = Offset[0] + distance;
    }
    /// <summary>
    /// Binds an item and its list index to a pooled row, moves the row, then refreshes anchored
    /// child widgets so their anchors follow the new position.
    /// </summary>
    protected virtual void SetRow(int Rowindex, int ListIndex, UnityEngine.Vector3 Position) {
        Rows[Rowindex].SetProps(CurrentList[ListIndex], this, ListIndex);
        Rows[Rowindex].transform.localPosition = Position;
        UIRect[] rects = Rows[Rowindex].GetComponentsInChildren<UIRect>();
        foreach (UIRect rect in rects) {
            if (rect.isAnchored) {
                rect.Update();
                rect.ResetAnchors();
                rect.UpdateAnchors();
            }

        }
    }

    /// <summary>
    /// Scroll axis of the grid, which the sizing, positioning and recycling code all switch on.
    /// </summary>
    public enum ContainerStyle {
        Horizontal, //Primary swipe: Horizontal
        Vertical //Primary swipe: Vertical
    }
}
