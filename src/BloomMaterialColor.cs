/*
 * Sets a material's color once at startup when the main camera has no BloomOptimized effect, then
 * removes this component.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class BloomMaterialColor : MonoBehaviour
{
    public Material Target;
    public Color TargetColor;
    // Use this for initialization
    void Start ()
    {
        if (Camera.main.GetComponent<BloomOptimized>() == null)
        {
            // Target is a shared material, so every renderer using it takes the new color.
            Target.color = TargetColor;
        }
        Destroy(this);
    }

}
