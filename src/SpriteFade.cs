using UnityEngine;

public class SpriteFade : MonoBehaviour {
	#region Public Fields

	public TweenAlpha Source;
	public TweenAlpha Destination;

	#endregion

	/// <summary>
	/// Method to fade between two sprites with the alpha blending.
	/// </summary>
	/// <param name="toDestination">Boolean if we should play the destination in the forward direction in animation.</param>
	public void Fade(bool toDestination) {
		if (Source == null || Destination == null)
			return;

		// The two tweens play in opposite directions: true reveals Destination and hides Source,
		// false does the reverse.
		Source.Play (!toDestination);
		Destination.Play (toDestination);
	} //Fade
}
