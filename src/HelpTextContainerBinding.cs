/*
 * Copies this component's help-panel references into static fields in Awake; if several instances
 * exist, the last one to wake wins.
 */
using UnityEngine;

public class HelpTextContainerBinding : MonoBehaviour {
	
	public TweenPosition BindedPanel;

    public UILocalize title;
    public UILocalize text;
    public UILabel label;

	public static UILocalize _title;
    public static UILocalize _text;
    public static UILabel _label;
	public static TweenPosition _current;

	void Awake () {
		_title = title;
        _text = text;
        _label = label;
		_current = BindedPanel;
	}
}
