/*
 * Disables this object's collider on every frame whose number divides by 30.
 */
using UnityEngine;

public class juststayoff : MonoBehaviour
{
    void Update()
    {
        if (Time.frameCount % 30 == 0)
            GetComponent<Collider>().enabled = false;
    }
}
