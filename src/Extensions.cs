/*
 * Extension form of Utils.GetInstanceMesh, so a transform can call it directly.
 */
using UnityEngine;

namespace Extensions
{
	public static class TransformExtensions
	{
		public static Mesh GetInstanceMesh(this Transform transform)
		{
			return Utils.GetInstanceMesh(transform);
		}
	}
}
