/*
 * Tweens the clip range of the UIPanel on this object, lerping between the serialized from and to
 * vectors by the tween factor.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ClipTween : UITweener {
    UIPanel panel;
    [SerializeField]
    Vector4 from;
    [SerializeField]
    Vector4 to;
    void Awake() {
        panel = GetComponent<UIPanel>();
    }
	protected override void OnUpdate(float factor, bool isFinished) {
	    panel.clipRange = Vector4.Lerp(from, to, factor);
	}
}
