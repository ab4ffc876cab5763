/*
 * Every frame sets the emitter's minSize to its maxSize, so particles emit at one size.
 */
using UnityEngine;

public class egyenloseg : MonoBehaviour {
public ParticleEmitter emitter;

void Update(){
	emitter.minSize = emitter.maxSize;
}
}
