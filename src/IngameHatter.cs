/*
 * Holds a static handle to the in-game fade overlay. On Awake it tints its images black if the
 * previous level was Game, or white otherwise, and plays the alpha tween forward.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameHatter : MonoBehaviour
{
    #region Fields

	public static IngameHatter Current;
	
	[SerializeField] private TweenAlpha Tween;
	
	[SerializeField] private UITexture[] Images;

	#endregion

    #region Properties

	/// <summary>
	/// Returns the tween's own list, so delegates added here fire when the fade finishes.
	/// </summary>
	public List<EventDelegate> onFinished { get { return Tween.onFinished; } }

    #endregion

    #region Unity Methods

	void Awake()
	{
		Current = this;
	    
	    if (movingscript.PreviousLevel == Scene.Game)
	    {
            SetColor(Color.black);
	        Play(true);
	    }
	    else
	    {
            SetColor(Color.white);
            Play(true);
	    }
	}
	#endregion

	public void Play(bool forward)
	{
		Tween.Play(forward);
	}
	public void SetColor(Color c)
	{
		for (int i = 0; i < Images.Length; i++)
		{
			Images[i].color = c;
		}
	}

    #region Destructor
	void OnDestroy()
	{
		Current = null;
	}
    #endregion
}
