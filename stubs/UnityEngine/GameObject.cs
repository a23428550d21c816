// Stands in for the Unity engine (UnityEngine) for this project, not the real engine: GameObject and Transform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Unity's PrimitiveType also has Sphere, Capsule, Cylinder, Cube and Quad; only Plane exists
	/// here.
	/// </summary>
	public enum PrimitiveType { Plane }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_comps = new List<Component> ();
		[NonSerialized] internal bool m_active = true, m_keep, m_asset;
		[NonSerialized] internal Transform m_transform;
		public string tag = "Untagged";
		public int layer;

		public GameObject (string name) : this (name, true) { }
		internal GameObject (string name, bool register)
		{
			this.name = name;
			m_transform = new Transform ();
			m_transform.m_go = this;
			m_comps.Add (m_transform);
			Eng.Register (this);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_active;
		public bool activeInHierarchy => m_active && (m_transform.m_parent == null || m_transform.m_parent.m_go.activeInHierarchy);
		public Camera camera => GetComponent<Camera> ();
		public Renderer renderer => GetComponent<Renderer> ();

		public void SetActive (bool value)
		{
			if (m_active == value) return;
			if (value) { m_active = true; if (activeInHierarchy) Eng.Activate (this); }
			else { if (activeInHierarchy) Eng.Deactivate (this); m_active = false; }
		}

		public T GetComponent<T> () { foreach (Component c in m_comps) if (c is T t) return t; return default; }
		public T[] GetComponents<T> () => m_comps.OfType<T> ().ToArray ();
		public T GetComponentInChildren<T> () => GetComponentsInChildren<T> (false).FirstOrDefault ();
		public T[] GetComponentsInChildren<T> () => GetComponentsInChildren<T> (false);
		public T[] GetComponentsInChildren<T> (bool includeInactive) =>
			m_transform.Subtree ().Where (t => includeInactive || t.m_go.activeInHierarchy).SelectMany (t => t.m_go.m_comps.OfType<T> ()).ToArray ();

		public T AddComponent<T> () where T : Component => (T)AddComponent (typeof (T));
		public Component AddComponent (string className) => AddComponent (Eng.FindType (className));
		public Component AddComponent (Type type)
		{
			Component c = (Component)Activator.CreateInstance (type, true);
			c.m_go = this;
			Cloner.InitSerialized (c);
			m_comps.Add (c);
			if (c is MonoBehaviour mb && !Eng.Deferred (this) && activeInHierarchy) Eng.Awaken (mb);
			return c;
		}

		public void SendMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			foreach (Component c in m_comps.ToArray ())
				if (c is MonoBehaviour mb) found |= Eng.Call (mb, methodName, value, true);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError ("nobody on " + name + " takes " + methodName);
		}

		public static GameObject Find (string name)
		{
			if (name.Contains ('/')) {
				string[] parts = name.TrimStart ('/').Split ('/', 2);
				foreach (GameObject g in Eng.scene)
					if (g.m_transform.m_parent == null && g.name == parts[0]) { Transform t = g.m_transform.Find (parts[1]); if (t != null && t.m_go.activeInHierarchy) return t.m_go; }
				return null;
			}
			foreach (GameObject g in Eng.scene) if (g.name == name && g.activeInHierarchy && !g.m_destroyed) return g;
			return null;
		}
		/// <summary>
		/// Only a Renderer is added here. Unity's CreatePrimitive also gives the object a mesh
		/// filter and a collider.
		/// </summary>
		public static GameObject CreatePrimitive (PrimitiveType type)
		{
			GameObject g = new GameObject (type.ToString ());
			g.AddComponent<Renderer> ();
			return g;
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition, localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform> ();

		internal IEnumerable<Transform> Subtree ()
		{
			yield return this;
			foreach (Transform c in m_children.ToArray ()) foreach (Transform t in c.Subtree ()) yield return t;
		}

		public Transform parent { get { return m_parent; } set { SetParent (value); } }
		void SetParent (Transform p)
		{
			if (p == m_parent) return;
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool wasActive = m_go.activeInHierarchy, nowActive = m_go.m_active && (p == null || p.m_go.activeInHierarchy);
			if (wasActive && !nowActive) Eng.Deactivate (m_go);
			m_parent?.m_children.Remove (this);
			m_parent = p;
			p?.m_children.Add (this);
			position = pos; rotation = rot;
			if (p != null) { Vector3 ps = p.lossyScale; localScale = new Vector3 (Div (scale.x, ps.x), Div (scale.y, ps.y), Div (scale.z, ps.z)); } else localScale = scale;
			if (!wasActive && nowActive) Eng.Activate (m_go);
		}
		static float Div (float a, float b) => b == 0 ? 0 : a / b;

		public Transform Find (string n)
		{
			Transform cur = this;
			foreach (string part in n.Split ('/')) {
				cur = cur.m_children.FirstOrDefault (c => c.m_go.name == part);
				if (cur == null) return null;
			}
			return cur;
		}

		public Quaternion rotation {
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse (m_parent.rotation) * value; }
		}
		public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale (m_parent.lossyScale, localScale);
		public Vector3 position {
			get { return m_parent == null ? localPosition : m_parent.TransformPoint (localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint (value); }
		}

		public Vector3 TransformPoint (Vector3 p) => position + rotation * Vector3.Scale (lossyScale, p);
		public Vector3 InverseTransformPoint (Vector3 p)
		{
			Vector3 v = Quaternion.Inverse (rotation) * (p - position), s = lossyScale;
			return new Vector3 (Div (v.x, s.x), Div (v.y, s.y), Div (v.z, s.z));
		}

		public void Translate (Vector3 v) => position += rotation * v;
		public void Translate (float x, float y, float z) => Translate (new Vector3 (x, y, z));
	}
}
