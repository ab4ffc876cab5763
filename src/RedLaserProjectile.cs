/*
 * Laser visual for a Shooter projectile: a LineRenderer beam from the barrel to the cube, plus a
 * flare and muzzle flash moved to each end.
 */
using System.Collections;
using UnityEngine;

class RedLaserProjectile : ShooterProjectile
{
	public float StartWidth = 2.0f;
	public float EndWidth = 2.0f;
	
	public GameObject LaserPrefab;

	[SerializeField]
	string FlareName;

	[SerializeField]
	string MuzzleName;

	GameObject LaserBeam;
	LineRenderer LaserBeamLineRenderer;

	Transform MuzzleFlash;

	Transform ImpactFlare;

	protected override void EnableEffect(bool enabled)
	{
		LaserBeam.SetActive(enabled);
	}

	protected override IEnumerator InitRoutine()
	{
		LaserBeam = Instantiate(LaserPrefab) as GameObject;

		// GetComponentInChildren skips inactive objects, so the beam is activated while the
		// LineRenderer is looked up, then hidden until EnableEffect(true).
		LaserBeam.SetActive(true);
		yield return null;
		LaserBeamLineRenderer = LaserBeam.GetComponentInChildren<LineRenderer>();
		LaserBeam.SetActive(false);
		
		LaserBeamLineRenderer.SetWidth(StartWidth, EndWidth);
		
		// The flare and muzzle transforms are children of the beam found by the serialized names.
		ImpactFlare = LaserBeam.transform.FindChild(FlareName);
		MuzzleFlash = LaserBeam.transform.FindChild(MuzzleName);
	}

	protected override void SetImpactEffect(Vector3 position)
	{
		ImpactFlare.position = position;
	}

	protected override void SetMuzzleFlash(Vector3 position)
	{
		MuzzleFlash.position = position;
	}

	protected override void SetProjectile(Vector3 start, Vector3 end)
	{
		// Index 0 is the barrel end and index 1 the impact end of the beam.
		LaserBeamLineRenderer.SetPosition(0, start);
		LaserBeamLineRenderer.SetPosition(1, end);
	}
}
