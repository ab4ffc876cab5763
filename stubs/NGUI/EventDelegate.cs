// Stand-in for NGUI's EventDelegate: a callback or a (MonoBehaviour, method name) pair, run in lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	public bool oneShot;
	[NonSerialized] Callback mCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target { get { return mTarget; } }
	public string methodName { get { return mMethodName; } }
	public bool isValid { get { return mCallback != null || ((object)mTarget != null && mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

	public void Set(MonoBehaviour target, string methodName)
	{
		mCallback = null;
		mTarget = target;
		mMethodName = methodName;
	}

	public bool Execute()
	{
		if (mCallback != null) {
			mCallback();
			return true;
		}
		if (!isValid) {
			return false;
		}
		// The method is looked up on the target's type and its bases, public or not, like NGUI's inspector wiring.
		for (Type t = mTarget.GetType(); t != null; t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (m.Name != mMethodName) {
					continue;
				}
				ParameterInfo[] ps = m.GetParameters();
				// Methods with required parameters are skipped here, whereas NGUI's EventDelegate
				// can call them with its serialized parameter values.
				if (Array.Exists(ps, p => !p.IsOptional)) {
					continue;
				}
				object[] args = Array.ConvertAll(ps, p => p.DefaultValue);
				m.Invoke(m.IsStatic ? null : mTarget, args);
				return true;
			}
		}
		Debug.LogWarning("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName + "()");
		return false;
	}

	public override bool Equals(object obj)
	{
		if (obj is Callback cb) {
			return mCallback != null && mCallback.Equals(cb);
		}
		EventDelegate d = obj as EventDelegate;
		if (d == null) {
			return false;
		}
		if (mCallback != null || d.mCallback != null) {
			return Equals(mCallback, d.mCallback);
		}
		return ReferenceEquals(mTarget, d.mTarget) && mMethodName == d.mMethodName;
	}

	public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? "").GetHashCode(); }

	public override string ToString() { return mCallback != null ? "callback " + mCallback.Method.Name : (mTarget != null ? mTarget.GetType().Name : "null") + "." + mMethodName; }

	// Runs every delegate of the list; one-shot ones are removed after they ran. Delegates removed by an earlier one are skipped.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) {
			return;
		}
		foreach (EventDelegate del in list.ToArray()) {
			if (del == null || !list.Contains(del)) {
				continue;
			}
			if (del.oneShot) {
				list.Remove(del);
			}
			del.Execute();
		}
	}

	public static bool IsValid(List<EventDelegate> list) { return list != null && list.Exists(d => d != null && d.isValid); }

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) {
			return null;
		}
		list.Clear();
		return callback != null ? Add(list, callback) : null;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null || callback == null) {
			return null;
		}
		return Add(list, new EventDelegate(callback), oneShot);
	}

	public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev) { return Add(list, ev, ev != null && ev.oneShot); }

	public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) {
			return null;
		}
		EventDelegate old = list.Find(d => d != null && d.Equals(ev));
		if (old != null) {
			old.oneShot = oneShot;
			return old;
		}
		ev.oneShot = oneShot;
		list.Add(ev);
		return ev;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback) { return list != null && list.RemoveAll(d => d != null && d.Equals(callback)) > 0; }

	public static bool Remove(List<EventDelegate> list, EventDelegate ev) { return list != null && list.RemoveAll(d => d != null && d.Equals(ev)) > 0; }
}
