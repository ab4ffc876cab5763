// Stand-in for FORGE3D's F3DBeam effect component (global, as VFXTest.cs uses it): holds the beam length.
using UnityEngine;

public class F3DBeam : MonoBehaviour
{
	public float MaxBeamLength;
}
