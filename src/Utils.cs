using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Prime31;
using UnityEngine;

/*
 * Since default unity mono doesn't support passing managed objects to native through delegates, we use
 * this attribute to switch around the functions usually exposed to delegates.
 */

internal static class Utils
{
	public const bool InEditorFast =
#if UNITY_EDITOR
 true
#else
		false
#endif
		;

	[ThreadStatic]
	public static bool IsMainThread;

	public static bool OnWindows
	{
		get { return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor; }
	}

	public static bool Is64Bit
	{
		get { return IntPtr.Size == 8; }
	}

	public static bool InEditor
	{
		get { return Application.isEditor; }
	}

	public static void Assert(bool condition, string message)
	{
		if(!condition)
		{
			throw new AssertException(message);
		}
	}

	public static bool NullAny(params object[] objs)
	{
		if(objs == null || objs.Length == 0)
		{
			return true;
		}

		for(int i = 0; i < objs.Length; i++)
		{
			if(objs[i] == null)
			{
				return true;
			}
		}

		return false;
	}

	public static bool IsNullOrEmpty<T>(this T[] array)
	{
		return array == null || array.Length == 0;
	}

	public static void AssertHard(bool condition, string message)
	{
		if(!condition)
		{
			Debug.LogError("ASSERTION FAILED: " + message);
			XCode.Abort();
		}
	}

	public static int Clamp(int value, int min, int max)
	{
		if(value < min)
			return min;
		if(value > max)
			return max;

		return value;
	}

	public static string Localize(this string str)
	{
		return Localization.Get(str);
	}

	public static void SetLayerRecursively(this GameObject obj, int newLayer)
	{
		if(null == obj)
			return;

		obj.layer = newLayer;

		foreach(Transform child in obj.transform)
		{
			if(null == child)
				continue;

			SetLayerRecursively(child.gameObject, newLayer);
		}
	}

	public static int GetMinutes(float duration)
	{
		return Mathf.RoundToInt(duration) / 60;
	}

	public static int GetSeconds(float duration)
	{
		return Mathf.RoundToInt(duration) % 60;
	}

	public static string GetPrintedDuration(float duration)
	{
		return string.Format("{0:0}:{1:00}", GetMinutes(duration), GetSeconds(duration));
	}

	public static void SetAllWidgetEnabledProperty(GameObject parent, bool state)
	{
		UIWidget[] widgets = parent.GetComponentsInChildren<UIWidget>();

		foreach(UIWidget widget in widgets)
		{
			widget.enabled = state;
		}
	}

	// finds selected component in children (quite like GetComponentInChildren only first level children are counted before deep digging begins)
	public static T GetComponent_InChildren<T>(this Transform tr) where T : Component
	{
		foreach(Component c in tr)
		{
			T t = c.GetComponent<T>();
			if(t != null)
			{
				return t;
			}
		}
		int n = tr.childCount;
		for(int i = 0; i < n; i++)
		{
			T t = GetComponent_InChildren<T>(tr.GetChild(i));

			if(t != null)
			{
				return t;
			}
		}
		return null;
	}

	public static void Play(this UITweener tweener, bool forward, bool instantly = false)
	{
		if(instantly)
		{
			tweener.Sample(forward ? 1f : 0f, true);
			tweener.enabled = false;
		}
		else
		{
			tweener.Play(forward);
		}
	}

	public static void ActuallyResetToBeginning(this UITweener tweener, bool sample = false)
	{
		tweener.enabled = false;
		tweener.tweenFactor = 0f;
		if(sample)
        {
			tweener.Sample(0f, false);
        }
	}

	public static void ArrayDebug<T>(T[] arr, string text, bool printItems = false)
	{
		bool isNull = arr == null;
		Printf("{0} array is null: {1}", text, isNull);
		if(!isNull)
		{
			Printf("{0} array length: {1}", text, arr.Length);
			try
			{
				for(int i = 0; i < arr.Length; i++)
				{
					bool itemNull = arr[i] == null;
					if(itemNull)
					{
						Printf("arr[{0}] is null", i);
					}
					else if(printItems)
					{
						Printf("arr[{0}]: {1}", i, arr[i]);
					}
				}
			}
			catch(Exception e)
			{
				Printf("Something went wrong while debugging array: {0}\n{1}", e.Message, e.StackTrace);
			}
		}
	}

