/*
 * Base for pooled projectile visuals: Shoot keeps the effect pointed from a barrel at a moving
 * cube for a set time, and subclasses draw it through the virtual hooks.
 */
using System.Collections;
using UnityEngine;


class ShooterProjectile : MonoPoolObject
{
	public void Initialize()
	{
		Work.Do(InitRoutine());
	}

	protected virtual IEnumerator InitRoutine() { yield break; }

	public IEnumerator Shoot(Transform barrel, Vector3 impactOffset, Transform cube, float duration)
	{
		float lerpValue = 0;
		transform.rotation = Ship.Current.transform.rotation;
		EnableEffect(true);
		while (lerpValue < 1)
		{
			// Over duration seconds, e.g. 0.5, the loop runs about half a second; with 0 the value
			// becomes infinite and the loop stops after one frame.
			lerpValue += Time.deltaTime / duration;
			// The target is recomputed each frame in the cube's own axes from impactOffset z and
			// y; the x part is not used.
			Vector3 back = cube.forward*impactOffset.z;
			Vector3 up = cube.up * impactOffset.y;

			Vector3 targetPosition = cube.position + (back+up);
			SetProjectile(barrel.position, targetPosition);
			SetMuzzleFlash(barrel.position);
			SetImpactEffect(targetPosition);

			yield return null;
		}
		EnableEffect(false);
	}

	protected virtual void EnableEffect(bool enabled)
	{
	}

	protected virtual void SetProjectile(Vector3 start, Vector3 end)
	{
	}

	protected virtual void SetMuzzleFlash(Vector3 position)
	{
	}

	protected virtual void SetImpactEffect(Vector3 position)
	{
	}
}
