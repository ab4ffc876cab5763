using UnityEngine;

class DestroyAfter : MonoBehaviour
{
    public int FrameCount;
    int FramesElapsed;

	// Update is called once per frame
	void Update () {

	    FramesElapsed++;
        // A FrameCount of 0 or 1 destroys the object on its first Update.
        if (FramesElapsed >= FrameCount) Destroy(gameObject);
	}
}
