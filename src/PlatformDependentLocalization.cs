using UnityEngine;

[ExecuteInEditMode]
public class PlatformDependentLocalization : MonoBehaviour {
	public string IOSKey;
	public string AndroidKey;
	public UILocalize LocalizationScript;

	void Awake() {
		if (LocalizationScript == null) {
			LocalizationScript = GetComponent<UILocalize>();
		} //if
	} //Awake

	void Start() {
		if (LocalizationScript != null) {
#if UNITY_IPHONE
				LocalizationScript.key = IOSKey;
#else
				LocalizationScript.key = AndroidKey;
#endif
				Utils.Localize(LocalizationScript);
		} //if
	} //Start
}
