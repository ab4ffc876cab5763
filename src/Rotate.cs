using UnityEngine;

/// <summary>
/// This script has a simply purpose. It simply auto-rotates an object
/// along a certain axial direction.
/// </summary>
/// 
public class Rotate : MonoBehaviour
{
    public Vector3 Amount;
    void Update()
    {
        // Amount is degrees per second, scaled by frame time. For example, (0,0,90) turns a
        // quarter circle each second.
        transform.Rotate(Amount * Time.deltaTime);
    }
}
