/*
 * Container for the music picker. It takes rows from the picker screen's pool, stripes them by
 * list index and animates list changes: old rows slide out left and new rows slide in from the
 * right. Fill skips the animation for search-driven refills (IsSearched); otherwise it tweens out,
 * refills, then tweens in. Both tween coroutines block menu input and release it in the last row's
 * finish callback, or at once when no row tweens. Current points to the live instance from Awake
 * until OnDestroy.
 */
using System.Collections;

using MeldeNor.Advertisement;

using UnityEngine;

class PickerManager : Container
{
    public Color32 Even;
    public Color32 Odd;
    public Color32 Exportable;
    public Color32 NotExportable;
    public Texture2D NoArt;
    public LoadingRotation LoadingLibraryIndicator;
    public PickerScreen Pickerscreen;

    public static PickerManager Current;

    public MediaPickerSearchBox PickerSearchBox
    {
        get { return ((MediaPickerSearchBox)SearchBox); }
    }

    /// <summary>
    /// Removes any OpenURL component from the search box's no-entries label, so that label carries
    /// no such behaviour in this picker.
    /// </summary>
    void Awake()
    {
        Current = this;
        OpenURL openurl = PickerSearchBox.NoEntryFound.GetComponent<OpenURL>();
        if (openurl != null)
        {
            Destroy(openurl);
        }
    }

    void OnDestroy()
    {
        Current = null;
    }

    /// <summary>
    /// baseClipRegion.z and .w are the clip width and height; for example, height 650 with 100-unit
    /// cells gives 6 rows.
    /// </summary>
    public override int MaxVisibleRows
    {
        get
        {
            switch (GridStyle)
            {
                case ContainerStyle.Horizontal:
                    return Mathf.FloorToInt(ScrollView.panel.baseClipRegion.z / Grid.cellWidth);
                case ContainerStyle.Vertical:
                default:
                    return Mathf.FloorToInt(ScrollView.panel.baseClipRegion.w / Grid.cellHeight);
            }
        }
    }

    protected override void SetRow(int Rowindex, int ListIndex, Vector3 Position)
    {
        base.SetRow(Rowindex, ListIndex, Position);
        // Striping follows the list index, not the pooled row, so colours stay stable while
        // scrolling.
        Rows[Rowindex].thisSprite.color = ListIndex % 2 == 0 ? Even : Odd;
    }

    protected override void Fill()
    {
        if (!IsSearched)
        {
            SearchBox.Clear();
            // TweenOut blocks input, so when no new list follows, input must be released here
            // instead of in TweenIn.
            if (Rows != null && Rows.Length != 0)
            {
                //if there was already a list, it's removed from the container.
                TweenOut();
                //so list filling should work fine.
                base.Fill();
                if (CurrentList != null)
                {
                    TweenIn();
                }
                else
                {
                    MenuManager.Current.BlockInput(false);
                }
            }
            else
            {
                // No old rows and no list means nothing to show or animate.
                if (CurrentList == null)
                {
                    return;
                }
                base.Fill();
                TweenIn();
            }
        }
        else
        {
            //no animation wanted.
            base.Fill();
            // Cleared so the next non-search fill animates again.
            IsSearched = false;
        }
    }

    /// <summary>
    /// Each pooled row's drag component is pointed at this scroll view, so dragging a row scrolls
    /// the list.
    /// </summary>
    protected override RowScript CreateOrGetRow()
    {
        TrackRowScript res = Pickerscreen.Pool.Get().RowScript;
        var dragView = res.gameObject.GetComponent<UIDragScrollView>();
        if (dragView != null)
        {
            dragView.scrollView = ScrollView;
        }
        return res;
    }

    /// <summary>
    /// Zeroes each row's side anchor offsets and cycles every child widget off and on before
    /// refreshing anchors. This makes pooled rows re-resolve their layout inside this container.
    /// </summary>
    protected void InitAnchorsInRows()
    {
        if (Rows == null)
        {
            return;
        }
        for (int i = 0; i < Rows.Length; i++)
        {
            var rowWidget = Rows[i].GetComponent<UIWidget>();
            var childWidgets = Rows[i].GetComponentsInChildren<UIWidget>();
            rowWidget.leftAnchor.absolute = 0;
            rowWidget.rightAnchor.absolute = 0;
            foreach (var widget in childWidgets)
            {
                widget.enabled = false;
                widget.enabled = true;
                widget.Update();
                widget.ResetAnchors();
                widget.UpdateAnchors();
            }
            rowWidget.SetDirty();
            rowWidget.ParentHasChanged();
            rowWidget.SetDirty();
            rowWidget.MarkAsChanged();
        }
    }

    public void TweenIn()
    {
        Work.Do(TweenInE(), true);
    }

