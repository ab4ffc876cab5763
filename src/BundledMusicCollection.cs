using UnityEngine;

/// <summary>
/// Scriptable object containing bundled music info (excluding files)
/// </summary>
public class BundledMusicCollection : ScriptableObject
{
    /// <summary>
    /// Metadata only. Each entry's files are found through its RootUrl.
    /// </summary>
    public BundledMusic[] Musics;
}
