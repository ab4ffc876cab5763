using UnityEngine;

/// <summary>
/// What a cube looks like and what collecting it does.
/// </summary>
internal interface ICubeLogic
{
	Mesh GetMesh(int lod);
	void Collect(CubeScript cube);
}
