// Stand-in for NGUI's UIProgressBar, UISlider and UIInput: values kept, clamped and reported through onChange/onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public Transform thumb;
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected float mValue = 1f;

	// Clamped to 0..1 and snapped to numberOfSteps; onChange runs (with current set) when the value changes.
	public float value
	{
		get { return mValue; }
		set {
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1) {
				v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			if (v == mValue) {
				return;
			}
			mValue = v;
			ForceUpdate();
			if (current == null) {
				current = this;
				try {
					EventDelegate.Execute(onChange);
				} finally {
					current = null;
				}
			}
		}
	}

	// Shows the value on the foreground widget when it is a sprite (fill amount).
	public void ForceUpdate()
	{
		UIBasicSprite sp = foregroundWidget as UIBasicSprite;
		if (sp != null) {
			sp.fillAmount = mValue;
		}
	}
}

public class UISlider : UIProgressBar
{
	public float sliderValue { get { return value; } set { this.value = value; } }
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public string defaultText;
	public int characterLimit;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set {
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) {
				v = v.Substring(0, characterLimit);
			}
			if (v == mValue) {
				return;
			}
			mValue = v;
			UpdateLabel();
			Notify(onChange);
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set {
			if (value) {
				selection = this;
			} else if (selection == this) {
				selection = null;
			}
		}
	}

	void Start()
	{
		if (defaultText == null && label != null) {
			defaultText = label.text;
		}
		UpdateLabel();
	}

	void UpdateLabel()
	{
		if (label != null) {
			label.text = string.IsNullOrEmpty(mValue) && defaultText != null ? defaultText : mValue;
		}
	}

	void Notify(List<EventDelegate> list)
	{
		UIInput before = current;
		current = this;
		try {
			EventDelegate.Execute(list);
		} finally {
			current = before;
		}
	}

	// What pressing Enter does: runs onSubmit with current set.
	public void Submit() { Notify(onSubmit); }
}
