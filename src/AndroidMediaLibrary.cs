/// <summary>
/// Reads the device music library on a Java-started runnable and fills a MediaTrack array, one
/// entry per library item. GetTracks is a coroutine that waits on the _finished flag each frame and
/// then exits with the array. If reading throws, the result is an empty array, so waiting callers
/// still finish.
/// </summary>
public class AndroidMediaLibrary
{
    public AndroidMediaLibrary()
    {
        using (var unityClass = new UnityEngine.AndroidJavaClass("com.meldenor.zalvora.Utils"))
            unityClass.CallStatic("StartRunnable", new UnityEngine.AndroidJavaRunnable(ReadLibrary));
    }

	bool _finished = false;
	MediaTrack[] _tracks;

    public System.Collections.IEnumerator GetTracks()
    {
		while(!_finished)
			yield return null;

		yield return Work.Exit(_tracks);
    }

	void ReadLibrary()
	{
		// The local frame is popped in finally, so every Java reference made during the read is
		// released even when an exception occurs.
		UnityEngine.AndroidJNI.PushLocalFrame(0);
		try
		{

		using (var player = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (var activity = player.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
		using (var resolver = activity.Call<UnityEngine.AndroidJavaObject>("getContentResolver"))
		using (var newObject = new UnityEngine.AndroidJavaObject("com.meldenor.zalvora.MusicRetriever", resolver))
		{
			newObject.Call("GetMusicLibrary2");

			var size = newObject.Get<int>("arraySize");

			_tracks = new MediaTrack[size];

			for (int i = 0; i < size; i++)
			{
				newObject.Call("Next2");
				var nextItem = newObject.Get<UnityEngine.AndroidJavaObject>("CurrentItem");
				
				MediaTrack mt = new MediaTrack();
				mt.Artist = nextItem.Get<string>("Artist");
				mt.Title = nextItem.Get<string>("Title");
				mt.assetURL = nextItem.Get<string>("Path");
				// The duration is divided by 1000, so a value of 215000 becomes 215.0.
				mt.duration = nextItem.Get<long>("Duration")/1000f;
				mt.Id = (ulong)nextItem.Get<long>("Id");

				_tracks[i] = mt;
			}

			// Set only after every slot is filled, so GetTracks never returns a partial array.
			_finished = true;
		}
		
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogException(e);
			// Failure still sets _finished, otherwise GetTracks would loop forever.
			_tracks = new MediaTrack[0];
			_finished = true;
		}
		finally
		{
			UnityEngine.AndroidJNI.PopLocalFrame(System.IntPtr.Zero);
		}
	}
}
