// Stands in for the Unity engine (UnityEngine) for this project, not the real engine: vectors, rotations, colours, maths, random.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3 (float x, float y) { this.x = x; this.y = y; z = 0; }
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 one => new Vector3 (1, 1, 1);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public static Vector3 right => new Vector3 (1, 0, 0);
		public static Vector3 forward => new Vector3 (0, 0, 1);
		public float magnitude => (float)Math.Sqrt (x * x + y * y + z * z);
		public float sqrMagnitude => x * x + y * y + z * z;
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public void Normalize () { this = normalized; }
		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;
		public static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01 (t); return a + (b - a) * t; }
		public static float Angle (Vector3 a, Vector3 b)
		{
			float d = (float)Math.Sqrt (a.sqrMagnitude * b.sqrMagnitude);
			return d < 1e-15f ? 0 : (float)(Math.Acos (Mathf.Clamp (Dot (a, b) / d, -1, 1)) * Mathf.Rad2Deg);
		}
		public static Vector3 Slerp (Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01 (t);
			float ma = a.magnitude, mb = b.magnitude;
			if (ma < 1e-6f || mb < 1e-6f) return Lerp (a, b, t);
			Vector3 na = a / ma, nb = b / mb;
			float ang = (float)Math.Acos (Mathf.Clamp (Dot (na, nb), -1, 1));
			Vector3 dir;
			if (ang < 1e-5f) dir = Lerp (na, nb, t).normalized;
			else if (Math.PI - ang < 1e-5f) { Vector3 ax = Cross (na, Math.Abs (na.x) < 0.9f ? right : up).normalized; dir = Quaternion.AngleAxis (180 * t, ax) * na; }
			else { float s = (float)Math.Sin (ang); dir = na * ((float)Math.Sin ((1 - t) * ang) / s) + nb * ((float)Math.Sin (t * ang) / s); }
			return dir * (ma + (mb - ma) * t);
		}
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator - (Vector3 a) => new Vector3 (-a.x, -a.y, -a.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator / (Vector3 a, float d) => new Vector3 (a.x / d, a.y / d, a.z / d);
		public static bool operator == (Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
		public static bool operator != (Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals (object o) => o is Vector3 v && v.x == x && v.y == y && v.z == z;
		public override int GetHashCode () => HashCode.Combine (x, y, z);
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion (0, 0, 0, 1);
		public static Quaternion AngleAxis (float angle, Vector3 axis)
		{
			axis = axis.normalized;
			double h = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin (h);
			return new Quaternion (axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos (h));
		}
		public static Quaternion Inverse (Quaternion q) => new Quaternion (-q.x, -q.y, -q.z, q.w);
		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = Vector3.Cross (u, v) * 2;
			return v + t * q.w + Vector3.Cross (u, t);
		}
		/// <summary>
		/// Compares the absolute dot product, so q and -q count as equal here; Unity compares the
		/// signed dot, so there they are unequal.
		/// </summary>
		public static bool operator == (Quaternion a, Quaternion b) => Math.Abs (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 1 - 1e-6f;
		public static bool operator != (Quaternion a, Quaternion b) => !(a == b);
		public override bool Equals (object o) => o is Quaternion q && q.x == x && q.y == y && q.z == z && q.w == w;
		public override int GetHashCode () => HashCode.Combine (x, y, z, w);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color (1, 1, 1, 1);
		public static Color red => new Color (1, 0, 0, 1);
		public static Color black => new Color (0, 0, 0, 1);
		public static Color green => new Color (0, 1, 0, 1);
		public static Color gray => grey;
		public static Color blue => new Color (0, 0, 1, 1);
		public static Color yellow => new Color (1, 1, 0, 1);
		public static Color grey => new Color (0.5f, 0.5f, 0.5f, 1);
		public static Color Lerp (Color x, Color y, float t) { t = Mathf.Clamp01 (t); return new Color (x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
		/// <summary>
		/// Exact per-channel equality here, while Unity's Color == compares as a Vector4 and so
		/// allows a tiny difference.
		/// </summary>
		public static bool operator == (Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
		public static bool operator != (Color x, Color y) => !(x == y);
		public override bool Equals (object o) => o is Color c && c == this;
		public override int GetHashCode () => HashCode.Combine (r, g, b, a);
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds (Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get { return extents * 2; } set { extents = value * 0.5f; } }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
		public static float Abs (float f) => Math.Abs (f);
		public static float Sin (float f) => (float)Math.Sin (f);
		public static float Floor (float f) => (float)Math.Floor (f);
		public static float Clamp (float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static float Clamp01 (float v) => Clamp (v, 0, 1);
		public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp01 (t);
		public static float Repeat (float t, float len) => Clamp (t - Floor (t / len) * len, 0, len);
		public static float PingPong (float t, float len) { t = Repeat (t, len * 2); return len - Abs (t - len); }
	}

	public static class Random
	{
		internal const int Seed = 12345;
		/// <summary>
		/// Fixed seed: the same sequence every run, unlike Unity, which seeds its generator
		/// differently each launch.
		/// </summary>
		internal static System.Random rng = new System.Random (Seed);
		public static int Range (int min, int max) => max <= min ? min : rng.Next (min, max);
		/// <summary>
		/// NextDouble never reaches 1, so max is never returned here; Unity's float Range can
		/// return max.
		/// </summary>
		public static float Range (float min, float max) => min + (float)rng.NextDouble () * (max - min);
	}
}
