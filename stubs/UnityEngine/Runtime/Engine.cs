// Stand-in for the Unity player's core (frame loop, MonoBehaviour lifecycle, coroutines, scene loading) and the host's hooks into it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Hosting
{
	public static class Engine
	{
		sealed class Invocation { public MonoBehaviour owner; public string name; public float due, repeat; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		static readonly List<Component> deferred = new List<Component>();
		static int deferDepth, pendingLevel = -1;
		static AsyncOperation pendingOp;
		static bool dirty;
		static string dataPath;

		public static bool QuitRequested { get; internal set; }
		public static SystemLanguage Language { get; set; } = SystemLanguage.English;
		public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		// The local identity the sign-in stand-ins (Facebook, Game Center) answer with: GAME_USER, default "player".
		public static string UserName {
			get {
				var env = Environment.GetEnvironmentVariable("GAME_USER");
				return string.IsNullOrEmpty(env) ? "player" : env;
			}
		}

		// The data folder (persistentDataPath, playerprefs.txt): GAME_DATA, default ./data; made absolute and created.
		public static string DataPath {
			get {
				if (dataPath == null) {
					var env = Environment.GetEnvironmentVariable("GAME_DATA");
					DataPath = string.IsNullOrEmpty(env) ? "data" : env;
				}
				return dataPath;
			}
			set {
				PlayerPrefs.Unload();
				dataPath = Path.GetFullPath(value);
				Directory.CreateDirectory(dataPath);
			}
		}

		public static IEnumerable<GameObject> Roots { get { return objects.Where(o => !o.destroyed && o.transform.parentTr == null && !o.isAsset).ToArray(); } }

		// "A/B/C" from a scene root, active or not.
		public static GameObject FindByPath(string path)
		{
			var parts = path.Trim('/').Split(new[] { '/' }, 2);
			foreach (var root in Roots) {
				if (root.name != parts[0]) continue;
				var t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
				if (t != null) return t.gameObject;
			}
			return null;
		}

		public static void RegisterScene(int buildIndex, string name, Action build) { scenes[buildIndex] = new KeyValuePair<string, Action>(name, build); }
		public static void RegisterResource(string path, Object asset)
		{
			resources[path] = asset;
			if (asset is GameObject) MakePrefab((GameObject)asset);
		}
		// Keeps a GameObject out of the scene as an asset: inactive, not found, no messages; Instantiate gives an active copy.
		public static GameObject MakePrefab(GameObject go)
		{
			if (go.transform.parentTr != null) go.transform.SetParent(null, false);
			bool was = go.activeInHierarchy;
			go.isAsset = true;
			ActiveChanged(go, was);
			return go;
		}

		// Runs building code like a scene load: Awake/OnEnable of what it creates run when it returns, after the fields are set.
		public static void Build(Action build)
		{
			deferDepth++;
			try {
				build();
			} finally {
				if (--deferDepth == 0) {
					var list = deferred.ToArray();
					deferred.Clear();
					foreach (var c in list) {
						c.deferred = false;
						Awaken(c);
					}
				}
			}
		}

		public static void LoadScene(int index)
		{
			KeyValuePair<string, Action> scene;
			if (!scenes.TryGetValue(index, out scene)) {
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (var go in Roots) if (!go.keepOnLoad) DestroyNow(go);
			Compact();
			Application.loadedLevel = index;
			Application.loadedLevelName = scene.Key;
			Time.levelLoad = Time.time;
			Build(scene.Value);
			SendToAll("OnLevelWasLoaded", new object[] { index });
		}
		internal static void RequestLoad(int index)
		{
			if (index >= 0) pendingLevel = index;
		}
		internal static AsyncOperation RequestLoadAsync(int index)
		{
			pendingOp = new AsyncOperation { level = index, frame = Time.frameCount };
			return pendingOp;
		}
		internal static int SceneIndex(string name)
		{
			foreach (var s in scenes) if (s.Value.Key == name) return s.Key;
			Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return -1;
		}

		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			RunStarts();
			Time.fixedAccum = Math.Min(Time.fixedAccum + Time.deltaTime, 0.34f);
			while (Time.fixedDeltaTime > 0 && Time.fixedAccum >= Time.fixedDeltaTime) {
				Time.fixedAccum -= Time.fixedDeltaTime;
				Time.inFixed = true;
				Pass("FixedUpdate");
				Time.inFixed = false;
			}
			Pass("Update");
			RunInvokes();
			Resume(false);
			Flush();
			Pass("LateUpdate");
			Flush();
			Visibility();
			Flush();
			Resume(true);
			Flush();
			var op = pendingOp;
			if (op != null && Time.frameCount > op.frame) {
				// Progress jumps to 0.9 on the first frame after the request and to 1 once the
				// scene has loaded, whereas Unity raises it step by step as the load goes on.
				op.progress = 0.9f;
				if (op.allowSceneActivation) {
					pendingOp = null;
					LoadScene(op.level);
					op.progress = 1f;
					op.isDone = true;
				}
			}
			if (pendingLevel >= 0) {
				int level = pendingLevel;
				pendingLevel = -1;
				LoadScene(level);
			}
			PlayerPrefs.SaveIfDirty();
		}

		public static void Pause(bool paused) { SendToAll("OnApplicationPause", new object[] { paused }); }
		// The end of the run: OnApplicationQuit to everything, PlayerPrefs saved.
		public static void Quit()
		{
			SendToAll("OnApplicationQuit", null);
			PlayerPrefs.SaveIfDirty();
		}

		// A fresh start for tests: everything destroyed (registered prefabs kept), Time, Input and level reset,
		// PlayerPrefs saved and read again from the file. Scene and resource registrations stay.
		public static void Reset()
		{
			deferDepth = 0;
			deferred.Clear();
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parentTr == null && !(go.isAsset && resources.ContainsValue(go))) DestroyNow(go);
			coroutines.Clear();
			invokes.Clear();
			doomed.Clear();
			Compact();
			pendingLevel = -1;
			pendingOp = null;
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Application.loadedLevel = 0;
			Application.loadedLevelName = "";
			PlayerPrefs.Unload();
		}

		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		// Down for the next frame, up for the one after.
		public static void PressKey(KeyCode key) { Input.Press(key); }
		// Mouse button 0 and the one touch it makes (Began, Moved/Stationary, Ended), from the next frame.
		public static void SetMouse(Vector2 position, bool down) { Input.SetMouse(position, down); }
		// The host's "tilt x y z": the gravity the gyro reports (when enabled) and the accelerometer.
		public static void SetTilt(Vector3 gravity)
		{
			Input.gyro.gravityValue = gravity;
			Input.acceleration = gravity;
		}

		// Lifecycle.
		internal static void Awaken(Component c)
		{
			if (c.destroyed || !c.go.activeInHierarchy) return;
			if (deferDepth > 0 && !c.awoken) {
				if (!c.deferred) {
					c.deferred = true;
					deferred.Add(c);
				}
				return;
			}
			if (!c.awoken) {
				c.awoken = true;
				Send(c, "Awake", null);
			}
			if (!c.destroyed && c.IsEnabled && !c.enableSent && c.go.activeInHierarchy) {
				c.enableSent = true;
				Send(c, "OnEnable", null);
			}
		}
		static void Disable(Component c)
		{
			if (!c.enableSent) return;
			c.enableSent = false;
			Send(c, "OnDisable", null);
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (b.destroyed || (object)b.go == null || !b.awoken) return;
			if (b.enabledFlag) Awaken(b);
			else Disable(b);
		}
		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (now != was) Propagate(go, now);
		}
		static void Propagate(GameObject go, bool now)
		{
			foreach (var c in go.components.ToArray()) {
				if (now) {
					Awaken(c);
				} else {
					Disable(c);
					if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
				}
			}
			foreach (var t in go.transform.children.ToArray()) if (t.go.activeFlag) Propagate(t.go, now);
		}
		static void RunStarts()
		{
			for (int i = 0; i < components.Count; i++) {
				var c = components[i];
				if (c.started || !c.awoken || c.destroyed || !c.IsEnabled || !c.go.activeInHierarchy) continue;
				c.started = true;
				Send(c, "Start", null);
			}
		}
		static readonly Dictionary<string, Dictionary<Type, Message>> passes = new Dictionary<string, Dictionary<Type, Message>>();
		static void Pass(string message)
		{
			Dictionary<Type, Message> cache;
			if (!passes.TryGetValue(message, out cache)) passes[message] = cache = new Dictionary<Type, Message>();
			for (int i = 0, n = components.Count; i < n; i++) {
				var c = components[i];
				if (!c.started || c.destroyed || !c.IsEnabled) continue;
				Message m;
				var type = c.GetType();
				if (!cache.TryGetValue(type, out m)) cache[type] = m = Find(type, message, 0);
				if (m != null && c.go.activeInHierarchy) Call(c, m, null);
			}
		}
		// What a render would tell: a renderer whose position comes into or leaves the main camera's view
		// (in front of it, between its clip planes, inside its frame) gets OnBecameVisible or OnBecameInvisible.
		static void Visibility()
		{
			var cam = Camera.main;
			for (int i = 0, n = components.Count; i < n; i++) {
				var r = components[i] as Renderer;
				if (r == null || r.destroyed) continue;
				bool seen = false;
				// Unity tests the renderer's bounds against every camera that draws it, so an
				// object only partly in view, or seen by another camera, can count as visible
				// there but not here.
				if (cam != null && r.isVisible) {
					var v = cam.WorldToViewportPoint(r.transform.position);
					seen = v.z >= cam.nearClipPlane && v.z <= cam.farClipPlane && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
				}
				if (seen != r.seen) {
					r.seen = seen;
					r.go.SendMessage(seen ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		static void SendToAll(string message, object[] args)
		{
			for (int i = 0, n = components.Count; i < n; i++) {
				var c = components[i];
				if (c.awoken && !c.destroyed && c.go.activeInHierarchy) Send(c, message, args);
			}
		}

		// Messages: the most derived method of that name, public or not, called by reflection.
		sealed class Message
		{
			public MethodInfo method;
			public Type arg;
		}
		static readonly Dictionary<(Type, string), Message[]> messages = new Dictionary<(Type, string), Message[]>();
		static Message[] Messages(Type type, string name)
		{
			Message[] found;
			if (messages.TryGetValue((type, name), out found)) return found;
			found = new Message[0];
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					.Select(m => new Message { method = m, arg = m.GetParameters().Select(p => p.ParameterType).FirstOrDefault() }).ToArray();
				if (found.Length > 0) break;
			}
			messages[(type, name)] = found;
			return found;
		}
		static Message Find(Type type, string name, int argc)
		{
			var found = Messages(type, name);
			if (found.Length <= 1) return found.Length == 0 ? null : found[0];
			return found.FirstOrDefault(m => (m.arg == null ? 0 : 1) == argc) ?? found[0];
		}
		internal static MethodInfo Method(Type type, string name, int argc)
		{
			var m = Find(type, name, argc);
			return m == null ? null : m.method;
		}
		internal static bool Send(Component c, string message, object[] args)
		{
			var m = Find(c.GetType(), message, args == null ? 0 : args.Length);
			if (m == null) return false;
			Call(c, m, args);
			return true;
		}
		static void Call(Component c, Message m, object[] args)
		{
			if (m.arg == null) args = null;
			else if (args == null) args = new[] { m.arg.IsValueType ? Activator.CreateInstance(m.arg) : null };
			try {
				var routine = m.method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null) as IEnumerator;
				if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine, m.method.Name);
			} catch (Exception e) {
				Debug.LogException(e, c);
			}
		}

		// Coroutines.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) {
				Debug.LogError("StartCoroutine: routine is null", owner);
				return null;
			}
			if (!owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!", owner);
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			bool more;
			co.running = true;
			try {
				more = co.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e, co.owner);
				more = false;
			}
			co.running = false;
			if (co.done) return;
			if (!more) {
				co.done = true;
				coroutines.Remove(co);
				foreach (var w in coroutines.ToArray()) if (w.wait == co && !w.done && !w.running) Step(w);
				return;
			}
			var y = co.routine.Current;
			co.frame = Time.frameCount;
			co.wait = y;
			if (y is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is IEnumerator && !(y is CustomYieldInstruction)) co.wait = StartCoroutine(co.owner, (IEnumerator)y, null);
		}
		static void Resume(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray()) {
				if (co.done || co.running) continue;
				if (!Object.Alive(co.owner) || !co.owner.go.activeInHierarchy) {
					co.done = true;
					coroutines.Remove(co);
				} else if (Ready(co, endOfFrame)) {
					Step(co);
				}
			}
		}
		static bool Ready(Coroutine co, bool endOfFrame)
		{
			var w = co.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (Time.frameCount <= co.frame) return false;
			if (w is WaitForSeconds) return Time.time >= co.until;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			return true;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			for (int i = coroutines.Count - 1; i >= 0; i--) {
				var co = coroutines[i];
				if (!ReferenceEquals(co.owner, owner) || (which != null && !which(co))) continue;
				co.done = true;
				coroutines.RemoveAt(i);
			}
		}

		// Invoke.
		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, name = name, due = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string name) { invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (name == null || i.name == name)); }
		internal static bool IsInvoking(MonoBehaviour owner, string name) { return invokes.Any(i => ReferenceEquals(i.owner, owner) && i.name == name); }
		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray()) {
				if (!Object.Alive(i.owner)) invokes.Remove(i);
				if (i.due > Time.time || !invokes.Contains(i)) continue;
				if (i.repeat > 0) i.due += i.repeat;
				else invokes.Remove(i);
				Send(i.owner, i.name, null);
			}
		}

		// Destroy: deferred to the end of the frame (or later with a delay).
		internal static void Destroy(Object obj, float delay)
		{
			if (Object.Alive(obj)) doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}
		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			var go = obj as GameObject;
			var c = obj as Component;
			if (go != null) {
				if (go.activeInHierarchy) Propagate(go, false);
				Kill(go);
				var parent = go.transform.parentTr;
				if ((object)parent != null) parent.children.Remove(go.transform);
			} else if (c is Transform) {
				Debug.LogError("Can't destroy the Transform component of '" + c.name + "'; destroy the game object instead.", c);
			} else if (c != null) {
				Disable(c);
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
				if (c.awoken) Send(c, "OnDestroy", null);
				c.destroyed = true;
				c.go.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
			dirty = true;
		}
		static void Kill(GameObject go)
		{
			foreach (var c in go.components.ToArray()) {
				if (c.destroyed) continue;
				if (c.awoken) Send(c, "OnDestroy", null);
				c.destroyed = true;
			}
			foreach (var t in go.transform.children.ToArray()) Kill(t.go);
			go.destroyed = true;
		}
		static void Flush()
		{
			if (doomed.Count > 0) {
				float now = Time.time;
				var due = doomed.Where(d => d.Value <= now).ToList();
				doomed.RemoveAll(d => d.Value <= now);
				foreach (var d in due) DestroyNow(d.Key);
			}
			Compact();
		}
		static void Compact()
		{
			if (!dirty) return;
			dirty = false;
			objects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			if (type == typeof(GameObject)) return objects.Where(o => !o.destroyed && o.activeInHierarchy).ToArray();
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.go.activeInHierarchy).ToArray();
		}
	}
}
