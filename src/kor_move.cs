using UnityEngine;

/// <summary>
/// Bobs the object up and down over time.
/// </summary>
public class kor_move : MonoBehaviour {
	private float time;

	// Update is called once per frame
	void Update () {
		time += Time.deltaTime;
		// Y runs between -1/6 and 1/6 (about ±0.167) with a period of 2π, about 6.28 seconds. X
		// and Z are kept.
		transform.position = new Vector3(transform.position.x, Mathf.Sin (time) / 6, transform.position.z);
	}
}
