// Stands in for the Unity engine (UnityEngine) for this project, not the real engine: Object, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] string m_name = "";
		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool IsNull (Object o) => ReferenceEquals (o, null) || o.m_destroyed;
		public static implicit operator bool (Object o) => !IsNull (o);
		public static bool operator == (Object a, Object b) { bool an = IsNull (a), bn = IsNull (b); return an || bn ? an && bn : ReferenceEquals (a, b); }
		public static bool operator != (Object a, Object b) => !(a == b);
		public override bool Equals (object o) => o is Object u ? this == u : o == null && m_destroyed;
		public override int GetHashCode () => base.GetHashCode ();
		public override string ToString () => name;

		public static Object Instantiate (Object original) => Cloner.Instantiate (original, null, null);
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate (original, position, rotation);
		public static void Destroy (Object obj) { if (!IsNull (obj)) Eng.destroyQueue.Add ((obj, Time.s_time)); }
		public static void DontDestroyOnLoad (Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.m_keep = true;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_go;
		public GameObject gameObject => m_go;
		public Transform transform => m_go.transform;
		public override string name { get { return m_go.name; } set { m_go.name = value; } }
		public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
		public Camera camera => GetComponent<Camera> ();
		public T GetComponent<T> () => m_go.GetComponent<T> ();
		public T GetComponentInChildren<T> () => m_go.GetComponentInChildren<T> ();
		public T[] GetComponentsInChildren<T> (bool includeInactive) => m_go.GetComponentsInChildren<T> (includeInactive);
		public void SendMessage (string m) => m_go.SendMessage (m, null, SendMessageOptions.RequireReceiver);
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled {
			get { return m_enabled; }
			set {
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour mb && mb.m_awoken && m_go.activeInHierarchy && !Eng.Deferred (m_go)) {
					if (value && !mb.m_onEnabled) { mb.m_onEnabled = true; Eng.Call (mb, "OnEnable"); }
					else if (!value && mb.m_onEnabled) { mb.m_onEnabled = false; Eng.Call (mb, "OnDisable"); }
				}
			}
		}
	}

	public class WaitForSeconds { internal float m_t; public WaitForSeconds (float seconds) { m_t = seconds; } }
	internal class InvokeEntry { internal string name; internal double due; internal float repeat; }
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		internal double wakeTime;
		internal int stepFrame = -1;
		internal Coroutine waitFor;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken, m_onEnabled, m_started;
		[NonSerialized] internal List<Coroutine> m_routines = new List<Coroutine> ();
		[NonSerialized] internal List<InvokeEntry> m_invokes = new List<InvokeEntry> ();

		public void Invoke (string methodName, float time) => m_invokes.Add (new InvokeEntry { name = methodName, due = Time.s_time + time, repeat = -1 });
		/// <summary>
		/// A repeatRate of zero or less is stored here without a check, while Unity rejects so
		/// small a rate with an exception.
		/// </summary>
		public void InvokeRepeating (string methodName, float time, float repeatRate) => m_invokes.Add (new InvokeEntry { name = methodName, due = Time.s_time + time, repeat = repeatRate });
		public void CancelInvoke () => m_invokes.Clear ();

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			if (!m_go.activeInHierarchy && !Eng.Deferred (m_go)) { Debug.LogError ("coroutine not started: " + m_go.name + " is inactive"); return null; }
			Coroutine c = new Coroutine { owner = this };
			c.stack.Push (routine);
			m_routines.Add (c);
			Eng.Step (c);
			return c;
		}
		public void StopAllCoroutines () { foreach (Coroutine c in m_routines) c.done = true; m_routines.Clear (); }
	}
}