    private IEnumerator TweenInE()
    {
        InitAnchorsInRows();

        MenuManager.Current.BlockInput(true);
        TweenPosition Tweener = null;
        _ResetPanelPosition();

        // Zero custom movement freezes scrolling during the animation; vertical scrolling returns
        // in the finish callback only when the list outgrows the view.
        ScrollView.customMovement = Vector3.zero;
        ScrollView.movement = UIScrollView.Movement.Custom;

        // Only rows that can be seen, plus one partly visible, are tweened: 20 rows, 50 items and
        // 6 visible rows give 7.
        int max = Mathf.Min(Rows.Length, CurrentList.Count, MaxVisibleRows + 1);
        for (int i = 0; i < max; i++)
        {
            Tweener = Rows[i].GetComponent<TweenPosition>();
            var stretch = Rows[i].GetComponent<UIStretch>();
            if (stretch != null)
            {
                stretch.ForceUpdate();
            }

            // Each row slides from one widget width to the right back to x = 0, staggered 0.05 s
            // per index, so row 6 starts 0.3 s after row 0.
            Vector3 temp = new Vector3(0, Rows[i].transform.localPosition.y, 0);
            temp.z = 0;
            Tweener.to = temp;
            temp.x += Rows[i].widget.width;
            Tweener.from = temp;
            Tweener.delay = i * 0.05f;
            Tweener.ActuallyResetToBeginning(true);
        }

        // Tweener ends as the last row, which has the largest delay, so its one-shot callback
        // marks the end of the whole animation.
        if (Tweener != null)
        {
            EventDelegate.Add(Tweener.onFinished, () =>
            {
                if (CurrentList != null && CurrentList.Count > MaxVisibleRows)
                {
                    ScrollView.movement = UIScrollView.Movement.Vertical;
                }

                // The Recent and Bundled tabs request an interstitial ad once their rows have slid
                // in.
                if (MediaPickerSearchBox.FilterMode == PickerFilterButton.FilterType.Recent ||
                    MediaPickerSearchBox.FilterMode == PickerFilterButton.FilterType.Bundled)
                {
                    AdManager.Current.ShowAd(AdType.Interstitial,
                        PageId.Generic | PageId.ApplicationLoading);
                }
                MenuManager.Current.BlockInput(false);
            }, true);
        }
        else
        {
            MenuManager.Current.BlockInput(false);
        }

        yield return null;
        yield return null;

        for (int i = 0; i < max; i++)
        {
            Rows[i].GetComponent<TweenPosition>().Play(true);
        }
    }

    public void TweenOut()
    {
        Work.Do(TweenOutE(), true);
    }

    /// <summary>
    /// Rows that are already inactive go back to the pool at once. Active rows snap to their grid
    /// slot, slide left by their width and return to the pool when their own tween finishes.
    /// </summary>
    private IEnumerator TweenOutE()
    {
        TweenPosition Tweener = null;

        ScrollView.customMovement = Vector3.zero;
        ScrollView.movement = UIScrollView.Movement.Custom;
        MenuManager.Current.BlockInput(true);
        RowScript[] tempArr = new RowScript[Rows.Length];
        if (Rows != null && Rows.Length != 0)
        {
            for (int i = 0; i < Rows.Length; i++)
            {
                if (!Rows[i].gameObject.activeSelf)
                {
                    GameObject go = Rows[i].gameObject;
                    go.GetComponent<PickerRowPoolObject>().Virtualize();
                }
                else
                {
                    tempArr[i] = Rows[i];
                    // Row i sits at y = -i * cellHeight; with 80-unit cells, row 3 sits at -240.
                    Rows[i].transform.localPosition = new Vector3(0, -i * Grid.cellHeight, 0);
                    Tweener = Rows[i].GetComponent<TweenPosition>();
                    Tweener.from = Rows[i].gameObject.transform.localPosition;
                    Tweener.to = Tweener.from;
                    Tweener.to.x -= Rows[i].widget.width;
                    Tweener.delay = i * 0.05f;
                    Tweener.ResetToBeginning();
                    EventDelegate.Add(Tweener.onFinished, () =>
                    {
                        // UITweener.current is the tween firing this callback, so each row
                        // releases itself.
                        UITweener.current.gameObject.GetComponent<PickerRowPoolObject>().Virtualize();
                    }, true);
                }
            }
        }
        // The container drops these rows now; tempArr keeps the active ones for the deferred Play
        // below.
        Rows = null;
        // With no active row, no finish callback will unblock input, so it is released here.
        if (Tweener == null)
        {
            MenuManager.Current.BlockInput(false);
        }
        yield return null;
        yield return null;

        for (int i = 0; i < tempArr.Length; i++)
        {
            if (tempArr[i] != null)
            {
                tempArr[i].GetComponent<TweenPosition>().Play(true);
            }
        }
    }

    public void SetFilter(PickerFilterButton.FilterType Type)
    {
        PickerSearchBox.Set(Type);
    }
}
