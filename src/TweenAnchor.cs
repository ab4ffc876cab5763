/*
 * Tweens all four anchors of a UIRect between two sets of anchor points.
 */
using UnityEngine;
using LinqHack;

public class TweenAnchor : UITweener
{
	public UIRect Target;

	public UIRect.AnchorPoint FromLeft, FromRight, FromTop, FromBottom;
	public UIRect.AnchorPoint ToLeft, ToRight, ToTop, ToBottom;

	private void Awake()
	{
		// All eight anchor points must be assigned; otherwise the tween removes itself before
		// OnUpdate can use them.
		if( new UIRect.AnchorPoint[]{ FromLeft, FromRight, FromTop, FromBottom, ToLeft, ToRight, ToTop, ToBottom }.Any( obj => obj == null ) )
		{
			Debug.LogError( "TweenAnchor parameters are missing, destroying..." );
			Destroy( this );
		}
	}

	protected override void OnUpdate( float factor, bool isFinished )
	{
		// Each side interpolates its absolute and relative parts by factor, which Mathf.Lerp
		// clamps to 0..1; an absolute going from 0 to 100 is 25 at factor 0.25.
		Target.leftAnchor.Set		( Mathf.Lerp(FromLeft.absolute,   ToLeft.absolute,   factor ),
										Mathf.Lerp(FromLeft.relative,  ToLeft.relative,  factor ) );
		Target.rightAnchor.Set		( Mathf.Lerp(FromRight.absolute,  ToRight.absolute,  factor ),
										Mathf.Lerp(FromRight.relative, ToRight.relative, factor ) );
		Target.topAnchor.Set		( Mathf.Lerp(FromTop.absolute,    ToTop.absolute,    factor ),
										Mathf.Lerp(FromTop.relative,   ToTop.relative,   factor ) );
		Target.bottomAnchor.Set	( Mathf.Lerp(FromBottom.absolute, ToBottom.absolute, factor ),
										Mathf.Lerp(FromBottom.relative,ToBottom.relative,factor ) );
	}
}
