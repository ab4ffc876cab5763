/*
 * Shows the combo multiplier: each change clones this object to carry the new value, then shrinks
 * and fades the old object and destroys it when the fade finishes.
 */
using UnityEngine;

public class ComboChange : MonoBehaviour {

	[SerializeField]
	TweenAlpha _alphaTween;

	[SerializeField]
	TweenScale _scaleTween;

	[SerializeField]
	UILabel _comboLabel;

	static bool isAnimating;

	public static ComboChange Current;

	void Awake() {
		Current = this;
	}

	void OnDestroy() {
		if(Current == this) {
			Current = null;
		}
	}
	void Start () {
		_alphaTween.Play(true);
		_scaleTween.Play(true);
		isAnimating = true;
		EventDelegate.Add(_alphaTween.onFinished, () => {
			isAnimating = false;
		}, true);
	}
	
	public void ChangeComboTo(int comboLevel) {
		
		// Instantiating runs the clone's Awake when it is active, which makes the clone Current,
		// so the later Current references reach the clone, not this object.
		GameObject clone = GameObject.Instantiate(gameObject) as GameObject;
		clone.transform.parent = gameObject.transform.parent;
		clone.transform.localPosition = transform.localPosition;
		clone.transform.localScale = Vector3.one;
		
		HUDManagerScript.Current.LeftBar.SetLabel(Current._comboLabel);
		
		_alphaTween.from = 0;
		_alphaTween.to = _comboLabel.alpha;
		
		_scaleTween.from = Vector3.zero;
		_scaleTween.to = gameObject.transform.localScale;
		
		// Played backwards, the tweens take this object from its current alpha and scale down to
		// zero.
		_alphaTween.Play(false);
		_scaleTween.Play(false);
		
		EventDelegate.Add(_alphaTween.onFinished, () => {
			GameObject.Destroy(gameObject);
		});
		
		Current._comboLabel.text = comboLevel.ToString() + "x";
	}
}
