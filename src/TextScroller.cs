/*
 * Slides a label into view showing a gain value, counts the number down to zero, and then slides
 * the label back out.
 */
using System.Collections;
using Unity = UnityEngine;

class TextScroller : Unity.MonoBehaviour
{
	public TweenPosition TextTweener;
	public UILabel BottomLabel;

	public void TweenIn(GainObject gain)
	{
		TextTweener.from = new Unity.Vector3(0f, (float)-BottomLabel.height, 0f);
		TextTweener.to = Unity.Vector3.zero;
		TextTweener.Play(true);
		BottomLabel.text = gain.value.ToString();

		// Runs the count-down alongside the tween.
		Work.Do(HandleGain(gain), true);
	}

	public void TweenOut()
	{
		TextTweener.to = Unity.Vector3.zero;
		TextTweener.from = new Unity.Vector3(0f, (float)BottomLabel.height, 0f);
		TextTweener.Play(false);
	}

	IEnumerator HandleGain(GainObject gain)
	{
		var GainHandling = Work.Do(SpinPoints(gain), true);
		yield return GainHandling;

		TweenOut();
	}

	IEnumerator SpinPoints(GainObject gain)
	{
		// After a half-second pause the count runs for about one second at speed 1.
		yield return Work.Delay(0.5f);
		float speed = 1f;
		float tParam = 0;
		while (tParam <= 1)
		{
			tParam += Unity.Time.deltaTime * speed;
			// For example, gain 100 at tParam 0.25 shows 75; CeilToInt rounds any fraction up.
			int value = Unity.Mathf.CeilToInt(Unity.Mathf.Lerp(gain.value, 0, tParam));
			BottomLabel.text = value.ToString();
			yield return null;
		}
		// Ensures the label ends exactly at zero.
		BottomLabel.text = "0";
	}
}
