/*
 * Swaps the shown rank medal with an animated hand-over. When the rank is new, the medal clones
 * itself; the clone becomes Current, shows the new icon and plays its appear tweens from Start,
 * while the old medal plays its tweens backwards and destroys itself. LastRank is static, so the
 * same rank is ignored across instances.
 */
using UnityEngine;

public class MedalChange : MonoBehaviour
{
    public static int LastRank = 0;

	public static MedalChange Current;
	public TweenAlpha DisappearAnimation;
	public TweenScale ShrinkAnimation;
	public UISprite MedalSprite;
    public bool GodModeOn;

    void Awake()
    {
        GodModeOn = false;
        Current = this;
    }
    void OnDestroy()
    {
        // Clears Current only if it still points here, so destroying the outgoing medal leaves the
        // clone that replaced it in place.
        if (Current == this)
        {
            Current = null;
        }
    }

    void Start()
    {
        DisappearAnimation.ResetToBeginning();
        ShrinkAnimation.ResetToBeginning();

        DisappearAnimation.Play(true);
        ShrinkAnimation.Play(true);
    }


    public void SetRank(int Rank)
    {
        if (Rank == LastRank)
        {
            return;
        }

        LastRank = Rank;

        // For an active object, Instantiate runs the clone's Awake at once, which sets Current to
        // the clone, so Current.SetIcon below changes the new medal and not this one.
        var GO = Instantiate(this.gameObject) as GameObject;
        GO.transform.parent = this.gameObject.transform.parent;
        GO.transform.localPosition = this.transform.localPosition;
        GO.transform.localScale = Vector3.one;

        Current.SetIcon(Rank);
        DisappearAnimation.to = 255f;
        DisappearAnimation.from = 0f;
        ShrinkAnimation.to = this.gameObject.transform.localScale;
        ShrinkAnimation.from = new Vector3(0f, 0f, 0f);
        // The shrink ends 0.01 seconds before the fade, and the fade's onFinished destroys this
        // object.
        ShrinkAnimation.duration = DisappearAnimation.duration - 0.01f;
        DisappearAnimation.Play(false);
        ShrinkAnimation.Play(false);
        EventDelegate.Add(DisappearAnimation.onFinished, () =>
        {
            Destroy(this.gameObject);
        }, true);
    }

    public void SetIcon(int rank){
        // rank indexes MedalSpriteNames directly, so it must lie within that array.
        MedalSprite.spriteName = ProgressionData.MedalSpriteNames[rank];
    }
}
