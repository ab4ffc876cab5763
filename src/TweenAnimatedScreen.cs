/*
 * A menu screen that opens and closes by playing every tweener in Tweens forward or backward. The
 * finish callback hangs on the longest one as a one-shot. Before playing, the first tween's
 * duration is matched to the shortest on open and the longest on close. TweenBlur sets a texture's
 * alpha to the tween factor.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using MeldeNor.kernel;


public class TweenAnimatedScreen : MenuScreen
{
	public UITweener[] Tweens;

	protected override void HandleOpen()
	{
        
		AdjustBackgroundTween(true);
		PlayTweens(true, FinishOpen);
	}

	protected override void HandleClose()
	{
		AdjustBackgroundTween(false);
		PlayTweens(false, FinishClose);
	}

	/// <summary>
	/// On ties, the earliest index wins; both getters need a non-empty Tweens.
	/// </summary>
	protected UITweener LongestTween
	{
		get
		{

			int index = 0;

			for (int i = 1; i < Tweens.Length; i++)
			{
				if (Tweens[i].duration > Tweens[index].duration)
				{
					index = i;
				}
			}
			return Tweens[index];
		}
	}

	protected UITweener ShortestTween
	{
		get
		{
			int idx = 0;

			for (int i = 1; i < Tweens.Length; i++)
			{
				if(Tweens[i].duration < Tweens[idx].duration)
				{
					idx = i;
				}
			}
			return Tweens[idx];
		}
	}
	
	/// <summary>
	/// Example with durations 0.5, 0.3 and 0.8: opening sets Tweens[0] to 0.3, and closing sets it
	/// to 0.8.
	/// </summary>
	protected void AdjustBackgroundTween(bool Shorter)
	{
		if(Tweens == null || Tweens.Length == 0)
		{
			return;
		}
		if(Shorter)
		{
			Tweens[0].duration = ShortestTween.duration;
		}
		else
		{
			Tweens[0].duration = LongestTween.duration;
		}
	}

	protected void PlayTweens(bool forward, EventDelegate.Callback Callback =null)
	{
		if(Tweens == null || Tweens.Length == 0)
		{
			FinishOpen();
			return;
		}
      
        for(int i=0; i<Tweens.Length; i++)
		{
			Tweens[i].Play(forward);
		}
		
		if(Callback!=null)
		{
            // Tied to the longest tween, so the callback comes after the others when they all
            // start together.
            EventDelegate.Add(LongestTween.onFinished, Callback, true);
		}
	}
}

public class TweenBlur : UITweener
{
	public Material BlurMaterial;
	public Material PopupMaterial;

	public RenderTexture RT = null;
	public UITexture texture = null;
	
	void Start()
	{
		StartCoroutine(CreateLocalRenderTex());
	}
	
	IEnumerator CreateLocalRenderTex()
	{
		yield return null;
	}
	
	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (factor == 0)
		{
			CreateLocalRenderTex();
		}
		
		Color tmp = texture.color;
		// Alpha follows the factor, from transparent at 0 to opaque at 1.
		tmp.a = factor;
		texture.color = tmp;
	}
}
