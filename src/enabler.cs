/*
 * A component whose Start method is empty, so it adds no behaviour of its own.
 */
using UnityEngine;

public class enabler : MonoBehaviour
{
    void Start()
    {

    }
}
