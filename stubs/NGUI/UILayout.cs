// Stand-in for NGUI's UIGrid, UITable, UIScrollView, UIDragScrollView and UICenterOnChild: children are placed for real, scrolling is kept as data.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow;
	public OnReposition onReposition;

	public List<Transform> GetChildList() { return NGUITools.GetChildList(transform, hideInactive, sorting == Sorting.Alphabetic); }

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}

	// Child i goes to cell (i % maxPerLine, i / maxPerLine) along the arrangement; x grows right, y grows down.
	public void Reposition()
	{
		List<Transform> children = GetChildList();
		for (int i = 0; i < children.Count; ++i) {
			int a = maxPerLine > 0 ? i % maxPerLine : i, b = maxPerLine > 0 ? i / maxPerLine : 0;
			float z = children[i].localPosition.z;
			children[i].localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * a, -cellHeight * b, z) : new Vector3(cellWidth * b, -cellHeight * a, z);
		}
		if (onReposition != null) {
			onReposition();
		}
	}
}

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();

	public int columns;
	public Vector2 padding;
	public bool hideInactive = true;
	public bool sorting;
	public bool repositionNow;
	public OnReposition onReposition;

	public List<Transform> GetChildList() { return NGUITools.GetChildList(transform, hideInactive, sorting); }

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}

	// Rows and columns sized by their largest child's widget bounds; each child's top-left corner is put at its cell's.
	public void Reposition()
	{
		List<Transform> children = GetChildList();
		int cols = columns > 0 ? columns : children.Count;
		int rows = cols > 0 ? (children.Count + cols - 1) / cols : 0;
		Bounds[] b = new Bounds[children.Count];
		float[] colW = new float[cols], rowH = new float[rows];
		for (int i = 0; i < children.Count; ++i) {
			b[i] = NGUIMath.CalculateRelativeWidgetBounds(transform, children[i]);
			colW[i % cols] = Mathf.Max(colW[i % cols], b[i].size.x + padding.x * 2f);
			rowH[i / cols] = Mathf.Max(rowH[i / cols], b[i].size.y + padding.y * 2f);
		}
		float y = 0f;
		for (int r = 0; r < rows; ++r) {
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < children.Count; ++c) {
				int i = r * cols + c;
				Vector3 p = children[i].localPosition;
				children[i].localPosition = new Vector3(p.x + x + padding.x - b[i].min.x, p.y + y - padding.y - b[i].max.y, p.z);
				x += colW[c];
			}
			y -= rowH[r];
		}
		if (onReposition != null) {
			onReposition();
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public List<EventDelegate> onDragFinished = new List<EventDelegate>();
	UIPanel mPanel;
	bool mHome;
	Vector3 mHomePosition;
	Vector2 mHomeOffset;

	public UIPanel panel
	{
		get {
			if (mPanel == null) {
				mPanel = GetComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	void Start() { Remember(); }

	// The start position, taken once the scene has set the view up, is where ResetPosition returns to.
	void Remember()
	{
		if (!mHome && panel != null) {
			mHome = true;
			mHomePosition = transform.localPosition;
			mHomeOffset = mPanel.clipOffset;
		}
	}

	// Moves the content by a local offset; the clip offset follows so the visible region stays in place.
	public void MoveRelative(Vector3 relative)
	{
		Remember();
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(p.x + relative.x, p.y + relative.y, p.z + relative.z);
		if (panel != null) {
			panel.clipOffset = new Vector2(panel.clipOffset.x - relative.x, panel.clipOffset.y - relative.y);
		}
	}

	public void ResetPosition()
	{
		Remember();
		if (panel == null) {
			return;
		}
		transform.localPosition = mHomePosition;
		panel.clipOffset = mHomeOffset;
	}

	public void UpdatePosition() { }
	public void DisableSpring() { }
	public void RestrictWithinBounds(bool instant) { }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) {
			scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		}
	}
}

// Centers the scroll view on a child: the panel moves at once and onCenter reports the child.
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
	public GameObject centeredObject;

	void Start() { Recenter(); }

	UIScrollView scrollView { get { return NGUITools.FindInParents<UIScrollView>(gameObject); } }

	// The view's centre in world space: the clip region's centre shifted by the clip offset.
	Vector3 ViewCenter(UIScrollView sv)
	{
		Vector4 r = sv.panel != null ? sv.panel.finalClipRegion : new Vector4();
		return sv.transform.TransformPoint(new Vector3(r.x, r.y, 0f));
	}

	public void Recenter()
	{
		UIScrollView sv = scrollView;
		if (sv == null) {
			return;
		}
		Vector3 c = ViewCenter(sv);
		Transform best = null;
		float bestDist = float.MaxValue;
		foreach (Transform t in NGUITools.GetChildList(transform, true, false)) {
			float dx = t.position.x - c.x, dy = t.position.y - c.y, d = dx * dx + dy * dy;
			if (d < bestDist) {
				bestDist = d;
				best = t;
			}
		}
		if (best != null) {
			CenterOn(best);
		}
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = scrollView;
		if (sv != null && target != null) {
			Vector3 off = sv.transform.InverseTransformPoint(ViewCenter(sv)) - sv.transform.InverseTransformPoint(target.position);
			if (sv.movement == UIScrollView.Movement.Horizontal) {
				off.y = 0f;
			} else if (sv.movement == UIScrollView.Movement.Vertical) {
				off.x = 0f;
			}
			off.z = 0f;
			sv.MoveRelative(off);
		}
		centeredObject = target != null ? target.gameObject : null;
		if (onCenter != null) {
			onCenter(centeredObject);
		}
	}
}
