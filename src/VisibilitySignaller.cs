/*
 * Tells Target when this object's renderer is no longer seen by any camera.
 */
using UnityEngine;

class VisibilitySignaller : MonoBehaviour
{
	public IVisibilityTarget Target;

	private void OnBecameInvisible()
	{
		if (Target != null)
		{
			Target.SignalInvisible(this);
		}
	}
}
