using System;
using UnityEngine;

/// <summary>
/// Resizes the fillamount of a UITexture uppon screen aspect ratio
/// </summary>
public class ClipTextureFillResizer : MonoBehaviour
{
    /// <summary>
    /// The textures
    /// </summary>
    public UITexture[] Textures;
    /// <summary>
    /// The corresponding aspect ratios
    /// </summary>
    public float[] Aspects;
    /// <summary>
    /// The corresponding fillvalues
    /// </summary>
    public float[] Values;

    void Start()
    {
        Resize();
    }

    void Resize()
    {
        var aspect = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
        // The aspect is rounded to one decimal: 1920x1080 gives 1.777..., which becomes 1.8.
        // Entries in Aspects must be written the same way to match.
        var aspectFloat = (Single)System.Math.Round(aspect, 1);
        // Aspects and Values are paired by index. The first match wins, and no match leaves every
        // fill amount unchanged.
        for (int i = 0; i < Aspects.Length; i++)
        {
            if (Mathf.Approximately(aspectFloat, Aspects[i]))
            {
                foreach (var texture in Textures)
                {
                    texture.fillAmount = Values[i];
                }

                break;
            }
        }
    }
}
