// Stands in for the Unity engine (UnityEngine) for this project, not the real engine: the frame loop, messages, scenes, cloning and the host's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 1f / 30f;
		public static void Reset ()
		{
			// The old run ends as a quitting player does: its objects get OnDestroy.
			foreach (GameObject g in Eng.scene.Where (g => g.transform.m_parent == null).ToList ())
				Eng.DestroyNow (g);
			Eng.scene.Clear (); Eng.assets.Clear (); Eng.scenes.Clear (); Eng.resources.Clear (); Eng.destroyQueue.Clear ();
			Eng.log.Clear (); Eng.pendingLevel = -1; Eng.sceneName = ""; Eng.loadedLevel = -1; Eng.quit = false; Eng.building = Eng.assetMode = false;
			Time.Reset (); Input.Reset (); PlayerPrefs.Reset (); Physics.Reset ();
			Random.rng = new System.Random (Random.Seed);
			Application.persistentDataPath = Application.dataPath = null;
		}
		public static void SetDataFolder (string dir) { Application.persistentDataPath = Application.dataPath = dir; PlayerPrefs.Reload (); }
		public static void RegisterScene (string name, Action build) => Eng.scenes.Add ((name, build));
		public static void BuildAssets (Action build)
		{
			bool was = Eng.assetMode; Eng.assetMode = true;
			try { build (); } finally { Eng.assetMode = was; }
		}
		public static void RegisterResource (string path, Object asset) => Eng.resources[path] = asset;
		public static void LoadLevel (int index) => Eng.DoLoad (index);
		public static void Frame () => Eng.Frame ();
		public static string SceneName => Eng.sceneName;
		public static bool Quit => Eng.quit;
		public static IEnumerable<GameObject> SceneObjects () => Eng.scene.Where (g => !g.m_destroyed).ToList ();
		public static List<string> Log => Eng.log;
		public static void SetMouse (Vector3 screenPos, bool held) { Input.s_nextPos = screenPos; Input.s_nextHeld = held; }
		public static void PressKey (KeyCode key) => Input.s_nextKeys.Add (key);
	}

	internal static class Eng
	{
		internal static List<GameObject> scene = new List<GameObject> (), assets = new List<GameObject> ();
		internal static List<(string name, Action build)> scenes = new List<(string, Action)> ();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object> ();
		internal static List<(Object obj, double time)> destroyQueue = new List<(Object, double)> ();
		internal static List<string> log = new List<string> ();
		internal static int pendingLevel = -1, loadedLevel = -1;
		internal static string sceneName = "";
		internal static bool quit, building, assetMode;

		internal static void Register (GameObject g)
		{
			g.m_asset = assetMode;
			(assetMode ? assets : scene).Add (g);
		}
		internal static bool Deferred (GameObject g) => g.m_asset || building;

		// ---- messages ----
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo> ();
		internal static MethodInfo FindMethod (Type type, string name)
		{
			if (s_methods.TryGetValue ((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof (MonoBehaviour); t = t.BaseType)
				m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where (x => x.Name == name && x.GetParameters ().Length <= 1).OrderBy (x => x.GetParameters ().Length).FirstOrDefault ();
			return s_methods[(type, name)] = m;
		}
		internal static bool Call (MonoBehaviour mb, string name, object arg = null, bool withArg = false)
		{
			MethodInfo m = FindMethod (mb.GetType (), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters ();
			object[] args = null;
			if (ps.Length == 1) {
				Type pt = ps[0].ParameterType;
				if (arg != null && !pt.IsInstanceOfType (arg)) { Debug.LogError (mb.GetType ().Name + "." + name + ": argument of the wrong type"); return true; }
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance (pt) : null) };
			}
			try {
				object r = m.Invoke (mb, args);
				if (r is IEnumerator e) mb.StartCoroutine (e);
			} catch (TargetInvocationException ex) { LogException (ex.InnerException); }
			return true;
		}
		internal static void LogException (Exception ex)
		{
			string at = ex.StackTrace?.Split ('\n').FirstOrDefault ()?.Trim ();
			Debug.LogError (ex.GetType ().Name + ": " + ex.Message + " " + at);
		}

		// ---- lifecycle ----
		internal static void Awaken (MonoBehaviour mb)
		{
			if (!mb.m_awoken) { mb.m_awoken = true; Call (mb, "Awake"); }
			if (mb.m_enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.m_go.activeInHierarchy) { mb.m_onEnabled = true; Call (mb, "OnEnable"); }
		}
		static List<GameObject> ActiveSubtree (GameObject g) => g.transform.Subtree ().Select (t => t.m_go).Where (x => x.activeInHierarchy).ToList ();
		internal static void Activate (GameObject g)
		{
			if (Deferred (g)) return;
			foreach (GameObject x in ActiveSubtree (g))
				foreach (MonoBehaviour mb in x.m_comps.OfType<MonoBehaviour> ().ToArray ())
					if (x.activeInHierarchy) Awaken (mb);
		}
		internal static void Deactivate (GameObject g)
		{
			if (Deferred (g)) return;
			foreach (GameObject x in ActiveSubtree (g))
				foreach (MonoBehaviour mb in x.m_comps.OfType<MonoBehaviour> ().ToArray ()) {
					mb.StopAllCoroutines ();
					if (mb.m_onEnabled) { mb.m_onEnabled = false; Call (mb, "OnDisable"); }
				}
		}
		internal static void DestroyNow (Object o)
		{
			if (o.m_destroyed) return;
			if (o is GameObject g) {
				List<GameObject> all = g.transform.Subtree ().Select (t => t.m_go).ToList ();
				if (g.activeInHierarchy) Deactivate (g);
				foreach (GameObject x in all)
					foreach (MonoBehaviour mb in x.m_comps.OfType<MonoBehaviour> ().ToArray ())
						if (mb.m_awoken && !x.m_asset) Call (mb, "OnDestroy");
				g.transform.m_parent?.m_children.Remove (g.transform);
				g.transform.m_parent = null;
				foreach (GameObject x in all) {
					foreach (Component c in x.m_comps) { c.m_destroyed = true; if (c is MonoBehaviour mb) { mb.StopAllCoroutines (); mb.m_invokes.Clear (); } }
					x.m_destroyed = true;
					(x.m_asset ? assets : scene).Remove (x);
				}
			} else if (o is Component c) {
				// Destroying a Transform does nothing here, silently. Unity refuses to destroy a
				// Transform and logs an error that points to destroying the GameObject instead.
				if (c is Transform) return;
				if (c is MonoBehaviour mb) {
					mb.StopAllCoroutines (); mb.m_invokes.Clear ();
					if (mb.m_onEnabled) { mb.m_onEnabled = false; Call (mb, "OnDisable"); }
					if (mb.m_awoken) Call (mb, "OnDestroy");
				}
				c.m_go.m_comps.Remove (c);
				c.m_destroyed = true;
			} else o.m_destroyed = true;
		}

		static List<MonoBehaviour> Behaviours () => scene.SelectMany (g => g.m_comps.OfType<MonoBehaviour> ()).ToList ();
		static bool Live (MonoBehaviour mb) => !mb.m_destroyed && mb.m_enabled && mb.m_go.activeInHierarchy && !mb.m_go.m_asset;

		internal static void Frame ()
		{
			Input.BeginFrame ();
			Time.Advance ();
			for (int pass = 0; pass < 10; pass++) {
				List<MonoBehaviour> starts = Behaviours ().Where (mb => mb.m_awoken && !mb.m_started && Live (mb)).ToList ();
				if (starts.Count == 0) break;
				foreach (MonoBehaviour mb in starts) if (!mb.m_started && Live (mb)) { mb.m_started = true; Call (mb, "Start"); }
			}
			Physics.Step ();
			List<MonoBehaviour> all = Behaviours ();
			foreach (MonoBehaviour mb in all) if (mb.m_started && Live (mb)) Call (mb, "Update");
			foreach (MonoBehaviour mb in all) RunInvokes (mb);
			foreach (MonoBehaviour mb in all)
				foreach (Coroutine c in mb.m_routines.ToArray ())
					if (!c.done && c.stepFrame != Time.frameCount && (c.waitFor == null || c.waitFor.done) && Time.s_time >= c.wakeTime - 1e-4) Step (c);
			foreach (MonoBehaviour mb in all) if (mb.m_started && Live (mb)) Call (mb, "LateUpdate");
			for (int pass = 0; pass < 10; pass++) {
				var due = destroyQueue.Where (d => d.time <= Time.s_time + 1e-4).ToList ();
				if (due.Count == 0) break;
				destroyQueue.RemoveAll (d => due.Contains (d));
				foreach (var d in due) DestroyNow (d.obj);
			}
			if (pendingLevel >= 0) { int l = pendingLevel; pendingLevel = -1; DoLoad (l); }
		}

		static void RunInvokes (MonoBehaviour mb)
		{
			foreach (InvokeEntry e in mb.m_invokes.ToArray ()) {
				if (mb.m_destroyed || !mb.m_invokes.Contains (e) || e.due > Time.s_time + 1e-4) continue;
				if (e.repeat < 0) mb.m_invokes.Remove (e);
				else e.due = Math.Max (e.due + e.repeat, Time.s_time + 1e-3);
				Call (mb, e.name);
			}
		}

		internal static void Step (Coroutine c)
		{
			c.stepFrame = Time.frameCount;
			while (!c.done) {
				if (c.stack.Count == 0 || c.owner.m_destroyed) break;
				IEnumerator e = c.stack.Peek ();
				bool more;
				try { more = e.MoveNext (); } catch (Exception ex) { LogException (ex); break; }
				if (!more) { c.stack.Pop (); continue; }
				object y = e.Current;
				c.waitFor = null; c.wakeTime = 0;
				if (y is IEnumerator n) { c.stack.Push (n); continue; }
				if (y is WaitForSeconds w) c.wakeTime = Time.s_time + w.m_t;
				else if (y is Coroutine other) c.waitFor = other;
				// Any other yielded value, null included, only waits for the next frame's
				// coroutine pass. Unity resumes some yield types at other points:
				// WaitForEndOfFrame at the end of the same frame, and WaitForFixedUpdate after the
				// physics step.
				return;
			}
			c.done = true;
			c.owner.m_routines.Remove (c);
		}

		// ---- scenes ----
		internal static void DoLoad (int index)
		{
			if (index < 0 || index >= scenes.Count) { Debug.LogError ("no scene number " + index); return; }
			foreach (GameObject g in scene.ToList ())
				if (!g.m_destroyed && g.transform.m_parent == null && !g.m_keep) DestroyNow (g);
			destroyQueue.RemoveAll (d => d.obj.m_destroyed);
			Physics.Step ();
			loadedLevel = index; sceneName = scenes[index].name;
			Time.s_sinceLoad = 0;
			log.Add ("scene loaded: " + sceneName);
			building = true;
			try { scenes[index].build?.Invoke (); } finally { building = false; }
			foreach (GameObject g in scene.ToList ())
				foreach (MonoBehaviour mb in g.m_comps.OfType<MonoBehaviour> ().ToArray ())
					if (!g.m_destroyed && g.activeInHierarchy) Awaken (mb);
		}
		internal static int SceneIndex (string name) => scenes.FindIndex (s => s.name == name);

		internal static Type FindType (string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies ().OrderBy (x => x != typeof (Component).Assembly)) {
				Type[] types;
				try { types = a.GetTypes (); } catch (ReflectionTypeLoadException ex) { types = ex.Types.Where (t => t != null).ToArray (); }
				foreach (Type t in types) if (t.Name == name && typeof (Component).IsAssignableFrom (t)) return t;
			}
			return null;
		}
	}

	internal static class Cloner
	{
		static bool IsSerializableClass (Type t) => t.IsClass && !typeof (Object).IsAssignableFrom (t) && t.IsDefined (typeof (SerializableAttribute), false) && t.Assembly != typeof (object).Assembly;
		static IEnumerable<FieldInfo> Fields (Type type)
		{
			for (Type t = type; t != null && t != typeof (object) && t != typeof (Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined (typeof (NonSerializedAttribute), false)) yield return f;
		}

		// Unity's serializer never leaves a serialized class, array or list field null.
		internal static void InitSerialized (object o) => Init (o, new HashSet<Type> ());
		static void Init (object o, HashSet<Type> stack)
		{
			if (!stack.Add (o.GetType ())) return;
			foreach (FieldInfo f in Fields (o.GetType ())) {
				if (f.DeclaringType.Namespace == "UnityEngine" || !(f.IsPublic || f.IsDefined (typeof (SerializeField), false))) continue;
				Type ft = f.FieldType;
				object v = f.GetValue (o);
				if (v == null) {
					if (ft.IsArray) v = Array.CreateInstance (ft.GetElementType (), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition () == typeof (List<>)) v = Activator.CreateInstance (ft);
					else if (IsSerializableClass (ft) && !ft.IsAbstract && !stack.Contains (ft) && ft.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) v = Activator.CreateInstance (ft, true);
					if (v != null) f.SetValue (o, v);
				}
				if (v != null && IsSerializableClass (v.GetType ())) Init (v, stack);
			}
			stack.Remove (o.GetType ());
		}

		internal static Object Instantiate (Object original, Vector3? pos, Quaternion? rot)
		{
			if (original is null) throw new ArgumentException ("nothing to copy");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object> (ReferenceEqualityComparer.Instance);
			if (src == null) {
				object copy = RuntimeHelpers.GetUninitializedObject (original.GetType ());
				CopyFields (original, copy, map);
				((Object)copy).name = original.name + "(Clone)";
				return (Object)copy;
			}
			var pairs = new List<(Component, Component)> ();
			var made = new List<GameObject> ();
			foreach (Transform t in src.transform.Subtree ()) {
				GameObject g = new GameObject (t.m_go.name, true) { m_active = t.m_go.m_active, tag = t.m_go.tag, layer = t.m_go.layer };
				made.Add (g);
				map[t.m_go] = g; map[t] = g.transform; pairs.Add ((t, g.transform));
				if (t != src.transform) { Transform p = (Transform)map[t.m_parent]; g.transform.m_parent = p; p.m_children.Add (g.transform); }
				foreach (Component c in t.m_go.m_comps) {
					if (c is Transform) continue;
					Component n = (Component)Activator.CreateInstance (c.GetType (), true);
					n.m_go = g; g.m_comps.Add (n); map[c] = n; pairs.Add ((c, n));
				}
			}
			foreach (var (a, b) in pairs) CopyFields (a, b, map);
			GameObject root = made[0];
			root.name = src.name + "(Clone)";
			root.transform.position = pos ?? src.transform.position;
			root.transform.rotation = rot ?? src.transform.rotation;
			root.transform.localScale = src.transform.localScale;
			if (!Eng.Deferred (root))
				foreach (GameObject g in made)
					foreach (MonoBehaviour mb in g.m_comps.OfType<MonoBehaviour> ().ToArray ())
						if (!g.m_destroyed && g.activeInHierarchy) Eng.Awaken (mb);
			return (Object)map[original];
		}

		/// <summary>
		/// Every field of the type and its bases is copied unless it is marked NonSerialized,
		/// including private fields without SerializeField. References to classes that are not
		/// serializable are shared with the original through Copy. Unity's Instantiate copies only
		/// serialized fields and leaves the others at the values a new instance starts with.
		/// </summary>
		static void CopyFields (object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields (from.GetType ()))
				if (!typeof (Delegate).IsAssignableFrom (f.FieldType)) f.SetValue (to, Copy (f.GetValue (from), map));
		}
		static object Copy (object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue (v, out object r)) return r;
			Type t = v.GetType ();
			if (v is Object || t.IsValueType || v is string || v is Delegate) return v;
			if (t.IsArray) {
				Array a = (Array)v, n = Array.CreateInstance (t.GetElementType (), a.Length);
				map[v] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue (Copy (a.GetValue (i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) {
				IList l = (IList)Activator.CreateInstance (t);
				map[v] = l;
				foreach (object e in (IList)v) l.Add (Copy (e, map));
				return l;
			}
			if (IsSerializableClass (t)) {
				object n = RuntimeHelpers.GetUninitializedObject (t);
				map[v] = n;
				CopyFields (v, n, map);
				return n;
			}
			return v;
		}
	}
}
