// Stands in for the Unity engine (UnityEngine) for this project, not the real engine: colliders, layers and trigger events (2D overlap in x, y).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger;
		internal virtual (Vector3 c, float r, float hx, float hy) World () => (transform.position, 0, 0, 0);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override (Vector3, float, float, float) World ()
		{
			Vector3 s = transform.lossyScale;
			// The radius scales by the larger of the x and y scale; Unity uses the largest of all
			// three axes.
			return (transform.TransformPoint (center), radius * Math.Max (Math.Abs (s.x), Math.Abs (s.y)), -1, -1);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override (Vector3, float, float, float) World ()
		{
			Vector3 s = transform.lossyScale;
			return (transform.TransformPoint (center), -1, Math.Abs (size.x * s.x) / 2, Math.Abs (size.y * s.y) / 2);
		}
	}

	public struct LayerMask
	{
		/// <summary>
		/// Layer numbers are this list's order, not read from the project's layer settings as in
		/// Unity.
		/// </summary>
		static readonly string[] s_names = { "Default", "ROAD", "MONSTER", "BULLET", "FRIEND", "TREASURE" };
		public static int NameToLayer (string name) => string.IsNullOrEmpty (name) ? -1 : Array.IndexOf (s_names, name);
	}

	public static class Physics
	{
		static bool[,] s_ignore = new bool[32, 32];
		static List<(Collider, Collider)> s_pairs = new List<(Collider, Collider)> ();

		public static void IgnoreLayerCollision (int layer1, int layer2, bool ignore)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) { Debug.LogError ("no such layer"); return; }
			s_ignore[layer1, layer2] = s_ignore[layer2, layer1] = ignore;
		}
		internal static void Reset () { s_ignore = new bool[32, 32]; s_pairs.Clear (); }

		static bool Overlap (Collider a, Collider b)
		{
			var (ca, ra, ax, ay) = a.World ();
			var (cb, rb, bx, by) = b.World ();
			if (ra < 0 && rb < 0) return Math.Abs (ca.x - cb.x) < ax + bx && Math.Abs (ca.y - cb.y) < ay + by;
			if (ra >= 0 && rb >= 0) { float dx = ca.x - cb.x, dy = ca.y - cb.y; return dx * dx + dy * dy < (ra + rb) * (ra + rb); }
			if (ra < 0) { (ca, ra, cb, bx, by) = (cb, rb, ca, ax, ay); }
			float px = Mathf.Clamp (ca.x, cb.x - bx, cb.x + bx) - ca.x, py = Mathf.Clamp (ca.y, cb.y - by, cb.y + by) - ca.y;
			return px * px + py * py < ra * ra;
		}

		internal static void Step ()
		{
			List<Collider> cols = Eng.scene.Where (g => !g.m_destroyed && g.activeInHierarchy).SelectMany (g => g.m_comps.OfType<Collider> ()).Where (c => c.m_enabled).ToList ();
			var now = new List<(Collider, Collider)> ();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++) {
					Collider a = cols[i], b = cols[j];
					// Only one side must be a trigger; Unity also needs a Rigidbody on one of the
					// two colliders.
					if (a.m_go == b.m_go || !(a.isTrigger || b.isTrigger) || s_ignore[a.m_go.layer & 31, b.m_go.layer & 31]) continue;
					if (Overlap (a, b)) now.Add ((a, b));
				}
			var set = new HashSet<(Collider, Collider)> (now);
			var old = new HashSet<(Collider, Collider)> (s_pairs);
			List<(Collider, Collider)> gone = s_pairs.Where (p => !set.Contains (p)).ToList ();
			s_pairs = now;
			foreach (var (a, b) in gone) { Send (a, b, "OnTriggerExit"); Send (b, a, "OnTriggerExit"); }
			foreach (var (a, b) in now) if (!old.Contains ((a, b))) { Send (a, b, "OnTriggerEnter"); Send (b, a, "OnTriggerEnter"); }
		}
		static void Send (Collider self, Collider other, string msg)
		{
			if (self.m_destroyed || self.m_go.m_destroyed || !self.m_go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in self.m_go.m_comps.OfType<MonoBehaviour> ().ToArray ()) Eng.Call (mb, msg, other);
		}
	}
}
