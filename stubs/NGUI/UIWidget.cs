// Stand-in for NGUI's UIRect, UIWidget and the widget types (sprite, label, texture): they hold their state, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			Set(relative, absolute);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;
	[SerializeField] protected float mAlpha = 1f;

	public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }

	public bool isAnchored { get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; } }

	// Anchors are kept as data; no layout is computed from them.
	public void SetAnchor(Transform t)
	{
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
	}

	public void SetAnchor(GameObject go) { SetAnchor(go != null ? go.transform : null); }

	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		SetAnchor(go);
		leftAnchor.Set(0f, left);
		bottomAnchor.Set(0f, bottom);
		rightAnchor.Set(1f, right);
		topAnchor.Set(1f, top);
	}

	public void ResetAnchors() { }
	public void UpdateAnchors() { }
	public void Update() { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int width = 100;
	public int height = 100;
	public int depth;

	public override float alpha { get { return color.a; } set { color.a = value; } }

	public Vector2 localSize { get { return new Vector2(width, height); } }

	// x: 0 left .. 1 right, y: 0 bottom .. 1 top.
	public Vector2 pivotOffset
	{
		get {
			int p = (int)pivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	/// <summary>
	/// Only the widget's own color alpha is checked here. NGUI's isVisible also needs its alpha and
	/// panel visibility flags and uses the final alpha inherited from parent rects.
	/// </summary>
	public bool isVisible { get { return enabled && gameObject.activeInHierarchy && color.a > 0.001f; } }

	// Corners in world space: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] worldCorners
	{
		get {
			Vector2 po = pivotOffset;
			float x0 = -po.x * width, y0 = -po.y * height, x1 = x0 + width, y1 = y0 + height;
			Transform t = transform;
			return new Vector3[] { t.TransformPoint(new Vector3(x0, y0, 0f)), t.TransformPoint(new Vector3(x0, y1, 0f)), t.TransformPoint(new Vector3(x1, y1, 0f)), t.TransformPoint(new Vector3(x1, y0, 0f)) };
		}
	}

	/// <summary>
	/// Both arguments are ignored and the current isVisible is returned. NGUI's UpdateVisibility
	/// stores them as the widget's visibility flags and returns whether either changed.
	/// </summary>
	public bool UpdateVisibility(bool visibleByAlpha, bool visibleByPanel) { return isVisible; }
	public void MarkAsChanged() { }
	public void SetDirty() { }
	public void ParentHasChanged() { }
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	public Type type = Type.Simple;
	public FillDirection fillDirection = FillDirection.Radial360;
	public Flip flip = Flip.Nothing;
	public bool invert;
	[SerializeField] float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	public string text = "";
	public int fontSize = 16;
	public Overflow overflowMethod = Overflow.ShrinkContent;
	public bool supportEncoding = true;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f, 1f);
}

// Stand-in for NGUI's UIPanel: alpha, depth and the clip region as data.
public class UIPanel : UIRect
{
	public int depth;
	public Vector2 clipOffset;
	public Vector4 baseClipRegion;

	public Vector4 clipRange { get { return baseClipRegion; } set { baseClipRegion = value; } }

	public Vector4 finalClipRegion { get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); } }

	/// <summary>
	/// The list is built anew on each read from active child widgets, so widgets under nested
	/// panels are included. NGUI keeps a list of only the widgets registered with this panel.
	/// </summary>
	public List<UIWidget> widgets { get { return new List<UIWidget>(GetComponentsInChildren<UIWidget>(false)); } }

	public void Refresh() { }
	public void SetDirty() { }
	public void Invalidate(bool includeChildren) { }
}

// Stand-in for NGUI's UIDrawCall (nothing is drawn).
public class UIDrawCall : MonoBehaviour
{
	public static void ReleaseInactive() { }
}

// Stand-in for NGUI's UIRoot: the roots of the UI, listed while enabled.
public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();
	public int manualHeight = 720;

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}

// Stand-in for NGUI's UIAnchor: settings kept, no layout.
public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera;
	public GameObject container;
	public UIWidget widgetContainer;
	public Side side = Side.Center;
	public Vector2 relativeOffset;
	public Vector2 pixelOffset;

	public void ForceUpdate() { }
}

// Stand-in for NGUI's UIStretch: settings kept, no layout.
public class UIStretch : MonoBehaviour
{
	public enum Style { None, Horizontal, Vertical, Both, BasedOnHeight, FillKeepingRatio, FitInternalKeepingRatio }

	public Camera uiCamera;
	public GameObject container;
	public Style style = Style.None;
	public Vector2 relativeSize = new Vector2(1f, 1f);

	public void ForceUpdate() { }
}
