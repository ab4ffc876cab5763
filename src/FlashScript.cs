/*
 * Fades a coloured overlay on this object's material while its Animation plays. Flash starts the
 * clip. While IsAnimating is set, each UpdateColors call blends the current ship's flash surface
 * and outside colours by AnimationPhase and takes the alpha from Curve, until AnimationEnded
 * clears the flag.
 */
using UnityEngine;

public class FlashScript : MonoBehaviour
{
    private Transform _selfTransform;

    public Material Material;

    private Renderer _selfRenderer;

    public Material Savok;

    float _timer;
    public float Speed;
    public AnimationCurve Curve;

    public bool IsAnimating;

    public static Color OutsideColor;

    public static Color SurfaceColor;

    Animation _animation;

    public float AnimationPhase;

    private Color tempColor;

    void Awake()
    {
        // Renderer.material gives this object its own material copy, so the colour changes affect
        // only this object.
        Material = transform.GetComponent<Renderer>().material;
        _animation = GetComponent<Animation>();
    }

    public void Flash()
    {
        IsAnimating = true;
        _animation.Play();
    }

    public void UpdateColors()
    {
        if (IsAnimating)
        {   
            tempColor = Color.Lerp(Ship.Current.FlashSurfaceColor, Ship.Current.FlashOutsideColor, AnimationPhase);

            Material.SetColor("_Color2", new Color(tempColor.r, tempColor.g, tempColor.b, Mathf.Lerp(0, 1, Curve.Evaluate(AnimationPhase))));
        }
    }

    public void AnimationEnded()
    {
        IsAnimating = false;
    }
}
