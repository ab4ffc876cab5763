/*
 * On Awake, destroys Target when the device fails the performance check at MinimumPerformanceIndex
 * or music volume is exactly zero, then always removes itself.
 */
using System;
using MeldeNor.Framework;
using UnityEngine;

public class SpectrumDisabler : MonoBehaviour
{
    public UnityEngine.Object Target;
    public int MinimumPerformanceIndex;

    void Awake()
    {
        if(!Settings.IsPerformanceOk(MinimumPerformanceIndex ) || Settings.MusicVolume == 0.0f )
        {
            Destroy( Target );
        }

        Destroy( this );
    }
}
