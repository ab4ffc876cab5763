// Stand-in for NGUI's UICamera: the entry point of taps (OnPress/OnClick sent to the touched object) and the current-event state.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
		public GameObject pressed;
	}

	// What NGUI's raycast hit reports; src reads only transform.
	public struct Hit
	{
		public Transform transform;
		public GameObject gameObject { get { return transform != null ? transform.gameObject : null; } }
	}

	public static List<UICamera> list = new List<UICamera>();
	static List<UICamera> mAll = new List<UICamera>();
	public static UICamera current;
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static GameObject hoveredObject;
	public static GameObject selectedObject;
	public static Hit lastHit;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	void Awake() { mAll.Add(this); }
	void OnDestroy() { mAll.Remove(this); }
	void OnEnable()
	{
		list.Add(this);
		if (currentCamera == null) {
			currentCamera = cachedCamera;
		}
	}
	void OnDisable() { list.Remove(this); }

	// Input is blocked when UICameras exist but all are disabled (NGUIInputManager does this), or the object cannot be hit.
	public static bool CanReceive(GameObject go)
	{
		mAll.RemoveAll(c => c == null);
		if (go == null || !go.activeInHierarchy || (mAll.Count > 0 && list.Count == 0)) {
			return false;
		}
		Collider col = go.GetComponent<Collider>();
		return col == null || col.enabled;
	}

	static void Send(GameObject go, string message, object arg)
	{
		UICamera cam = list.Count > 0 ? list[0] : null;
		UICamera prevCam = current;
		MouseOrTouch prevTouch = currentTouch;
		current = cam;
		if (cam != null) {
			currentCamera = cam.cachedCamera;
		}
		currentTouch = new MouseOrTouch { current = go, pressed = go };
		lastHit = new Hit { transform = go.transform };
		hoveredObject = go;
		try {
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		} finally {
			current = prevCam;
			currentTouch = prevTouch;
		}
	}

	// Sends OnPress(pressed) as a touch going down or up on the object would. Returns false if the touch would not reach it.
	public static bool Press(GameObject go, bool pressed)
	{
		if (!CanReceive(go)) {
			return false;
		}
		if (pressed) {
			selectedObject = go;
		}
		Send(go, "OnPress", pressed);
		return true;
	}

	// A full tap: OnPress(true), OnPress(false), then OnClick if the object is still there to be clicked.
	public static bool Tap(GameObject go)
	{
		if (!Press(go, true)) {
			return false;
		}
		if (go != null && go.activeInHierarchy) {
			Send(go, "OnPress", false);
		}
		if (CanReceive(go)) {
			Send(go, "OnClick", null);
		}
		return true;
	}
}

// Stand-in for NGUI's UIButton: runs its onClick list when the object is clicked, unless disabled.
public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public bool isEnabled
	{
		get {
			Collider col = GetComponent<Collider>();
			return enabled && (col == null || col.enabled);
		}
		set {
			Collider col = GetComponent<Collider>();
			if (col != null) {
				col.enabled = value;
			} else {
				enabled = value;
			}
		}
	}

	void OnClick()
	{
		if (current == null && isEnabled) {
			current = this;
			try {
				EventDelegate.Execute(onClick);
			} finally {
				current = null;
			}
		}
	}
}
