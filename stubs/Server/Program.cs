// Stand-in for the game's web server: the console entry, serving GAME_SERVER until killed.
using System;
using System.Threading;

namespace GameServerStandIn
{
	static class Program
	{
		static void Main()
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(url)) {
				url = "http://127.0.0.1:5080/zalvora";
			}
			var server = new GameServer { Log = Console.Out };
			server.Start(url);
			Console.WriteLine("Game server stand-in listening on " + server.BaseUrl);
			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.WaitOne();
			server.Stop();
		}
	}
}
