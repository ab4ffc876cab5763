/*
 * Runs a music picker's search box. It loads the device media library and the bundled tracks into
 * filterable, sortable collection views and builds a recent list from both. It then tells the
 * container which list to show for the current filter tab. ReloadLibrary runs on Initialize, on
 * every re-enable after the first, and on library reload events while active. It ends by calling
 * Set, which swaps the container's list, shows a no-entries label when that list is empty and
 * saves the tab. FilterMode is static, so row scripts and PickerManager read it directly to pick
 * labels and ad behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Midheaven;

using MeldeNor.Advertisement;

using UnityEngine;

class MediaPickerSearchBox : SearchBoxScript
{
    /// <summary>
    /// Shared by every instance; Initialize restores it from prefs and Set writes it back.
    /// </summary>
    public static PickerFilterButton.FilterType FilterMode;

    public CollectionView<MediaTrack> List;
    public ChangeSpriteOnSelect SearchSpriteChanger;
    public TweenAlpha NoEntryFound;

    [SerializeField]
    private BoxCollider SearchboxCollider;

    /// <summary>
    /// Stays null until LoadBundledMusic finishes, so GetList and Set can hand the container null
    /// before then.
    /// </summary>
    private CollectionView<MediaTrack> BundledMusicList;
    /// <summary>
    /// Built only at the end of ReloadLibrary; null until then.
    /// </summary>
    private CollectionView<MediaTrack> RecentMusicList;

    public static readonly string LastSelectedPickerTabKey = "*LastSelectedPickerTab*";

    /// <summary>
    /// Fetches the library through the cache, or forces a refresh first when update is true, and
    /// hands the array out through Work.Exit.
    /// </summary>
    protected IEnumerator GetNewDataList(bool update)
    {
        Work<MediaTrack[]> w;
        if (update)
        {
            w = Cache3.Update(() => Cache3.GetMediaLibrary());
        }
        else
        {
            w = Cache3.GetMediaLibrary();
        }
        yield return w;
        MediaTrack[] lista;
        if (w.Status == WorkStatus.RanToCompletion)
        {
            lista = w.Result;
        }
        else
        {
            // A failed or cancelled fetch becomes an empty array, so ReloadLibrary builds empty
            // views and Set shows the no-entries label.
            lista = new MediaTrack[0];
        }
        yield return Work.Exit(lista);
    }

    private bool firstEnable = true;

    /// <summary>
    /// Skips the first enable because Awake already calls Initialize when AutoAwake is set; later
    /// enables reload to catch library changes made while inactive.
    /// </summary>
    void OnEnable()
    {
        if (!firstEnable)
        {
            Initialize();
        }
        firstEnable = false;
    }

    public override void Initialize()
    {
        base.Initialize();
        //We need to take into account the possibility of the lerary changed while we are FAR away.
        MediaLibraryManager.OnMediaLibraryReload -= HandleOnMediaLibraryReload;
        MediaLibraryManager.OnMediaLibraryReload += HandleOnMediaLibraryReload;
        // With no saved key, this falls back to 0, cast to the matching FilterType value.
        FilterMode = (PickerFilterButton.FilterType)P31Prefs.getInt(LastSelectedPickerTabKey, 0);
        Work.Do(ReloadLibrary(), true);
    }

    /// <summary>
    /// Polls once per frame until bundled loading is done. It then keys each track as "Artist
    /// Title" for filtering (Artist "A", Title "B" gives "A B") and sorts by title.
    /// </summary>
    private IEnumerator LoadBundledMusic()
    {
        while (!MediaLibraryManager.BundledMusicLoadFinished)
        {
            yield return null;
        }
        BundledMusicList = new CollectionView<MediaTrack>(MediaLibraryManager.BundledTracks);
        BundledMusicList.GenerateKeys((track, sb) => sb.Append(track.Artist).Append(" ").Append(track.Title));
        BundledMusicList.CreateSort("Title", MediaTrack.TitleComparer);
        BundledMusicList.SetSort("Title");
    }

    /// <summary>
    /// The base HandleInputOnChange calls this after filtering to reassign the container's list.
    /// </summary>
    protected override IList GetList()
    {
        switch (FilterMode)
        {
            case PickerFilterButton.FilterType.Recent:
                return RecentMusicList;
            case PickerFilterButton.FilterType.Bundled:
                return BundledMusicList;
            case PickerFilterButton.FilterType.Song:
            case PickerFilterButton.FilterType.Artist:
            default:
                return List;
        }
    }

    /// <summary>
    /// Filters whichever list the container shows now; this cast expects a
    /// CollectionView&lt;MediaTrack&gt;.
    /// </summary>
    public override void FilterList(string filterString)
    {
        if (mContainer != null && mContainer.CurrentList != null)
        {
            ((CollectionView<MediaTrack>)mContainer.CurrentList).Filter(filterString);
        }
    }

    private void HandleOnMediaLibraryReload()
    {
        //If this is not active, the new library will be loaded automatically when activated.
        if (gameObject.activeInHierarchy)
        {
            Work.Do(ReloadLibrary(), true);
        }
    }

    void OnDestroy()
    {
        // Detaches so the reload event no longer calls into this destroyed component.
        MediaLibraryManager.OnMediaLibraryReload -= HandleOnMediaLibraryReload;
    }

    public override void Clear()
    {
        base.Clear();
        SearchSpriteChanger.Submit();
    }

    /// <summary>
    /// Artist and Song share List and differ only in sort key; any other unlisted value throws.
    /// </summary>
    public void Set(PickerFilterButton.FilterType type)
    {
        //Always close keyboard
        Clear();
        NoEntryFound.Play(false);
        FilterMode = type;
        switch (FilterMode)
        {
            case PickerFilterButton.FilterType.Artist:
                List.SetSort("Artist");
                mContainer.CurrentList = List;
                break;
            case PickerFilterButton.FilterType.Song:
                List.SetSort("Title");
                mContainer.CurrentList = List;
                break;
            case PickerFilterButton.FilterType.Recent:
                mContainer.CurrentList = RecentMusicList;
                break;
            case PickerFilterButton.FilterType.Bundled:
                mContainer.CurrentList = BundledMusicList;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        if (mContainer.CurrentList == null || mContainer.CurrentList.Count == 0)
        {
            //sets no entries text.
            string txt = string.Empty;
            txt = Localization.Get("*NoMusicFoundAndroid*");
            string descr = FilterMode ==
                           PickerFilterButton.FilterType.Recent
                               ? Localization.Get("*NoRecentEntry*")
                               : txt;
            // Recent gets its own message and its collider off; other tabs keep the label
            // clickable.
            bool tCollider = FilterMode != PickerFilterButton.FilterType.Recent;
            NoEntryFound.GetComponent<UILabel>().text = descr;
            NoEntryFound.GetComponent<Collider>().enabled = tCollider;
            NoEntryFound.Play(true);
        }
        P31Prefs.setInt(LastSelectedPickerTabKey, (int)FilterMode);
    }

    /// <summary>
    /// Bundled loading starts first and runs alongside the library fetch. The current list is
    /// cleared a frame after the indicator shows, and the fetch re-requests when the manager asks
    /// for it.
    /// </summary>
    private IEnumerator ReloadLibrary()
    {
        var bundledWork = Work.Do(LoadBundledMusic(), true);
        ((PickerManager)mContainer).LoadingLibraryIndicator.Show();
        NoEntryFound.Play(false);
        yield return null;
        mContainer.CurrentList = null;
        var w = Work.Do<MediaTrack[]>(GetNewDataList(MediaLibraryManager.ShouldRerequestLibrary), true);
        yield return w;
        var tracks = w.Result;
        List = new CollectionView<MediaTrack>(tracks);
        List.GenerateKeys((track, sb) => sb.Append(track.Artist).Append(" ").Append(track.Title));
        List.CreateSort("Artist", MediaTrack.ArtistComparer);
        List.CreateSort("Title", MediaTrack.TitleComparer);

        //Recent list should be based on bundled and library track combined.
        yield return bundledWork;
        // Library tracks come first, then bundled ones, before Settings.RecentMusic.Validate picks
        // the recent entries.
        List<MediaTrack> merged = new List<MediaTrack>(tracks);
        merged.AddRange(BundledMusicList);
        RecentMusicList = new CollectionView<MediaTrack>(Settings.RecentMusic.Validate(merged));
        RecentMusicList.GenerateKeys((track, sb) => sb.Append(track.Artist).Append(" ").Append(track.Title));

        //No matter songs found or not hide loading indicator.
        ((PickerManager)mContainer).LoadingLibraryIndicator.Hide();
        Set(FilterMode);
        // Enabled last, so searching is only possible once every list exists.
        SearchboxCollider.enabled = true;
    }
}
