using UnityEngine;

/// <summary>
/// A loading spinner: while playing it turns its transform. ShowError stops it and shows the error
/// mark in place of the spinner.
/// </summary>
public class LoadingRotation : MonoBehaviour
{
	public UIAnchor Anchor;
	/// <summary>
	/// The spinner sprite.
	/// </summary>
	public UIWidget Widget;
	/// <summary>
	/// Shown instead of the spinner after a failed load.
	/// </summary>
	public UIWidget Error;
	/// <summary>
	/// Degrees per second, clockwise.
	/// </summary>
	public float Speed = 360f;

	private bool _playing;

	void Update()
	{
		if (_playing) {
			transform.Rotate(0f, 0f, -Speed * Time.deltaTime);
		}
	}

	public void Play()
	{
		Play(true);
	}

	public void Play(bool play)
	{
		_playing = play;
	}

	public void Pause()
	{
		_playing = false;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		Widget.enabled = true;
		Error.gameObject.SetActive(false);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void ShowAndPlay()
	{
		Show();
		Play();
	}

	public void ShowError()
	{
		Show();
		Pause();
		transform.localRotation = Quaternion.identity;
		Widget.enabled = false;
		Error.gameObject.SetActive(true);
	}
}
