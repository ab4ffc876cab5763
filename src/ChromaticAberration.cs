/*
 * Applies a shaking chromatic-aberration image effect driven by the static ShakeValue. While
 * ShakeValue is positive, Update rolls new red, green and blue offsets each frame and decays
 * ShakeValue toward zero, and OnRenderImage passes those offsets to a material built from
 * curShader. When ShakeValue is zero or below, or no shader is set, frames are copied through
 * unchanged. ShakeValue is static, so any script can start a shake for every instance at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ChromaticAberration : MonoBehaviour
{
    public Shader curShader;
    public Vector2 Blue;
    public Vector2 Green;
    public Vector2 Red;
    Material curMaterial;

    public static float ShakeValue;
    /// <summary>
    /// Decay rate in ShakeValue units per second, so a shake that starts at 10 lasts about 2
    /// seconds.
    /// </summary>
    float IncrementalValue = 5f;

    Material material
    {
        get
        {
            // The material is created on first use and then reused. HideAndDontSave keeps it out
            // of the scene and out of saved data, so OnDisable has to destroy it.
            if (curMaterial == null)
            {
                curMaterial = new Material(curShader);
                curMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            return curMaterial;
        }
    }

    void Start()
    {
        // Disables the component on hardware without image effect support, so no effect is
        // rendered there.
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }
    }

    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        if (ShakeValue > 0)
        {
            if (curShader != null)
            {
                material.SetFloat("_AberrationOffsetXRed", Red.x);
                material.SetFloat("_AberrationOffsetYRed", Red.y);
                material.SetFloat("_AberrationOffsetXBlue", Blue.x);
                material.SetFloat("_AberrationOffsetYBlue", Blue.y);
                material.SetFloat("_AberrationOffsetXGreen", Green.x);
                material.SetFloat("_AberrationOffsetYGreen", Green.y);
                Graphics.Blit(sourceTexture, destTexture, material);
            }
            else
            {
                Graphics.Blit(sourceTexture, destTexture);
            }
        }
        else
        {
            Graphics.Blit(sourceTexture, destTexture);
        }
    }

    void Update()
    {
        if (ShakeValue > 0)
        {
            // Random.Range with floats includes both ends, and the +1 makes the range uneven. With
            // ShakeValue 3, each component is drawn from -3 to 4, which becomes -0.003 to 0.004
            // after the division below.
            Vector3 offsetX = new Vector3(Random.Range(-ShakeValue, ShakeValue + 1), Random.Range(-ShakeValue, ShakeValue + 1), Random.Range(-ShakeValue, ShakeValue + 1));
            Vector3 offsetY = new Vector3(Random.Range(-ShakeValue, ShakeValue + 1), Random.Range(-ShakeValue, ShakeValue + 1), Random.Range(-ShakeValue, ShakeValue + 1));
            offsetX /= 1000f;
            offsetY /= 1000f;

            // The X vector supplies each channel's x offset and the Y vector its y offset, one
            // component per color.
            Red.x = offsetX.x;
            Red.y = offsetY.x;
            Blue.x = offsetX.y;
            Blue.y = offsetY.y;
            Green.x = offsetX.z;
            Green.y = offsetY.z;

            ShakeValue -= IncrementalValue * Time.deltaTime;
            // Zeroes the offsets once the shake ends, so the last random values do not stay on the
            // fields. ShakeValue may end slightly below zero.
            if (ShakeValue <= 0)
            {
                Red = Vector2.zero;
                Blue = Vector2.zero;
                Green = Vector2.zero;
            }
        }
    }

    void OnDisable()
    {
        // Releases the hidden material; the material getter recreates it if the component is
        // enabled again.
        if (curMaterial)
            DestroyImmediate(curMaterial);
    }
}
