/*
 * Base for components that animate a shared lerp value. Lerp starts a coroutine that, each frame
 * while the condition holds, steps lerp by a rate per second and runs the callback.
 */
using System;

using UnityEngine;
using System.Collections;

public abstract class Lerpable : MonoBehaviour {
	
	protected bool breakCycle;
    
    protected float lerp;

    public void Lerp(Func<bool> condition, float lerpIncrementer, Action a) {
		StartCoroutine(_lerp(condition, lerpIncrementer, a));
	}
	
	private IEnumerator _lerp(Func<bool> condition, float lerpIncrementer, Action a) {
		// Tells any running loop on this component to stop; the yield gives it a frame to see the
		// flag. lerp is not reset, so a new run carries on from its current value.
		breakCycle = true;
		yield return null;
		
		breakCycle = false;
        
        while(condition.Invoke()) {

			if (breakCycle) {
				yield break;
			}
			
			lerp += lerpIncrementer * Time.deltaTime;

			if (a != null) {
				a();
			}
            
            yield return null;
        }
	}
}