	public static float GetDistanceFrom(this Vector3 position, Vector3 vec)
	{
		return Vector3.Distance(position, vec);
	}

	public static Bounds GetBounds(this Transform trans)
	{
		Renderer renderer = trans.GetComponent<Renderer>();

		if(renderer != null)
		{
			return renderer.bounds;
		}

		Renderer[] renderers = trans.GetComponentsInChildren<Renderer>(true);

		Bounds bounds = renderers.Length > 0 ? renderers[0].bounds : new Bounds();

		foreach(Renderer r in renderers)
		{
			bounds.Encapsulate(r.bounds);
		}

		return bounds;
	}

	public static bool DebugDrawBounds(this Bounds bounds)
	{
		return DebugDrawCuboid(GetBoundsPoints(bounds));
	}

	public static Vector3[] GetBoundsPoints(this Bounds bounds)
	{
		var min = bounds.min;
		var max = bounds.max;

		var minminmax = new Vector3(min.x, min.y, max.z);
		var minmaxmin = new Vector3(min.x, max.y, min.z);
		var maxminmin = new Vector3(max.x, min.y, min.z);

		var minmaxmax = new Vector3(min.x, max.y, max.z);
		var maxminmax = new Vector3(max.x, min.y, max.z);
		var maxmaxmin = new Vector3(max.x, max.y, min.z);

		return new Vector3[] {
			min, max, 		 						// 0 1
			minminmax, minmaxmin, maxminmin,		// 2 3 4
			minmaxmax, 							// 5
			maxminmax, maxmaxmin				// 6 7
		};
	}

	public static bool DebugDrawCuboid(Vector3[] points)
	{
		if(points.Length != 8)
			return false;

		var color = Color.green;

		Debug.DrawLine(points[5], points[1], color);
		Debug.DrawLine(points[1], points[7], color);
		Debug.DrawLine(points[7], points[3], color);
		Debug.DrawLine(points[3], points[5], color);

		Debug.DrawLine(points[2], points[6], color);
		Debug.DrawLine(points[6], points[4], color);
		Debug.DrawLine(points[4], points[0], color);
		Debug.DrawLine(points[0], points[2], color);

		Debug.DrawLine(points[5], points[2], color);
		Debug.DrawLine(points[1], points[6], color);
		Debug.DrawLine(points[7], points[4], color);
		Debug.DrawLine(points[3], points[0], color);

		return true;
	}

	public static Vector3 RandomVector(float minx, float miny, float minz, float maxx, float maxy, float maxz)
	{
		float x = UnityEngine.Random.Range(minx, maxx);
		float y = UnityEngine.Random.Range(miny, maxy);
		float z = UnityEngine.Random.Range(minz, maxz);

		return new Vector3(x, y, z);
	}

	public static void TranslateLocal(this Transform trans, float x, float y, float z)
	{
		var pos = trans.localPosition;

		pos.x += x;
		pos.y += y;
		pos.z += z;

		trans.localPosition = pos;
	}

	public static void TranslateLocal(this Transform trans, Vector3 amount)
	{
		TranslateLocal(trans, amount.x, amount.y, amount.z);
	}

