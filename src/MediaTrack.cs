/*
 * Represents one media-library track for playback: it adds an asset URL, duration, native id and
 * fingerprint to KnownTrack and decides whether the track is playable from its URL and duration.
 * The two comparers sort playable tracks ahead of unplayable ones, then order each group by title
 * or by artist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
internal class MediaTrack : KnownTrack
{
    /// <summary>
    /// Both limits are in the same unit as duration and both ends are inclusive, so the playable
    /// window is 60 to 900.
    /// </summary>
    public const Int32 MIN_DURATION = 60;
    public const Int32 MAX_DURATION = 60 * 15;

    public string assetURL;
    public float duration;
    public ulong Id;
    public string Fingerprint;

    /// <summary>
    /// The parameterless constructor lets object initializers, such as MediaTrackStruct.GetClass,
    /// fill in the fields after construction.
    /// </summary>
    public MediaTrack() : base(null, null, "0") {}
    
    public static readonly TitleComparer TitleComparer = new TitleComparer();
    public static readonly ArtistComparer ArtistComparer = new ArtistComparer();
    
    public virtual Texture2D Artwork { get { return null; } }
    /// <summary>
    /// For example, duration 59.9 is not playable, 900 is playable, and a null assetURL is never
    /// playable, whatever its duration.
    /// </summary>
    public Boolean IsPlayable { get { return assetURL != null && MIN_DURATION <= duration && MAX_DURATION >= duration; } }

    public override string ToString()
    {
        return string.Format("Title: {0}, Artist: {1}, AssetURL: {2}, Duration: {3}, Playable: {4}, DatabaseID: {5}",
            Title, Artist, assetURL, duration, IsPlayable, DatabaseId);
    }

    public MediaTrack Clone()
    {
        // MemberwiseClone makes a shallow copy of the same runtime type, so reference-typed fields
        // point to the same objects as the source.
        return (MediaTrack)MemberwiseClone();
    }

    public AudioDecoder GetDecoder()
    {
        // The flag is true only when the runtime type is exactly BundledMediaTrack; a subclass of
        // it passes false.
        return new AndroidAudioDecoder(this, GetType() == typeof(BundledMediaTrack));
    }
}

internal class TitleComparer : IComparer<MediaTrack>
{
    public int Compare(MediaTrack x, MediaTrack y)
    {
        Boolean playableEqual = x.IsPlayable == y.IsPlayable;
        // A playable track always comes before an unplayable one: playable x against unplayable y
        // gives -1, and the reverse gives +1. When both share the same playability, the titles are
        // compared ordinally, so "Zed" sorts before "abc".
        return x.IsPlayable ? playableEqual ? StringComparer.Ordinal.Compare(x.Title, y.Title) : -1
            : playableEqual ? StringComparer.Ordinal.Compare(x.Title, y.Title) : +1;
    }
}

internal class ArtistComparer : IComparer<MediaTrack>
{
    public int Compare(MediaTrack x, MediaTrack y)
    {
        Boolean playableEqual = x.IsPlayable == y.IsPlayable;
        return x.IsPlayable ? playableEqual ? StringComparer.Ordinal.Compare(x.Artist, y.Artist) : -1
            : playableEqual ? StringComparer.Ordinal.Compare(x.Artist, y.Artist) : +1;
    }
}
