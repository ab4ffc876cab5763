/*
 * Rotates the object by Direction, in degrees per second, every frame.
 */
using UnityEngine;

public class PlanetSpin : MonoBehaviour
{

    public Vector3 Direction;
    void Update()
    {
        transform.Rotate(Direction * Time.deltaTime);
    }
}