	public static Vector2 Abs(this Vector2 v)
	{
		return new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));
	}

	public static Vector3 Abs(this Vector3 v)
	{
		return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
	}

	#region Binary search

	public static int BinarySearch<T, TKey>(IList<T> list, TKey value, Func<T, TKey, int> comparer)
	{
		int low = 0, high = list.Count - 1;
		while(low <= high)
		{
			int middle = low + (high - low) / 2;
			int comparison = comparer(list[middle], value);
			if(comparison == 0)
				return middle;
			if(comparison > 0)
				high = middle - 1;
			else
				low = middle + 1;

		}
		return ~low;
	}

	/// <summary>
	/// Performs a binary search on the specified list.
	/// </summary>
	/// <param name="list">The list to search.</param>
	/// <param name="comparer">The comparer that is used to compare the value and elements</param>
	/// <returns>
	/// The index of the matching element, or the bitwise complement of the index where the search ended if no element matches.
	/// </returns>
	public static int BinarySearch<T>(IList<T> list, Func<T, int> comparer)
	{
		if(list == null)
			throw new ArgumentNullException("array");
		if(comparer == null)
			throw new ArgumentNullException("comparer");

		int lower = 0;
		int upper = lower + list.Count - 1;

		try
		{
			while(lower <= upper)
			{
				int center = lower + (upper - lower) / 2;
				int comparisonResult = comparer(list[center]);
				if(comparisonResult == 0)
					return center;
				if(comparisonResult < 0)
					upper = center - 1;
				else
					lower = center + 1;
			}
		}
		catch(Exception ex)
		{
			throw new InvalidOperationException("Comparer threw an exception.", ex);
		}

		return ~lower;
	}

	public static T BinarySearch<T, TKey>(this IList<T> list, Func<T, TKey> keySelector, TKey key) where TKey : System.IComparable<TKey>
	{
		int startIndex = 0;
		int lastIndex = list.Count;

		while(startIndex < lastIndex)
		{
			int mid = (lastIndex + startIndex) / 2;

			T midItem = list[mid];
			TKey midKey = keySelector(midItem);
			int comp = midKey.CompareTo(key);
			if(comp < 0)
			{
				startIndex = mid + 1;
			}
			else if(comp > 0)
			{
				lastIndex = mid - 1;
			}
			else
			{
				return midItem;
			}
		}

		if(startIndex == lastIndex && startIndex < list.Count)
			if(keySelector(list[startIndex]).CompareTo(key) == 0)
				return list[startIndex];

		throw new InvalidOperationException("Item not found");
	}

	#endregion

	public static bool IsInRange(int min, int max, int value)
	{
		if(value >= min && value <= max)
			return true;
		else
			return false;
	}

	public static double DateTimeToUnixTimestamp(DateTime dateTime)
	{
		return (dateTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
	}

	public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
	{
		var dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		dateTime = dateTime.AddSeconds(unixTimeStamp).ToLocalTime();
		return dateTime;
	}

	public static Bounds GetBounds(Transform BoundingRoot, bool ignoreDisabled = false)
	{
		Renderer renderer = BoundingRoot.GetComponent<Renderer>();

		if(renderer != null)
		{
			return renderer.bounds;
		}

		bool initialized = false;
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);

		Renderer[] renderers = BoundingRoot.GetComponentsInChildren<Renderer>();


		foreach(Renderer r in renderers)
		{
			if(r.enabled || !ignoreDisabled)
			{
				if(!initialized)
				{
					bounds = r.bounds;
					initialized = true;
				}
				else
				{
					bounds.Encapsulate(r.bounds);
				}
			}
		}

		return bounds;
	}

	[Obsolete("A szerver alapból normalized score-t küld vissza", true)]
	public static int GetNormalizedScore(int score, int maxScore, KnownTrack track, Difficulty difficulty)
	{
		float normScore = -1f;
		if(difficulty == Difficulty.Easy)
			normScore = track.EasyNormScore;
		else if(difficulty == Difficulty.Normal)
			normScore = track.NormalNormScore;
		else if(difficulty == Difficulty.Hard)
			normScore = track.HardNormScore;

		if(normScore != -1f)
		{
			float ratio = maxScore / normScore;
			return (int)Math.Round((double)(Mathf.Round(score * ratio) / 10f)) * 10;
		}

		return maxScore;
	}
	
	public static void Raise(this EventHandler handler, object sender)
	{
		if(handler != null)
		{
			handler(sender, EventArgs.Empty);
		}
	}

	public static void Raise<T>(this EventHandler<T> handler, object sender, T e) where T : EventArgs
	{
		if(handler != null)
		{
			handler(sender, e);
		}
	}

	public static Vector3 WidgetPivotOffset(this UIWidget w)
	{
		var localScale = w.transform.localScale;
		switch(w.pivot)
		{
			case UIWidget.Pivot.Bottom:
				return new Vector3(0f, -localScale.y / 2f, 0f);
			case UIWidget.Pivot.BottomLeft:
				return new Vector3(-localScale.x / 2f, -localScale.y / 2f, 0f);
			case UIWidget.Pivot.BottomRight:
				return new Vector3(localScale.x / 2f, -localScale.y / 2f, 0f);
			case UIWidget.Pivot.Center:
				return new Vector3(0f, 0f, 0f);
			case UIWidget.Pivot.Left:
				return new Vector3(-localScale.x / 2f, 0f, 0f);
			case UIWidget.Pivot.Right:
				return new Vector3(localScale.x / 2f, 0f, 0f);
			case UIWidget.Pivot.Top:
				return new Vector3(0f, localScale.y / 2f, 0f);
			case UIWidget.Pivot.TopLeft:
				return new Vector3(-localScale.x / 2f, localScale.y / 2f, 0f);
			case UIWidget.Pivot.TopRight:
				return new Vector3(localScale.x / 2f,  localScale.y / 2f, 0f);
			default:
				break;
		}

		return Vector3.zero;
	}

	public static void UpdateAnchorsInChildren(this UIWidget w)
	{
		UIWidget[] widgets = w.GetComponentsInChildren<UIWidget>();

		foreach(UIWidget wid in widgets)
		{
			wid.UpdateAnchors();
		}
	}

	public static void ModifyMesh(Mesh mesh, Vector3 rotation, Vector3 scale, float uvRotate)
	{
		bool scaleRequired = scale != Vector3.one;
		bool rotationRequired = rotation != Vector3.zero;
		bool uvRotateRequired = (uvRotate != 0f);

		if(scaleRequired || rotationRequired)
		{
			Vector3[] vertices = mesh.vertices;
			Quaternion quat = Quaternion.Euler(rotation);
			for(int i = 0; i < vertices.Length; i++)
			{
				if(rotationRequired)
				{
					vertices[i] = quat * vertices[i];
				}

				if(scaleRequired)
				{
					vertices[i].Scale(scale);
				}
			}
			mesh.vertices = vertices;
		}

		if(uvRotateRequired)
		{
			Vector2[] uvs = mesh.uv;
			Quaternion quat = Quaternion.Euler(0f, 0f, uvRotate);
			for(int i = 0; i < uvs.Length; i++)
			{
				uvs[i] = (quat * uvs[i]);
			}

			mesh.uv = uvs;
		}
	}

	public static int LinearSearchFast(float[] array, float value, int i = 0)
	{
		i--; // The loop advances before checking, so start one before the first element.
		while(true)
		{
			int j = i+1;
			i = j;
			if(j >= array.Length-1) break;    // Reached the last element
			if(array[i] >= value) break;      // We have found desired location of element!
		}
		return i < array.Length ? i : array.Length - 1;
	}

	public static int LinearSearch(float[] array, float value, int i = 0)
	{
		while(i + 1 < array.Length && array[i] < value) ++i;
		i = Math.Min(array.Length-1, i);
		return array[i] == value ? i : ~i;
	}

	public static void SetLocalEulerAngles(this Transform trans, float x = float.NaN, float y = float.NaN, float z = float.NaN)
	{
		Vector3 eulerAngles = trans.localEulerAngles;
		trans.localEulerAngles = new Vector3(float.IsNaN(x) ? eulerAngles.x : x, float.IsNaN(y) ? eulerAngles.y : y, float.IsNaN(z) ? eulerAngles.z : z);
	}

	public static void SetLocalPosition(this Transform trans, float x = float.NaN, float y = float.NaN, float z = float.NaN)
	{
		Vector3 eulerAngles = trans.localPosition;
		trans.localPosition = new Vector3(float.IsNaN(x) ? eulerAngles.x : x, float.IsNaN(y) ? eulerAngles.y : y, float.IsNaN(z) ? eulerAngles.z : z);
	}

	public static void SetPosition(this Transform trans, float x = float.NaN, float y = float.NaN, float z = float.NaN)
	{
		Vector3 eulerAngles = trans.position;
		trans.position = new Vector3(float.IsNaN(x) ? eulerAngles.x : x, float.IsNaN(y) ? eulerAngles.y : y, float.IsNaN(z) ? eulerAngles.z : z);
	}

	public static void SetLocalScale(this Transform trans, float x = float.NaN, float y = float.NaN, float z = float.NaN)
	{
		Vector3 eulerAngles = trans.localScale;
		trans.localScale = new Vector3(float.IsNaN(x) ? eulerAngles.x : x, float.IsNaN(y) ? eulerAngles.y : y, float.IsNaN(z) ? eulerAngles.z : z);
	}

	public static Bounds GetCenteredBoundsForChildren(GameObject obj)
	{
		MeshRenderer[] ren = obj.GetComponentsInChildren<MeshRenderer>();

		Bounds bounds;
		bounds = new Bounds();

		foreach(MeshRenderer r in ren)
		{
			bounds.Encapsulate(r.bounds);
		}

		return bounds;
	}

	public static void SetKey(this UILocalize loc, string key, bool Localize = false)
	{
		loc.key = key;
		if(Localize)
			Utils.Localize(loc);
	}

	public static Bounds GetCameraBounds(this Camera cam)
	{
		var bottomLeft = cam.ViewportToWorldPoint(new Vector3(0f, 0f));
		var bottomRight = cam.ViewportToWorldPoint(new Vector3(1f, 0f));

		var topLeft = cam.ViewportToWorldPoint(new Vector3(0f, 1f));
		var topRight = cam.ViewportToWorldPoint(new Vector3(1f, 1f));

		return new Bounds((topLeft + bottomRight) / 2f, new Vector3(Vector3.Distance(topLeft, topRight), Vector3.Distance(topLeft, bottomLeft)));
	}

	public static Rect BoundsToRect(this Bounds b)
	{
		return new Rect(b.min.x, b.min.y, b.size.x, b.size.y);
	}

	public static Bounds RectToBounds(this Rect r)
	{
		return new Bounds(r.center, new Vector3(r.width, r.height));
	}

	/// <summary>Instantiates the script.
	///   <para>Optionally, allows you to specify the position, rotation and parent transform of the created script.</para>
	/// </summary>
	public static T InstantiateScript<T>(T original, Vector3 position = new Vector3(), Quaternion rotation = new Quaternion(), string name = null, Transform parent = null, Vector3 localScale = new Vector3()) where T : MonoBehaviour
	{
		T obj = Utils.Instantiate(original, position, rotation, name);
		if (parent != null) obj.transform.parent = parent;

		if (localScale == default(Vector3)) localScale = Vector3.one;
		obj.transform.localScale = localScale;
		return obj;
	}

	/// <summary>Instantiates the script.
	///   <para>Returns a clone of `original` object and returns it. Same as Object.Instantiate(Object original).</para>
	/// </summary>
	public static T Instantiate<T>(T original) where T : UnityEngine.Object
	{
		T obj = UnityEngine.Object.Instantiate(original) as T;
		return obj;
	}

	/// <summary>Instantiates the script.
	///   <para>Returns a clone of `original` object placed on `position` with `rotation`</para>
	/// </summary>
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : UnityEngine.Object
	{
		T obj = UnityEngine.Object.Instantiate(original, position, rotation) as T;
		return obj;
	}

	/// <summary>Instantiates the script.
	///   <para>Returns a clone of `original` object placed on `position` with `rotation`</para>
	/// </summary>
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, string name) where T : UnityEngine.Object
	{
		T obj = UnityEngine.Object.Instantiate(original, position, rotation) as T;
		obj.name = name;
		return obj;
	}

	/// <summary>Wraps an object in a new GameObject container with the given name.
	///   <para>Returns the transform of the container.</para>
	/// </summary>
	public static Transform WrapTransform(this Transform child, string name = null)
	{
		return child.parent = new GameObject(name).transform;
	}

	public static Mesh GetInstanceMesh(Transform transform)
	{
		return transform.GetComponent<MeshFilter>().mesh;
	}

	#region Logging
	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	[System.Diagnostics.Conditional("LOGS")]
	public static void Printfd(string text)
	{
		Printf(text);
	}

	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	[System.Diagnostics.Conditional("LOGS")]
	public static void Printfd(string text, params object[] objs)
	{
		Printf(text, objs);
	}

	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	[System.Diagnostics.Conditional("LOGS")]
	public static void PrintfDTitled(string prefix, string text, params object[] objs)
	{
		string msg = prefix + "\t" + text;
		Printf(msg, objs);
	}
	
	[System.Diagnostics.Conditional("LOGS")]
	public static void Printf(string text)
	{
		System.Console.WriteLine(text);
	}

	public static void Printf(object obj)
	{
		Printf(obj.ToString());
	}

	public static void Printf(string format, params object[] objs)
	{
		Printf(string.Format(format, objs));
	}

	public static void Printf(params object[] obj)
	{
		if(obj == null)
		{
			Printf("WTF MATE OBJ IS NULL");
			return;
		}
		string res = "";

		foreach(object o in obj)
		{
			res += "ARG: " + (o == null ? "NULL" : o.ToString()) + "\n";
		}

		Printf(res);
	}
	#endregion

	//Sets widget's value to it's localized string value
	public static void Localize(this UILocalize loc)
	{
		if(loc != null)
			loc.value = Localization.Get(loc.key);
	}

	public static bool RandomBool()
	{
		var r = new System.Random(DateTime.Now.Millisecond);
		return RandomBool(r);
	}

	public static bool RandomBool(this System.Random r)
	{
		return r.Next(0, 2) == 0;
	}

	public static bool IsFinished(this Animation anim, string clipname)
	{
		var state = GetState(anim, clipname);

		return !(state.time < state.length);
	}

	public static void Destroy(this GameObject go)
	{
		UnityEngine.GameObject.Destroy(go);
	}

	public static void DestroyChildren(this Transform trans)
	{
		for(int i = 0; i < trans.childCount; i++)
		{
			Destroy(trans.GetChild(i).gameObject);
		}
	}

	public static AnimationState GetState(this Animation a, string clipname = "")
	{
		if(!String.IsNullOrEmpty(clipname) && a[clipname] != null)
		{
			return a[clipname];
		}
		foreach(AnimationState state in a)
		{
			if(state != null)
				return state;
		}

		return null;
	}

	public static List<UIWidget> ConvertToWidgetList<T>(this IList<T> list) where T : UIWidget
	{
		var tmpList = new List<UIWidget>();
		for(int i = 0; i < list.Count; i++)
			tmpList.Add(list[i]);

		return tmpList;
	}

	public static BoundsCorners CalculateCorners(this Transform T, Camera c)
	{
		return BoundsCorners.Create(T, c);
	}

	public static BoundsCorners CalculateCorners(this Bounds B, Camera c)
	{
		return BoundsCorners.Create(B, c);
	}

	public static Vector3 GetPixelCoords(this Vector3 v, Camera c)
	{
		return c.WorldToScreenPoint(v);
	}

	// assumes z of the object is on same plane as the camera (works well in 2D game)
	// with the camera already set-up
	public static void MoveToPixel(this Transform t, Vector3 position, Camera c)
	{
		Vector3 objectPixelPosition = c.ScreenToWorldPoint(position);
		// correctly map the world position depth to your zooming system's camera
		objectPixelPosition.z = t.position.z;
		// assign the new position
		t.position = objectPixelPosition;
	}

	public static void Swap<T>(ref T first, ref T second)
	{
		T temp = first;
		first = second;
		second = temp;
	}

	public static void SwapElements(IList list, int first, int second)
	{
		object temp = list[second];
		list[second] = list[first];
		list[first] = temp;
	}

	public static void SetUniformScale(this Transform t, float scale = 1f)
	{
		t.localScale = new Vector3(scale, scale, scale);
	}

	public static string TimeIntervalFromToday(this DateTime d)
	{
		TimeSpan t = DateTime.Now - d;

		string res;

		int res_val = 0;
		if(t.TotalDays > 365.25)
		{
			res = d.ToString("MMMM d, yyyy");
			res_val = (int)(t.TotalDays / 365.25);
		}
		else if(t.TotalDays >= 30)
		{
			res = d.ToString("MMMM d");
			res_val = (int)(t.TotalDays / 30d);
		}
		else if(t.Days >= 14)
		{
			res = "WeeksAgo";
			res_val = (int)((float)t.Days / 7f);
		}
		else if(t.Days >= 7)
		{
			res = "WeekAgo";
			res_val = (int)((float)t.Days / 7f);
		}
		else if(t.Days >= 2)
		{
			res = "DaysAgo";
			res_val = t.Days;
		}
		else if(t.Days >= 1)
		{
			res = "DayAgo";
			res_val = t.Days;
		}
		else if(t.Hours >= 2)
		{
			res = "HoursAgo";
			res_val = t.Hours;
		}
		else if(t.Hours >= 1)
		{
			res = "HourAgo";
			res_val = t.Hours;
		}
		else if(t.Minutes >= 2)
		{
			res = "MinutesAgo";
			res_val = t.Minutes;
		}
		else if(t.Minutes >= 1)
		{
			res = "MinuteAgo";
			res_val = t.Minutes;
		}
		else
		{
			res = "JustNow";
		}

		return string.Format(Localization.Get(res), res_val);
	}

	/// <summary>
	/// http://wiki.unity3d.com/index.php?title=OfflineGaussianBlur
	/// </summary>
	public static Texture2D Blur(Texture2D image, int blurSize)
	{
		Color32[] colors = image.GetPixels32();
		int width = image.width;
		int height = image.height;
		for(int x = 0; x < width; x++)
		{
			for(int y = 0; y < height; y++)
			{
				float avgR = 0, avgG = 0, avgB = 0;
				int blurPixelCount = 0;

				// Average colors
				for(int x2 = x; (x2 < x + blurSize && x2 < width); x2++)
				{
					for(int y2 = y; (y2 < y + blurSize && y2 < height); y2++)
					{
						Color32 pixel = colors[(y2 * width) + x2];

						avgR += pixel.r;
						avgG += pixel.g;
						avgB += pixel.b;

						blurPixelCount++;
					}
				}
				avgR = avgR / blurPixelCount;
				avgG = avgG / blurPixelCount;
				avgB = avgB / blurPixelCount;

				// Apply average
				for(int x3 = x; x3 < x + blurSize && x3 < width; x3++)
				{
					for(int y3 = y; y3 < y + blurSize && y3 < height; y3++)
					{
						colors[(y3 * width) + x3] = new Color32((byte)avgR, (byte)avgG, (byte)avgB, 255);
					}
				}
			}
		}

		image.SetPixels32(colors);
		image.Apply(false, true);

		return image;
	}

	public static T[] CloneArray<T>(T[] original) where T : struct
	{
		T[] clone = new T[original.Length];

		System.Array.Copy(original, clone, original.Length);

		return clone;
	}

	public static bool IsEmptyOrWhiteSpace(string text)
	{
		if(text == null)
			return true;

		for(int i = 0; i < text.Length; i++)
		{
			if(!char.IsWhiteSpace(text[i]))
				return false;
		}

		return true;
	}

	public static void Play(this SpringPosition sp, Vector3 target)
	{
		sp.target = target;
		sp.enabled = true;
	}

	public static string Join<T>(string separator, IEnumerable<T> en)
	{
		StringBuilder sb = new StringBuilder();
		bool first = true;

		foreach(T t in en)
		{
			if(first)
			{
				first = false;
			}
			else
			{
				sb.Append(separator);
			}

			sb.Append(t);
		}

		return sb.ToString();
	}

	#region Coroutine/Fiber

	public static Work RunMain(Action action)
	{
		return Work.Do(RunMainInner(action), false);
	}

	static IEnumerator RunMainInner(Action action)
	{
		action();
		yield break;
	}

	#endregion Coroutine/Fiber

	// prints strings in quotes, null now says (null). string.Format has all the other cases.
	public static string Format(string format, params object[] objs)
	{
		for(int i = 0; i < objs.Length; i++)
		{
			object o = objs[i];
			if(object.ReferenceEquals(null, o))
			{
				objs[i] = "(null)";
			}
			else
			{
				string s = o as string;
				if(s != null)
				{
					objs[i] = "'" + s + "'";
				}
			}
		}
		return string.Format(format, objs);
	}

	// gets converted to a halt instruction on production
	public static WorkInstruction HaltDev(string message)
	{
		return Work.Halt(UnityEngine.Debug.isDebugBuild ? message : null);
	}

	public static void Fill<T>(T[] array, T value)
	{
		for(int i = 0; i < array.Length; i++)
			array[i] = value;
	}

	public static bool Approximately(this float a, float b)
	{
		return System.Math.Abs(a - b) < (0.0001f);
	}

    public static bool IsUserNameCorrect(string username, int minLength)
    {
        if (string.IsNullOrEmpty(username))
            return false;

        //Empty spaces at the beginning and end
        if (username[0] == ' ' || username[username.Length - 1] == ' ')
            return false;
		//Min length
		if(username.Length < minLength)
			return false;
        return true;
    }
}

#region Exceptions

public class AssertException : Exception
{
	public AssertException(string message) : base("ASSERTION PROVED FALSE: " + message)
	{
	}
}

[AttributeUsage(AttributeTargets.Method)]
public class MonoPInvokeCallbackAttribute : System.Attribute
{
	private Type type;
	public MonoPInvokeCallbackAttribute(Type t)
	{
		type = t;
	}
}

#endregion Exceptions
