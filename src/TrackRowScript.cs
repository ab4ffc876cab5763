/*
 * Row for one media track. SetProps shows artist and title, swapped on the Artist tab, placeholder
 * album art, and one status marker picked in order: the invalid-duration icon when duration is
 * outside 60–900, the cloud icon when assetURL is null, otherwise the formatted duration. OnClick
 * plays a click and reports playable tracks to the container. For other tracks it shows a
 * localized reason at the icon.
 */
using UnityEngine;
class TrackRowScript : RowScript<MediaTrack>
{
    public UITexture AlbumArt;
    public UILabel Title;
    public UISprite ICloudSprite;
    public UISprite InvalidDurationSprite;
    public UILabel DurationLabel;

    public override void OnClick()
    {
        if (selfElement.IsPlayable)
        {
            PlayAudio.Current.Play(Sound.ClickSound);
            base.OnClick();
        }
        else
        {
            // Alpha 1 means SetProps flagged the duration, so 1000 shows "too long" and 30 shows
            // "too short". Any other unplayable track gets the cloud message.
            if (InvalidDurationSprite.alpha == 1)
            {
                if (selfElement.duration > 900f)
                {
                    PickerScreen.Current.UnplayableIndicator.ShowAt(InvalidDurationSprite.transform.position,
                        Localization.Get("trackTooLong"));
                }
                else if (selfElement.duration < 60f)
                {
                    PickerScreen.Current.UnplayableIndicator.ShowAt(InvalidDurationSprite.transform.position,
                        Localization.Get("trackTooShort"));
                }
            }
            else
            {
                PickerScreen.Current.UnplayableIndicator.ShowAt(InvalidDurationSprite.transform.position,
                    Localization.Get("cloudSong"));
            }
        }
    }

    /// <summary>
    /// Fills label and sprite from the first matching child when they are not assigned.
    /// </summary>
    private void Awake()
    {
        if (label == null)
        {
            label = GetComponentInChildren<UILabel>();
        }
        if (thisSprite == null)
        {
            thisSprite = GetComponentInChildren<UISprite>();
        }
    }

    public override void SetProps(MediaTrack _selfElement, Container _c, int listIndex)
    {
        PickerManager currentCont = (PickerManager)_c;
        base.SetProps(_selfElement, _c, listIndex);
        InvalidDurationSprite.alpha = 0;
        ICloudSprite.alpha = 0;
        DurationLabel.alpha = 0;
        label.text = MediaPickerSearchBox.FilterMode == PickerFilterButton.FilterType.Artist ? selfElement.Artist : selfElement.Title;
        Title.text = MediaPickerSearchBox.FilterMode == PickerFilterButton.FilterType.Artist ? selfElement.Title : selfElement.Artist;
        AlbumArt.mainTexture = currentCont.NoArt;
        if (_selfElement.duration < 60 || _selfElement.duration > 900)
        {
            InvalidDurationSprite.alpha = 1;
            return;
        }
        if (_selfElement.assetURL == null)
        {
            ICloudSprite.alpha = 1;
            return;
        }
        DurationLabel.text = Utils.GetPrintedDuration(_selfElement.duration);
        DurationLabel.alpha = 1;
    }
}
