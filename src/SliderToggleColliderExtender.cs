/*
 * Forwards presses on this collider to the slider toggle thumb, so they act like presses on the
 * thumb.
 */
using UnityEngine;

public class SliderToggleColliderExtender : MonoBehaviour
{
    [SerializeField]
    private SliderToggleThumb Thumb;

    void OnPress(bool pressed)
    {
        this.Thumb.OnPress(pressed);
    }
}
