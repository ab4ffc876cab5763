/*
 * Pressing A spawns a beam effect under Parent and aims it at Target. It then sets the line end
 * and the beam length so both reach Target.
 */
using UnityEngine;
using LinqHack;

public class VFXTest : MonoBehaviour
{
	public Transform VFXToSpawn;
	public Transform Parent;
	public Transform Target;
	public Vector3 VFXLocalPosition;
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.A))
			Spawn();
	}

	private bool isShooting = false;
	private void Spawn()
	{
		var spawned = Instantiate(VFXToSpawn);
		spawned.parent = Parent;
		spawned.localScale = Vector3.one;
		spawned.localPosition = VFXLocalPosition;
		spawned.localRotation = Quaternion.identity;

		spawned.LookAt(Target);
		
		LineRenderer lr = spawned.GetComponentInChildren<LineRenderer>();
		// Line point index 1 is moved to Target's world position.
		lr.SetPosition(1, Target.position);
		
		F3DBeam beam = spawned.GetComponentInChildren<F3DBeam>();
		// The beam length is set to the world distance from the spawned effect to Target.
		beam.MaxBeamLength = Vector3.Distance(spawned.transform.position, Target.position);
	}
}
