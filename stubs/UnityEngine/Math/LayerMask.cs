// Stand-in for the Unity engine's LayerMask (layer bit masks and the built-in layer names).
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		public int value;

		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };

		public static int NameToLayer(string name) => name == null ? -1 : System.Array.IndexOf(s_Names, name);
	}
}
