/*
 * Moves a selector sprite to a target local position, either tweened from where it currently is or
 * placed instantly.
 */
using UnityEngine;

public class SelectorSprite : MonoBehaviour
{
    public static SelectorSprite Current;

    [SerializeField]
    private TweenPosition Tween;

    public void Awake()
    {
        Current = this;
    }

    private void OnDestroy()
    {
        Current = null;
    }

    public void Play(GameObject go)
    {
        Tween.to = go.transform.localPosition;
        // The start point is taken from the current position each time, so a move that interrupts
        // a tween starts from where the sprite stopped.
        Tween.from = gameObject.transform.localPosition;
        Tween.ResetToBeginning();
        Tween.PlayForward();
    }

    public void Play(Vector3 target)
    {
        Tween.to = target;
        Tween.from = gameObject.transform.localPosition;
        Tween.ResetToBeginning();
        Tween.PlayForward();
    }

    public void PlaceSelectorTo(Vector3 target)
    {
        transform.localPosition = target;
    }
}
