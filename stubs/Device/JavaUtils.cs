// Stand-in for the game's Java plugin class com.meldenor.zalvora.Utils: runs a runnable on a new background thread.
using System;
using System.Threading;
using UnityEngine;

namespace Device
{
	[JavaClass("com.meldenor.zalvora.Utils")]
	public static class JavaUtils
	{
		public static void StartRunnable(AndroidJavaRunnable runnable)
		{
			var thread = new Thread(() => {
				try {
					runnable();
				} catch (Exception e) {
					// A Java thread would die with it; here it is logged and the program goes on.
					UnityEngine.Debug.LogException(e);
				}
			});
			thread.IsBackground = true;
			thread.Name = "Java runnable";
			thread.Start();
		}
	}
}
