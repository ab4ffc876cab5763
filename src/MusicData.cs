/*
 * Manages the single current song. Set disposes the previous instance and installs a new one.
 * ProcessSong runs as a Work that decodes the track, builds the level and derives the seed, while
 * GetServerData fetches cached music info and then the info screen data. Progress reports
 * processing from 0.01 up to 1. The work handles are kept so Dispose or CancelProcessSong can stop
 * them, and Dispose also drops the network subscription and the player.
 */
using System;
using System.Collections;
using MeldeNor.Networking;
using UnityEngine;

internal class MusicData
{
    public PalyaData Palya;
    public static MusicData Current;
    public MusicInfoScreenData MusicInfo;
    public bool MusicInfoLoaded;
    public MediaTrackPlayer Player;

    private Work serverDataWork;
    private Work processWork;

    private System.Action ServerSubsription;

    private MusicData(MediaTrack track)
    {
        Track = track;
    }

    public delegate void PlayerIntPropertyChangedHandler();

    public event PlayerIntPropertyChangedHandler OnGetMusicInfoFinished;

    public string Title
    {
        get { return Track.Title; }
    }

    public string Artist
    {
        get { return Track.Artist; }
    }

    public string MusicId
    {
        get { return Track.DatabaseId; }
    }

    public float Duration
    {
        get { return Track.duration; }
    }

    public int Seed { get; private set; }
    public MediaTrack Track { get; private set; }

    public Projection2 GetProjection()
    {
        return null;
    }

    public void GetServerData()
    {
        serverDataWork = Work.Do(GetServerDataE(), true);
    }

    private IEnumerator GetServerDataE()
    {
        var work = Cache3.Update(() => Cache3.GetMusicInfo(Track));
        yield return work;
        // The info screen data is only requested when the cache update left the track with a
        // database id and marked it found.
        if (Track.DatabaseId != null && Track.Found)
        {
            GetMusicInfoData();
        }

        // Clearing the handle after completion lets Dispose skip cancelling a finished fetch.
        serverDataWork = null;
    }

    public Work GetMusicInfoData()
    {
        return Work.Do(GetMusicInfoDataE(), true);
    }

    private IEnumerator GetMusicInfoDataE()
    {
        // The flag drops to false while the request runs and is set again only on successful
        // completion; on any other status MusicInfo becomes null and the flag stays false.
        MusicInfoLoaded = false;
        var musicInfoDataWork = Cache3.Update(() => Cache3.GetMusicInfoScreenData(Track.DatabaseId));
        yield return musicInfoDataWork;
        if (musicInfoDataWork.Status == WorkStatus.RanToCompletion)
        {
            MusicInfo = musicInfoDataWork.Result;
            MusicInfoLoaded = true;
        }
        else
        {
            MusicInfo = null;
        }
    }

    public void ProcessSong()
    {
        processWork = Work.Do(ProcessSongE(), true);
    }

    private IEnumerator ProcessSongE()
    {
        AudioDecoder decoder = null;
        // The cancel handler is registered before the decoder exists and reads the captured
        // variable, so a cancel before decoding starts disposes nothing and a later one disposes
        // the decoder.
        Work.Factory.Current.OnCancel((sender, e) =>
        {
            if (decoder != null)
            {
                decoder.Dispose();
            }
        });

        yield return null;
        decoder = Track.GetDecoder();
        // right at the end, we need this data
        var trackDataWork = Work.Do<float[]>(new PCMProcesser(decoder).GetTrackData(), true);
        while (trackDataWork.Progress < 1)
        {
            // Maps decoding progress into 0.01..0.98, leaving room for the level steps below; for
            // example 0.5 becomes 0.5 * 0.97 + 0.01 = 0.495.
            Progress = trackDataWork.Progress * 0.97f + 0.01f;
            yield return null;
        }

        yield return trackDataWork;
        var trackData = trackDataWork.Result;

        Player = new PCMAudioPlayer(MusicData.Current.Track);

        // The returned handle is kept so Dispose can remove the subscription.
        ServerSubsription = NetworkController.SubsribeMethod(NetworkStatus.Online, () =>
        {
            GetServerData();
        },
        true);
        var trackSource = new byte[4];
        // Seed is built from the first four raw bytes of the fingerprint array in machine byte
        // order; BlockCopy throws if that array holds fewer than four bytes.
        Buffer.BlockCopy(LinqHack.LinqUtils.ToArray(Track.Fingerprint), 0, trackSource, 0, trackSource.Length);
        Seed = BitConverter.ToInt32(trackSource, 0);
        var analyzer = new MusicAnalyzer(trackData);
        Palya = analyzer.GetLevel();
        Progress = 0.99f;
        yield return analyzer.UpdateCubes().Dependent().Important(null);

        // export start
        if (MusicDataManager.Current.ExportData)
        {
            ExportData(trackData);
        }

        Progress = 1;
        processWork = null;

        decoder.Dispose();
        // export end
    }

    public void ChangeDifficulty(int difficulty)
    {
        MusicAnalyzer.Current.UpdateCubes();
    }

    private void ExportData(float[] data)
    {
    }

    public float Progress { get; private set; }

    /// <summary>
    /// Needs processing to be running: processWork is null before ProcessSong and again after it
    /// completes.
    /// </summary>
    public void CancelProcessSong()
    {
        processWork.Cancel();
    }

    public static void Set(MediaTrack track)
    {
        if (Current != null)
        {
            Current.Dispose();
        }
        Current = new MusicData(track);
    }

    public void Dispose()
    {
        if (ServerSubsription != null)
        {
            NetworkController.RemoveMethod(ServerSubsription);
        }
        if (processWork != null)
        {
            processWork.Cancel();
        }

        if (serverDataWork != null)
        {
            serverDataWork.Cancel();
        }

        if (Player != null)
        {
            Player.Dispose();
        }
        MusicInfoLoaded = false;
    }
}
