// Stand-in for Unity Standard Assets' BloomOptimized image effect (src only looks it up with GetComponent).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : MonoBehaviour
	{
	}
}
