using UnityEngine;

/// <summary>
/// A screen of the menu, opened and closed by MenuManager. A subclass animates in HandleOpen and
/// HandleClose and reports the end with FinishOpen or FinishClose; MenuManager waits for that.
/// </summary>
public class MenuScreen : MonoBehaviour
{
	/// <summary>
	/// True from the start of an open or close until the screen reports it finished.
	/// </summary>
	internal bool InTransition { get; private set; }

	internal void Open()
	{
		InTransition = true;
		HandleOpen();
	}

	internal void Close()
	{
		InTransition = true;
		HandleClose();
	}

	protected virtual void HandleOpen()
	{
		FinishOpen();
	}

	protected virtual void HandleClose()
	{
		FinishClose();
	}

	protected void FinishOpen()
	{
		InTransition = false;
	}

	protected void FinishClose()
	{
		InTransition = false;
	}
}
