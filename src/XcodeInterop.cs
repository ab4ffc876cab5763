/*
 * XCode wraps native functions linked into the app binary and converts their results into managed
 * values: track lists, waveform analysis, alerts, artwork, durations, audio buffer reading, bundle
 * information, logging and native memory. Asynchronous native calls share one pattern. A
 * NativeCallback subclass registers itself in a static dictionary under a new id. The id and a
 * static MonoPInvokeCallback thunk are handed to native code. When native code calls back, the
 * thunk looks the instance up by id and signals a WorkSignaller whose Work a coroutine is polling.
 * Native arrays arrive as ArrayContainers, are copied into managed arrays, and are then released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Debug = UnityEngine.Debug;

internal static class XCode 
{
    #region iVars and DLL-Declarations
    /// <summary>
    /// "__Internal" resolves the imports against code statically linked into the player binary
    /// rather than a separate library.
    /// </summary>
    public const string DLLPATH = "__Internal";

    [DllImport(DLLPATH)]
    private static extern ArrayContainer _getTracks();

    [DllImport(DLLPATH)]
    private static extern void _cancelWaveform();

    [DllImport(DLLPATH)]
    private static extern void _NSLog(string text);

    [DllImport(DLLPATH)]
    private static extern IntPtr _xcodeMalloc(Int32 size);

    [DllImport(DLLPATH)]
    private static extern void _xcodeFree(IntPtr ptr);

    [DllImport(DLLPATH)]
    private static extern void _freeTracks(ArrayContainer array);

    /// <summary>
    /// Returns a pointer to a native status value, which NativeToken polls through _readStatus
    /// while the analysis runs.
    /// </summary>
    [DllImport(DLLPATH)]
    private static extern IntPtr _getWaveform(string url, Int32 callbackId, Action<Int32, NativeResult> callback);

    [DllImport(DLLPATH)]
    private static extern void _abort();

    [DllImport(DLLPATH)]
    private static extern ArrayContainer _FetchArtwork(UInt64 uid, Int32 size);

    [DllImport(DLLPATH)]
    private static extern void _initializeInterop(
        Action<double> mediaLibraryCallback,
        Action willResignActiveCallback);

    [DllImport(DLLPATH)]
    private static extern int _readStatus(IntPtr pointer);

    [DllImport(DLLPATH)]
    private static extern IntPtr _showAlert(string title, string message, string[] buttons, int buttonCount, int callbackId, Action<int, int> callback);

    [DllImport(DLLPATH)]
    private static extern void _releaseAlert(IntPtr alert);

    [DllImport(DLLPATH)]
    private static extern void _getVerificationData(int callbackId, Action<int, VerificationDataStruct> callback);

    [DllImport(DLLPATH)]
    private static extern string _getBundleId();

    [DllImport(DLLPATH)]
    private static extern string _getBundleVersion();

    [DllImport(DLLPATH)]
    private static extern float _getDuration(string assetUrl);

    [DllImport(DLLPATH)]
    private static extern MediaData _initBufferReader(string assetUrl);

    [DllImport(DLLPATH)]
    private static extern void _closeReader(IntPtr reader, IntPtr output);

    [DllImport(DLLPATH)]
    private static extern void _cfRelease(IntPtr sbRef);

    [DllImport(DLLPATH)]
    private static extern BufferData _readBuffer(IntPtr output);
    #endregion

    public static double LibraryLastChangedTime = 0;
    public static event EventHandler<LibraryChangedEventArgs> MediaLibraryChanged;
    public static event EventHandler ApplicationWillResignActive;

    /// <summary>
    /// Skipped in the editor, where the native functions are not linked.
    /// </summary>
    public static void CancelAnalyze() 
    {
        if (Utils.InEditor) return;
        _cancelWaveform();
    }

    public static MediaData InitBufferReader(string assetUrl) 
    {
        return _initBufferReader(assetUrl);
    }

    public static void CloseReader(IntPtr reader, IntPtr output) 
    {
        _closeReader(reader, output);
    }

    public static void CfRelease(IntPtr sbRef) 
    {
        _cfRelease(sbRef);
    }

    public static BufferData readBuffer(IntPtr output) 
    {
        return _readBuffer(output);
    }

    public static void NSLog(string text) 
    {
        _NSLog(text);
    }

    /// <summary>
    /// A null obj throws NullReferenceException before anything is logged.
    /// </summary>
    public static void NSLog(object obj) 
    {
        _NSLog(obj.ToString());
    }

    /// <summary>
    /// A bad format string or a missing argument throws FormatException from string.Format, and
    /// nothing is logged.
    /// </summary>
    public static void NSLog(string formatstring, params object[] objs) 
    {
        _NSLog(string.Format(formatstring, objs));
    }

    /// <summary>
    /// Memory from Malloc is released with Free, as FetchArtwork and GetWaveformInner do with
    /// native buffers.
    /// </summary>
    public static IntPtr Malloc(Int32 size) 
    {
        return _xcodeMalloc(size);
    }

    public static void Free(IntPtr ptr) 
    {
        _xcodeFree(ptr);
    }

    /// <summary>
    /// Marshals the native structs, including their strings, into managed copies first. Only then
    /// does it free the native container, so building the MediaTrack objects afterwards touches no
    /// native memory. A container of length 0 yields an empty array.
    /// </summary>
    public static MediaTrack[] GetTracks() 
    {
        ArrayContainer container = _getTracks();
        MediaTrackStruct[] local = PtrToStructArr<MediaTrackStruct>(container.pointer, container.length);
        _freeTracks(container);

        MediaTrack[] tracks = new MediaTrack[local.Length];

        for (Int32 i = 0; i < tracks.Length; i++) 
        {
            tracks[i] = local[i].GetClass();
        }

        return tracks;
    }

    public static void InitializeInterop() 
    {
        if (Utils.InEditor) return;
        _initializeInterop(OnMediaLibraryChanged, OnWillResignActive);
    }

    /// <summary>
    /// The returned Work runs GetWaveformInner as a coroutine and ends with the waveform samples or
    /// with a halt message.
    /// </summary>
    public static Work<float[]> GetWaveform(string url) 
    {
        return Work.Do<float[]>(GetWaveformInner(url));
    }

    private static IEnumerator GetWaveformInner(string url) 
    {
        System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();

        WorkSignaller<NativeResult> signal = new WorkSignaller<NativeResult>();

        // Runs when native code reports completion, on whichever thread NativeCallback.Invoke runs
        // the action. It logs the elapsed time and releases the polling loop below.
        ResultNativeCallback callback = new ResultNativeCallback(result => 
        {
            sw.Stop();
            NSLog("Analyzing song took {0}", sw.Elapsed);

            signal.Signal(result);
        });

        // On cancellation, the work is marked as a long cancel and native analysis is told to
        // stop. The cancel is reported finished only once the native completion callback has
        // actually arrived, so the work does not end while native code still holds the callback
        // id.
        Work.Factory.Current.OnCancel((sender, e) => 
        {
            if (Utils.InEditor) return;

            e.SignalLongCancel();
            _cancelWaveform();

            signal.Work.ContinueWith(work => 
            {
                e.SignalLongCancelFinished(); //Nothing else to do here
            });
        });

        // The returned status pointer must stay valid while Status is polled.
        NativeToken token = new NativeToken(_getWaveform(url, callback.Id, ResultNativeCallback.Callback));

        while (!signal.Work.IsCompleted) 
        {
            // Each iteration reports progress. Status scales the native value by one million, so a
            // reading of 250000 becomes 0.25.
            yield return Work.SetProgress(token.Status);
        }

        // Both Canceled and Error results halt with the native message, so the sample copy below
        // runs only on success.
        if (signal.Work.Result.error != NativeResultError.None) 
        {
            yield return Work.Halt(signal.Work.Result.message);
        }

        // The samples are copied into a managed array before the native buffer is freed.
        float[] values = PtrToFloatArr(signal.Work.Result.result);
        Free(signal.Work.Result.result.pointer);
        yield return Work.Exit(values);
    }

    /// <summary>
    /// Obsolete with error set to true, so any call to it fails to compile.
    /// </summary>
    [Obsolete("Unused", true)]
    public static Work<VerificationData> GetVerificationData() 
    {
        return Work.Do<VerificationData>(GetVerificationDataE());
    }

    [Obsolete("Unused", true)]
    private static IEnumerator GetVerificationDataE() 
    {
        if (Utils.InEditor)
        {
            var val = new VerificationData();
            val.PublicKeyUrl = "editor";
            val.Signature = new byte[0];
            val.Salt = new byte[0];
            // Milliseconds since the Unix epoch in UTC, standing in for the native timestamp in
            // the editor.
            val.Timestamp = (ulong) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            val.Error = null;
            yield return Work.Exit(val);
        }

        WorkSignaller<VerificationData> signal = new WorkSignaller<VerificationData>();

        VerificationNativeCallback callback = new VerificationNativeCallback(result => {
            signal.Signal(new VerificationData 
            {
                PublicKeyUrl = result.publicKeyUrl,
                Signature = PtrToByteArr(result.signature),
                Salt = PtrToByteArr(result.salt),
                Timestamp = result.timestamp,
                Error = result.error,
            });
        });

        _getVerificationData(callback.Id, VerificationNativeCallback.Callback);


        // Yields once per step until the native callback signals.
        while (!signal.Work.IsCompleted) {
            yield return null;
        }

        if (signal.Work.Result.Error != null) {
            yield return Work.Halt(signal.Work.Result.Error);
        }

        if (signal.Work.Result.Signature == null) {
            yield return Work.Halt("Verification signature is null!");
        }

        if (signal.Work.Result.Salt == null) {
            yield return Work.Halt("Verification salt is null!");
        }

        yield return Work.Exit(signal.Work.Result);
    }

    public static float GetDuration(string assetUrl) 
    {
        return _getDuration(assetUrl);
    }

    public static string GetBundleId() 
    {
        return _getBundleId();
    }

    /// <summary>
    /// On iPhone the bundle version comes from native code. Every other platform takes the Android
    /// branch below.
    /// </summary>
    public static string GetBundleVersion() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) return _getBundleVersion();
        // Elsewhere, reads the Android package's versionName through JNI; the using blocks release
        // the Java references.
        using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            using (var act = actClass.GetStatic<AndroidJavaObject>("currentActivity")) {
                using (var pmClass = act.Call<AndroidJavaObject>("getPackageManager")) {
                    var pm = act.Call<string>("getPackageName");
                    // Flags 0 request the package info without any optional extra sections.
                    var pinfo = pmClass.Call<AndroidJavaObject>("getPackageInfo", pm, 0);
                    return pinfo.Get<string>("versionName");
                }
            }
        }
    }

    public static void Abort() 
    {
        _abort();
    }

    /// <summary>
    /// Returns null in the editor, and also when native code reports a length of -1 for a track
    /// with no artwork.
    /// </summary>
    public static Texture2D FetchArtwork(MediaTrack track, Int32 size) 
    {
        if (Utils.InEditor) 
        {
            return null;
        }

        var container = _FetchArtwork(track.Id, size);

        if (container.length == -1) 
        {
            return null;
        }

        var imageData = new byte[container.length];
        Marshal.Copy(container.pointer, imageData, 0, container.length);
        Free(container.pointer);

        // Texture2D.LoadImage resizes the texture to the decoded image, so size here only sets the
        // starting dimensions.
        var tex = new Texture2D(size, size, TextureFormat.RGB24, false);
        tex.LoadImage(imageData);
        return tex;
    }

    #region Event Thunks
    /// <summary>
    /// These thunks are static so that native code can call them. They forward to the public events
    /// with a null sender.
    /// </summary>
    [MonoPInvokeCallback(typeof(Action<double>))]
    private static void OnMediaLibraryChanged(double time) 
    {
        Utils.Raise(MediaLibraryChanged, null, new LibraryChangedEventArgs(time));
    }

    [MonoPInvokeCallback(typeof(Action))]
    private static void OnWillResignActive() 
    {
        Utils.Raise(ApplicationWillResignActive, null);
    }
    #endregion

    private static IntPtr FloatArrToPtr(float[] arr) 
    {
        // Reserves 4 bytes per float, so 10 values take 40 bytes. The buffer must later be
        // released with Free.
        IntPtr stream = Malloc(4 * arr.Length);
        Marshal.Copy(arr, 0, stream, arr.Length);
        return stream;
    }

    private static float[] PtrToFloatArr(IntPtr ptr, Int32 length) 
    {
        float[] values = new float[length];
        Marshal.Copy(ptr, values, 0, length);
        return values;
    }

    /// <summary>
    /// Reads length consecutive structs, advancing the pointer by the unmanaged struct size each
    /// time. With a size of 40, element 1 is read at ptr+40 and element 2 at ptr+80.
    /// </summary>
    private static TStruct[] PtrToStructArr<TStruct>(IntPtr ptr, Int32 length) 
    {
        TStruct[] values = new TStruct[length];
        Type structType = typeof(TStruct);
        Int32 structSize = Marshal.SizeOf(typeof(TStruct));

        Boolean is64Bit = Utils.Is64Bit;

        for (Int32 i = 0; i < length; i++) 
        {
            values[i] = (TStruct)Marshal.PtrToStructure(ptr, structType);

            if (is64Bit) 
            {
                ptr = new IntPtr(ptr.ToInt64() + structSize);
            } 
            else 
            {
                ptr = new IntPtr(ptr.ToInt32() + structSize);
            }
        }

        return values;
    }

    private static float[] PtrToFloatArr(ArrayContainer array) 
    {
        return PtrToFloatArr(array.pointer, array.length);
    }

    private static byte[] PtrToByteArr(ArrayContainer array) 
    {
        // A null native pointer becomes a null array rather than an empty one, which
        // GetVerificationDataE tests for.
        if (IntPtr.Zero == array.pointer) return null;

        byte[] values = new byte[array.length];
        Marshal.Copy(array.pointer, values, 0, array.length);
        return values;
    }

    public static Work<Int32> ShowPopup(string title, string message, params string[] buttons) 
    {
        return Work.Do<Int32>(ShowPopupInner(title, message, buttons));
    }

    private static IEnumerator ShowPopupInner(string title, string message, string[] buttons) 
    {
        // Declared before the continuation so the lambda captures the variable and sees the alert
        // handle that _showAlert assigns later.
        IntPtr pointer = IntPtr.Zero;
        WorkSignaller<Int32> signal = new WorkSignaller<Int32>();

        AlertNativeCallback callback = new AlertNativeCallback(
            index => 
            {
                signal.Signal(index);
            });

        // When the Work finishes, by a button press or otherwise, this releases the native alert
        // and unregisters the callback. The callback may already have removed itself, and removing
        // it again is harmless.
        Work.Factory.Current.ContinueWith(work => 
        {
            _releaseAlert(pointer);
            callback.Remove();
        });

        pointer = _showAlert(title, message, buttons, buttons.Length, callback.Id, AlertNativeCallback.Callback);

        // Suspends until the pressed button's index is signaled, then returns that index.
        yield return signal.Work.Dependent();
        yield return Work.Exit(signal.Work.Result);
    }

    #region InternalTypes and NativeCallbacks
    private struct MediaTrackStruct 
    {
        public string title;
        public string artist;
        public string assetURL;
        public float duration;
        public UInt64 Id;

        public MediaTrack GetClass() 
        {
            return new MediaTrack 
            {
                Title = title ?? String.Empty,
                Artist = artist ?? String.Empty,
                assetURL = assetURL,
                duration = duration,
                Id = Id,
            };
        }
    }

    private struct VerificationDataStruct 
    {
        public string publicKeyUrl;
        public ArrayContainer signature;
        public ArrayContainer salt;
        public UInt64 timestamp;
        public string error;
    }

    private struct NativeToken 
    {
        public IntPtr _status;

        public NativeToken(IntPtr status) 
        {
            _status = status;
        }

        public float Status 
        {
            get 
            {
                int status = _readStatus(_status);
                // Converts the native integer to a fraction of one million; 1000000 reads as 1.0.
                return (float)(status / 1000000.0f);
            }
        }
    }

    private enum NativeResultError
    {
        None = 0,
        Canceled = 1,
        Error = 2,
    }

    private struct NativeResult 
    {
        public NativeResultError error;
        public string message;
        public ArrayContainer result;
    }

    private class ResultNativeCallback : NativeCallback 
    {
        readonly Action<NativeResult> _action;

        public ResultNativeCallback(Action<NativeResult> action) 
        {
            _action = action;
        }

        public void Invoke(NativeResult param) 
        {
            Invoke(() => _action(param));
        }

        [MonoPInvokeCallback(typeof(Action<Int32, NativeResult>))]
        public static void Callback(Int32 callbackId, NativeResult param1)
        {
            ((ResultNativeCallback) Callbacks[callbackId]).Invoke(param1);
        }
    }

    private class VerificationNativeCallback : NativeCallback {
        readonly Action<VerificationDataStruct> _action;

        public VerificationNativeCallback(Action<VerificationDataStruct> action) {
            _action = action;
        }

        public void Invoke(VerificationDataStruct param) {
            Invoke(() => _action(param));
        }

        [MonoPInvokeCallback(typeof(Action<Int32, VerificationDataStruct>))]
        public static void Callback(Int32 callbackId, VerificationDataStruct param1) {
            ((VerificationNativeCallback) Callbacks[callbackId]).Invoke(param1);
        }
    }

    #endregion
}

internal abstract class NativeCallback 
{
    /// <summary>
    /// Holding each instance here keeps its delegate and closure alive while native code holds only
    /// the integer id. Entries stay until Remove is called.
    /// </summary>
    protected static Dictionary<Int32, NativeCallback> Callbacks = new Dictionary<Int32, NativeCallback>();
    private static Int32 _callbackCounter = 0;
    public readonly Int32 Id;

    protected NativeCallback() 
    {
        // Ids count up from 0 and are never reused, so a late native call cannot reach a newer
        // callback.
        Id = _callbackCounter++;
        Callbacks[Id] = this;
    }

    protected void Invoke(Action action) 
    {
        // Removal is deferred through Utils.RunMain while the action runs immediately on the
        // calling thread, so the entry stays registered until that deferred call executes.
        Utils.RunMain(() => 
        {
            Remove();
        });

        action();
    }

    /// <summary>
    /// Dictionary.Remove ignores a missing key, so calling this more than once is harmless.
    /// </summary>
    public void Remove() 
    {
        Callbacks.Remove(Id);
    }
}

internal class AlertNativeCallback : NativeCallback 
{
    readonly Action<Int32> _action;

    public AlertNativeCallback(Action<Int32> action) 
    {
        _action = action;
    }

    public void Invoke(Int32 param) 
    {
        Invoke(() => _action(param));
    }

    [MonoPInvokeCallback(typeof(Action<Int32, Int32>))]
    public static void Callback(Int32 callbackId, Int32 param1)
    {
        ((AlertNativeCallback) Callbacks[callbackId]).Invoke(param1);
    }
}
