// The tutorial's part of the scenes: push registration under EntryPoint, the menu's hints, the tutorial level in the game scene, and the debug objects.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	// Push registration lives with the persistent services; it uploads the token once Online.
	static partial void LauncherTutorial(GameObject entry)
	{
		entry.AddComponent<PushRegister>();
	}
}
