/*
 * Activates Target once, Delay seconds after Awake, through a coroutine on this component.
 */
using System.Collections;
using UnityEngine;

public class TimedEnabler : MonoBehaviour {

	public float Delay;
	public GameObject Target;

	void Awake() {
		StartCoroutine (EnableObject ());
	}

	IEnumerator EnableObject() {
		yield return new WaitForSeconds (Delay);
		Target.SetActive (true);
	}

}
