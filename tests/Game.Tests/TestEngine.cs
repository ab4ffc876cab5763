using System;
using System.IO;
using UnityEngine.Hosting;
using Xunit;

// The engine stand-in is one global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on a fresh engine with its own data folder, on a thread that counts as the
/// game's main thread.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly string DataPath;

	protected EngineTest()
	{
		DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Engine.DataPath = DataPath;
		Engine.Reset();
		Utils.IsMainThread = true;
	}

	protected static void Frames(int count)
	{
		for (var i = 0; i < count; i++) {
			Engine.Frame(1f / 60f);
		}
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		try {
			Directory.Delete(DataPath, true);
		} catch (IOException) {
		}
	}
}
