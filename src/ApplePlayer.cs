/*
 * Wraps a native player reached through P/Invoke into the app's own binary and turns nonzero
 * native status codes into exceptions. Creation is asynchronous: CreatePlayer starts a coroutine
 * that calls the native create function with a callback id, waits for the callback to deliver a
 * status and player pointer, and returns the pointer as the work result. The constructor stores
 * that pointer as the handle when creation succeeds, or releases it at once if Dispose already
 * ran. While the handle is zero, the playback, volume, time and spectrum calls throw, Pause does
 * nothing and CanPlay returns false.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

// Undefined behaviour if started playing before READY status is obtained
internal class ApplePlayer : MediaTrackPlayer
{
    #region Native call declarations
    [DllImport("__Internal", EntryPoint = "_playerCreate")]
    private static extern void _playerCreate(string url, int callbackId, Action<int, PlayerData> callback);

    [DllImport("__Internal", EntryPoint = "_playerRelease")]
    private static extern int _playerRelease(IntPtr handle);

    [DllImport("__Internal", EntryPoint = "_playerPlay")]
    private static extern int _playerPlay(IntPtr handle);

    [DllImport("__Internal", EntryPoint = "_playerPause")]
    private static extern int _playerPause(IntPtr handle);

    [DllImport("__Internal", EntryPoint = "_playerStop")]
    private static extern int _playerStop(IntPtr handle);

    [DllImport("__Internal", EntryPoint = "_playerTime")]
    private static extern int _playerTime(IntPtr handle, out float time);

    [DllImport("__Internal", EntryPoint = "_playerVolume")]
    private static extern int _playerVolume(IntPtr handle, float value);

    [DllImport("__Internal", EntryPoint = "_playerVolumeRampTime")]
    private static extern int _playerVolumeRampTime(IntPtr handle, float value);

    [DllImport("__Internal", EntryPoint = "_playerGetSpectrum")]
    private static extern int _playerGetSpectrum(IntPtr handle, float time, out IntPtr array);
    
    [DllImport("__Internal", EntryPoint = "_playerReadyToPlay")]
    [return: MarshalAs(UnmanagedType.I1)]
    private static extern bool _playerReadyToPlay(IntPtr handle);

    [DllImport("__Internal", EntryPoint = "_osstatusToString")]
    private static extern string _osstatusToString(int status);
    #endregion

    /// <summary>
    /// Zero until native creation completes and again after Dispose; IsInvalid is derived from it.
    /// </summary>
    protected IntPtr handle;
    private bool _isPlaying;
    /// <summary>
    /// Reused by every GetSpectrum call, so callers get the same 128-element array, overwritten on
    /// each call.
    /// </summary>
    private float[] _spectrumBuffer;

    private float _volume;
    private float _volumeRampTime;
    /// <summary>
    /// Set first in Dispose so the creation continuation can tell that a handle arriving late must
    /// be released instead of kept.
    /// </summary>
    private bool _disposed;


    /// <summary>
    /// Native player creation finishes asynchronously; until the handle arrives every call except
    /// Pause, CanPlay and Dispose throws.
    /// </summary>
    public ApplePlayer(MediaTrack track)
    {
        _spectrumBuffer = new float[128];
        CreatePlayer(track.assetURL).ContinueWith(work =>
        {
            // A failed or faulted creation leaves the handle at zero, so the player stays invalid.
            if (work.Status == WorkStatus.RanToCompletion)
            {
                if (_disposed)
                {
                    _playerRelease(work.Result);
                }
                else
                {
                    handle = work.Result;
                }
            }
        });
        Track = track;
    }

    public float[] SpectrumBuffer
    {
        get { return _spectrumBuffer; }
    }

    public override void InitSpectrum()
    {
        
    }

    public bool IsInvalid { get { return IntPtr.Zero == handle; } }

    public override float Volume
    {
        get { return _volume; }
        set
        {
            // The cached value changes only after the native call succeeds, since CheckStatus
            // throws first on a nonzero status.
            EnsureValid();
            CheckStatus(_playerVolume(handle, value));
            _volume = value;
        }
    }

    public override float VolumeRampTime
    {
        get { return _volumeRampTime; }
        set
        {
            EnsureValid();
            CheckStatus(_playerVolumeRampTime(handle, value));
            _volumeRampTime = value;
        }
    }

    public override void Play()
    {
        EnsureValid();
        CheckStatus(_playerPlay(handle));
        _isPlaying = true;
    }

    public override void Pause()
    {
        if (IsInvalid) return;
        CheckStatus(_playerPause(handle));
        _isPlaying = false;
    }

    public override void Stop()
    {
        EnsureValid();
        CheckStatus(_playerStop(handle));
        _isPlaying = false;
    }

    public override float PlayTime
    {
        get
        {
            EnsureValid();
            float time;
            _playerTime(handle, out time);
            return time;
        }
    }
    
    public override float[] GetSpectrum()
    {
        EnsureValid();
        IntPtr buffer;
        // The native side is given the current play time and returns a pointer to its spectrum
        // data; exactly as many floats as the buffer holds, 128, are copied from it.
        CheckStatus(_playerGetSpectrum(handle, PlayTime, out buffer));
        Marshal.Copy(buffer, _spectrumBuffer, 0, _spectrumBuffer.Length);                
        return _spectrumBuffer;
    }

    public override IEnumerator GetDecoder()
    {
        yield return Work.Exit(new AppleAudioDecoder(Track));
    }

    public override void Dispose()
    {
        _disposed = true;
        // A player that arrives after Dispose is released when creation finishes.
        if (IsInvalid) return;
        // Stop runs inside try so the native player is still released and the handle cleared if
        // Stop throws; the cleared handle makes a second Dispose return early.
        try
        {
            Stop();
        }
        finally
        {
            _playerRelease(handle);
            handle = IntPtr.Zero;
        }
    }

    public override bool IsPlaying { get { return _isPlaying; } }

    public override bool CanPlay { get { return !IsInvalid && _playerReadyToPlay(handle); } }
    
    /// <summary>
    /// Zero means success; any other status becomes an exception whose message is the native text
    /// for that code.
    /// </summary>
    private static void CheckStatus(int status)
    {
        if (status != 0)
        {
            throw new Exception(_osstatusToString(status));
        }
    }

    private void EnsureValid()
    {
        if (IsInvalid)
        {
            throw new InvalidOperationException("Trying to use NativePlayer before it is ready");
        }
    }

    private struct PlayerData
    {
        public int Status;
        public IntPtr Player;
    }

    /// <summary>
    /// Bridges the native create callback to managed code; each instance is found again through its
    /// Id in the shared Callbacks table.
    /// </summary>
    private class PlayerResultCallback : NativeCallback
    {
        private readonly Action<PlayerData> _action;

        public PlayerResultCallback(Action<PlayerData> action)
        {
            _action = action;
        }

        public void Invoke(PlayerData param)
        {
            Invoke(() => _action(param));
        }

        /// <summary>
        /// Native code calls this static method, marked with MonoPInvokeCallback so it can be
        /// called back under ahead-of-time compilation; the callback id selects the waiting
        /// instance.
        /// </summary>
        [MonoPInvokeCallback(typeof(Action<int, PlayerData>))]
        public static void Callback(int callbackId, PlayerData param1)
        {
            ((PlayerResultCallback)Callbacks[callbackId]).Invoke(param1);
        }
    }

    public static Work<IntPtr> CreatePlayer(string url)
    {
        return Work.Do<IntPtr>(CreatePlayerE(url), true);
    }

    private static IEnumerator CreatePlayerE(string url)
    {
        var signal = new WorkSignaller<PlayerData>();
        var callback = new PlayerResultCallback(result => signal.Signal(result));

        // The coroutine suspends on the signal's work until the native callback passes the status
        // and pointer through the PlayerResultCallback.
        _playerCreate(url, callback.Id, PlayerResultCallback.Callback);
        yield return signal.Work;

        var status = signal.Work.Result.Status;
        var player = signal.Work.Result.Player;
        // A player pointer returned together with a failing status is released here, because
        // CheckStatus then throws and nothing else would hold the pointer.
        if (status != 0 && IntPtr.Zero != player)
        {
            _playerRelease(player);
        }

        CheckStatus(status);
        yield return Work.Exit(player);
    }
}
