/*
 * While Settings.Tutorial.TutorialQuest is false, shows the fade texture when enabled and hides it
 * on click.
 */
using MeldeNor.kernel;

public class TutorialOverlay : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField]
	private UITexture _fadeTexture;

	private void OnEnable()
	{
		if(!Settings.Tutorial.TutorialQuest)
		{
			_fadeTexture.gameObject.SetActive(true);
		}
	}

	private void OnClick()
	{
		if (!Settings.Tutorial.TutorialQuest)
		{
			_fadeTexture.gameObject.SetActive(false);
		}
	}
}
