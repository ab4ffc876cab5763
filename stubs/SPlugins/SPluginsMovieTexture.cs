// Stand-in for the SPlugins movie texture component: loading succeeds at once, playing runs to the end at once.
using System;
using UnityEngine;

namespace SPlugins.MovieTexture
{
	public abstract class AbstractMovieTextureComponent : MonoBehaviour
	{
		public enum ResultType
		{
			Success,
			Failure
		}

		public enum CompletedType
		{
			Finished,
			Stopped
		}
	}
}

public class SPluginsMovieTexture : SPlugins.MovieTexture.AbstractMovieTextureComponent
{
	// Length of the movie in milliseconds.
	public int Duration = 10000;

	int position;
	bool loaded;

	public void LoadAsync(Action<ResultType, string> callback)
	{
		loaded = true;
		if (callback != null)
			callback(ResultType.Success, "Loaded");
	}

	public void Play(Action<CompletedType> callback)
	{
		if (!loaded) {
			if (callback != null)
				callback(CompletedType.Stopped);
			return;
		}
		position = Duration;
		if (callback != null)
			callback(CompletedType.Finished);
	}

	public void Pause() { }

	public void Resume() { }

	public int GetCurrentPosition() { return position; }
}
