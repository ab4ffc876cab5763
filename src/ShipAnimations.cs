/*
 * Ending sequence run as a coroutine on start: the ship flies 65 units forward, its model children
 * are destroyed, it waits, the screen fades to black through solid and the menu scene loads.
 * Current is the single instance, set in Awake and cleared in OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class ShipAnimations : MonoBehaviour
{
    public static ShipAnimations Current;
	
	[SerializeField]
	UISprite solid;

    public IEnumerator Start()
    {
        float lerpValue = 0;
        float fromPositionZ = Ship.Current.Position.z;
        float fromPositionX = Ship.Current.Position.x;
        bool animationIsPlaying = false;
        while (lerpValue < 1)
        {
            // Lerp clamps t, so with Pow(lerp, 0.4) * 2 the x reaches 0 once lerpValue is about
            // 0.18, while z keeps moving for the whole second.
            Ship.Current.Position = new Vector3(Mathf.Lerp(fromPositionX, 0, Mathf.Pow(lerpValue,0.4f) * 2), Ship.Current.Position.y, Mathf.Lerp(fromPositionZ, fromPositionZ + 65, lerpValue));
            if (!animationIsPlaying)
            {
                animationIsPlaying = true;

            }
            lerpValue += 1 * Time.deltaTime;
            Ship.Current.LocalEulerAngles = new Vector3(0, 0, Ship.Current.MoveRotation);
            Ship.Current.lastposition = Ship.Current.Position.x;
            yield return null;
        }
        lerpValue = 0;
        // Destroy is deferred to the end of the frame, so childCount and the indices stay valid
        // while the loop runs.
        for (int i = 0; i < Ship.Current.transform.childCount; i++)
        {
            Destroy(Ship.Current.transform.GetChild(i).gameObject);
        }
        // At 1.5 per second this pause lasts about 0.67 seconds.
        while (lerpValue < 1)//várakozás
        {
            lerpValue += 1.5f * Time.deltaTime;
            yield return null;
        }
        lerpValue = 0;
		while (lerpValue < 1)//elsötétítés
		{
			solid.color = Color.Lerp(Color.clear, Color.black, lerpValue);
			lerpValue += 1 * Time.deltaTime;
			yield return null;
		}
		movingscript.LoadScene(Scene.Menu);
    }

    void OnDestroy()
    {
        Current = null;
    }

    void Awake()
    {
        Current = this;
    }
}
