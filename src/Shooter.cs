/*
 * Ship addon that fires one pooled projectile from every weapon barrel at a cube, then hides and
 * virtualizes the cube. Initialize builds the pool and a barrel under each addon place of the ship
 * model; HandleUsed picks the target cube, and Shoot runs all projectiles in parallel and returns
 * them to the pool.
 */
using System;
using System.Collections;
using UnityEngine;

class Shooter : ShipAddon
{
	public GameObject Representation;

	public float Speed;

	public AudioClip Fx;

	GameObjectPool<ShooterProjectile> _pool;

	Transform[] weaponBarrels;

	public Vector3 WeaponBarrelOffset;

	public Vector3 CubeImpactOffset;

	public ShooterProjectile Projectile;

	protected override void HandleUsed(EventArgs e)
	{
		// Null args come from PressCast; collision warnings carry their cube, and any other
		// EventArgs type fires nothing.
		if (e == null)
		{
			HandleCubeEvent(GetCube());
		}
		else
		{
			CollisionWarningEventArgs collisionWarningEventArgs = e as CollisionWarningEventArgs;
			if (collisionWarningEventArgs != null)
			{
				HandleCubeEvent(collisionWarningEventArgs.Cube);
			}
		}
	}

	protected override void Initialize()
	{
		// Five projectiles are created up front, and each one runs its own set-up coroutine.
		_pool = new GameObjectPool<ShooterProjectile>(5, Projectile, base.transform);
		foreach (ShooterProjectile item in _pool)
		{
			item.Initialize();
		}
		Transform[] addonPlaces = Ship.Current.shipModelTransform.GetComponent<IngameShipAsset>().AddonPlaces;
		weaponBarrels = new Transform[addonPlaces.Length];
		for (int i = 0; i < addonPlaces.Length; i++)
		{
			// Each barrel sits at WeaponBarrelOffset in the local space of its addon place, so
			// every place gets its own muzzle point.
			weaponBarrels[i] = new GameObject("WeaponBarrel").transform;
			weaponBarrels[i].parent = addonPlaces[i];
			weaponBarrels[i].localPosition = WeaponBarrelOffset;
			weaponBarrels[i].localScale = Vector3.one;
		}
		foreach (Transform addonPlace in addonPlaces)
		{
			Transform representation = Utils.Instantiate(Representation).transform;
			representation.parent = addonPlace;
			representation.localPosition = Vector3.zero;
			representation.localScale = Vector3.one;
			representation.localEulerAngles = Vector3.zero;
		}
	}

	protected void HandleCubeEvent(CubeScript target)
	{
		// The cube is marked not hit-testable before the shot starts, so it stays untouchable
		// while the beams fly.
		target.HitTestVisible = false;
		Work.Do(Shoot(target));
	}

	protected IEnumerator Shoot(CubeScript target)
	{
		PlayAudio.Current.Play(Fx);
		ShooterProjectile[] projectiles = new ShooterProjectile[weaponBarrels.Length];
		Work[] works = new Work[weaponBarrels.Length];
		for (int i = 0; i < weaponBarrels.Length; i++)
		{
			projectiles[i] = _pool.Get();
			// Speed is passed as the duration in seconds of each shot, not as a velocity.
			works[i] = Work.Do(projectiles[i].Shoot(weaponBarrels[i], CubeImpactOffset, target.transform, Speed));
		}
		// The cube is only hidden once every barrel's projectile has finished; after that the
		// projectiles go back to the pool.
		yield return Work.WaitAll(works);
		target.SetVisible(false);
		target.VirtualizeCube();
		foreach (ShooterProjectile shooterProjectile in projectiles)
		{
			shooterProjectile.Virtualize();
		}
	}

	protected CubeScript GetCube()
	{
		return null;
	}
}
