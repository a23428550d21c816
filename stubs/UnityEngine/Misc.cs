// Stands in for the Unity engine (UnityEngine) for this project, not the real engine: time, input, screen, application, resources, prefs, log, camera, rendering and audio holders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	[AttributeUsage (AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage (AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

	public static class Time
	{
		internal static double s_time, s_sinceLoad;
		public static float time => (float)s_time;
		public static float timeSinceLevelLoad => (float)s_sinceLoad;
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; private set; }
		internal static void Advance ()
		{
			// A fixed frame time scaled by timeScale, not the measured time of the frame as in
			// Unity.
			deltaTime = EngineHost.FrameTime * timeScale;
			s_time += deltaTime; s_sinceLoad += deltaTime;
			frameCount++;
		}
		internal static void Reset () { s_time = s_sinceLoad = 0; deltaTime = 0; timeScale = 1; frameCount = 0; }
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		internal static Vector3 s_pos, s_nextPos;
		internal static bool s_held, s_prevHeld, s_nextHeld;
		internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode> (), s_nextKeys = new HashSet<KeyCode> ();
		internal static void BeginFrame () { s_prevHeld = s_held; s_held = s_nextHeld; s_pos = s_nextPos; s_keys = s_nextKeys; s_nextKeys = new HashSet<KeyCode> (); }
		internal static void Reset () { s_pos = s_nextPos = Vector3.zero; s_held = s_prevHeld = s_nextHeld = false; s_keys.Clear (); s_nextKeys.Clear (); multiTouchEnabled = true; }
		public static Vector3 mousePosition => s_pos;
		public static bool multiTouchEnabled { get; set; } = true;
		/// <summary>
		/// Only button 0 is tracked; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown (int button) => button == 0 && s_held && !s_prevHeld;
		public static bool GetMouseButtonUp (int button) => button == 0 && !s_held && s_prevHeld;
		public static bool GetKeyDown (KeyCode key) => s_keys.Contains (key);
	}

	public enum ScreenOrientation { AutoRotation }

	public static class Screen
	{
		/// <summary>
		/// Fixed size, unlike Unity, where these give the real window or display size.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
		public static ScreenOrientation orientation { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	public static class Application
	{
		public static string persistentDataPath { get; internal set; }
		public static string dataPath { get; internal set; }
		public static void LoadLevel (int index) => Eng.pendingLevel = index;
		public static void LoadLevel (string name)
		{
			int i = Eng.SceneIndex (name);
			if (i < 0) Debug.LogError ("no scene named " + name); else Eng.pendingLevel = i;
		}
		public static void Quit () => Eng.quit = true;
	}

	public static class Resources
	{
		public static Object Load (string path) => Eng.resources.TryGetValue (path, out Object o) && o ? o : null;
		public static Object Load (string path, Type type) { Object o = Load (path); return o != null && type.IsInstanceOfType (o) ? o : null; }
		/// <summary>
		/// Does nothing here, where Unity unloads assets nothing references.
		/// </summary>
		public static void UnloadUnusedAssets () { }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; set; } = new byte[0];
		public TextAsset () { }
		public TextAsset (byte[] bytes) { this.bytes = bytes; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, (char type, string value)> s_prefs = new Dictionary<string, (char, string)> ();
		static string FilePath => Application.persistentDataPath == null ? null : Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt");
		internal static void Reset () => s_prefs.Clear ();
		internal static void Reload ()
		{
			s_prefs.Clear ();
			if (FilePath == null || !File.Exists (FilePath)) return;
			foreach (string line in File.ReadAllLines (FilePath)) {
				string[] p = line.Split ('\t');
				if (p.Length == 3) s_prefs[Unescape (p[0])] = (p[1][0], Unescape (p[2]));
			}
		}
		static string Escape (string s) => s.Replace ("\\", "\\\\").Replace ("\t", "\\t").Replace ("\n", "\\n");
		static string Unescape (string s)
		{
			var sb = new StringBuilder ();
			for (int i = 0; i < s.Length; i++)
				if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; sb.Append (c == 't' ? '\t' : c == 'n' ? '\n' : c); } else sb.Append (s[i]);
			return sb.ToString ();
		}
		/// <summary>
		/// Every set rewrites the whole file at once; Unity writes prefs to disk only on Save or
		/// when the application quits.
		/// </summary>
		static void Set (string key, char type, string value) { s_prefs[key] = (type, value); Save (); }
		static string Get (string key, char type) => s_prefs.TryGetValue (key, out var v) && v.type == type ? v.value : null;
		public static void Save ()
		{
			if (FilePath == null) return;
			Directory.CreateDirectory (Application.persistentDataPath);
			File.WriteAllLines (FilePath, s_prefs.Select (kv => Escape (kv.Key) + "\t" + kv.Value.type + "\t" + Escape (kv.Value.value)));
		}
		public static bool HasKey (string key) => s_prefs.ContainsKey (key);
		public static void SetFloat (string key, float value) => Set (key, 'f', value.ToString ("R", CultureInfo.InvariantCulture));
		public static float GetFloat (string key, float defaultValue = 0) { string v = Get (key, 'f'); return v == null ? defaultValue : float.Parse (v, CultureInfo.InvariantCulture); }
	}

	public static class Debug
	{
		public static void Log (object message) => Eng.log.Add (message?.ToString () ?? "null");
		public static void LogError (object message) => Eng.log.Add ("error: " + message);
	}

	public class Camera : Behaviour
	{
		public Rect rect = new Rect (0, 0, 1, 1);
		public float aspect { get; set; } = 1280f / 720f;
		/// <summary>
		/// Screen pixels map one-to-one onto world x and y, ignoring the camera's projection and
		/// rect, which Unity applies.
		/// </summary>
		public Vector3 ScreenToWorldPoint (Vector3 p) => new Vector3 (p.x, p.y, transform.position.z + p.z);
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader> ();
		/// <summary>
		/// Any name gives a shader, made on first request; Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find (string name) { if (!s_found.TryGetValue (name, out Shader s)) s_found[name] = s = new Shader { name = name }; return s; }
	}

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, Color> m_colors = new Dictionary<string, Color> ();
		public Material (Shader shader) { this.shader = shader; }
		public Material (Material source) { shader = source.shader; name = source.name; m_colors = new Dictionary<string, Color> (source.m_colors); }
		public void SetColor (string propertyName, Color c) => m_colors[propertyName] = c;
	}

	public class Renderer : Component
	{
		internal bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		Material m_material;
		[NonSerialized] bool m_own;
		public Material material {
			get { if (!m_own) { m_material = m_material != null ? new Material (m_material) : new Material ((Shader)null); m_own = true; } return m_material; }
			set { m_material = value; m_own = true; }
		}
	}
	public class MeshRenderer : Renderer { }

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawSphere (Vector3 center, float radius) { }
		public static void DrawLine (Vector3 from, Vector3 to) { }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, playOnAwake = true;
		public float pitch = 1;
		float m_volume = 1;
		static string Fmt (float v) => v.ToString (CultureInfo.InvariantCulture);
		string ClipName => clip != null ? clip.name : "none";
		public float volume {
			get { return m_volume; }
			set { value = Mathf.Clamp01 (value); if (value != m_volume) Eng.log.Add ("volume: " + ClipName + " " + Fmt (value)); m_volume = value; }
		}
		/// <summary>
		/// Writes a line to the engine log instead of playing sound.
		/// </summary>
		public void Play () { Eng.log.Add ("play: " + ClipName + " volume " + Fmt (m_volume)); }
		public void PlayOneShot (AudioClip c, float volumeScale) { if (c != null) Eng.log.Add ("play: " + c.name + " volume " + Fmt (m_volume * volumeScale)); }
		public void Stop () { Eng.log.Add ("stop: " + ClipName); }
	}
}
