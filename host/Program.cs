// The start: registers the scene builders, loads scene 0 and runs the frame loop while console commands arrive.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine.Hosting;

public static class Program
{
	public const float Step = 1f / 60;
	const double MaxDelta = 0.1;

	static readonly BlockingCollection<string> input = new BlockingCollection<string>();
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double last, waitUntil;
	static bool quit;

	public static int Main()
	{
		Scenes.Setup();
		var reader = new Thread(() => {
			string line;
			while ((line = Console.In.ReadLine()) != null) {
				input.Add(line);
			}
			input.CompleteAdding();
		}) { IsBackground = true, Name = "stdin" };
		reader.Start();

		Engine.LoadScene(0);
		last = clock.Elapsed.TotalSeconds;
		while (!quit && !Engine.QuitRequested) {
			double now = clock.Elapsed.TotalSeconds;
			Engine.Frame((float)Math.Min(now - last, MaxDelta));
			last = now;
			// One command after each frame, unless a wait is running.
			string line;
			if (clock.Elapsed.TotalSeconds >= waitUntil) {
				if (input.TryTake(out line)) {
					Commands.Run(line);
				} else if (input.IsCompleted) {
					break;
				}
			}
			double sleep = last + Step - clock.Elapsed.TotalSeconds;
			if (sleep > 0 && !quit) {
				Thread.Sleep(TimeSpan.FromSeconds(sleep));
			}
		}
		Engine.Quit();
		Console.Out.Flush();
		// The Unity player ends its process on quit, with the threads that the game and the stand-ins started.
		Environment.Exit(0);
		return 0;
	}

	// frames n: fixed steps as fast as possible; the real-time clock restarts after them.
	public static void RunFrames(int n)
	{
		for (int i = 0; i < n && !Engine.QuitRequested; i++) {
			Engine.Frame(Step);
		}
		last = clock.Elapsed.TotalSeconds;
	}

	public static void Wait(double seconds) { waitUntil = clock.Elapsed.TotalSeconds + seconds; }

	public static void Quit() { quit = true; }
}
