/*
 * Turns the object toward the main camera every late update, but only while a camera sees its
 * renderer.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{

    /// <summary>
    /// Passed to LookAt as the world up vector.
    /// </summary>
    public Vector3 LookRotation;

    void LateUpdate()
    {
        transform.LookAt(Camera.main.transform, LookRotation);
    }

	void OnBecameInvisible()
	{
		enabled = false;
	}

	void OnBecameVisible()
	{
		enabled = true;
	}
}
