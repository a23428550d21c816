using System;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's part: starts the engine stand-in on scene 0 and plays the steps a person would
/// (wait, sleep, click, slide, tap, drag, key, show).
/// </summary>
public static class Host
{
	/// <summary>A fresh start, as a new process of the player: engine, game statics and scenes.</summary>
	public static void Start (string dataDir, int firstScene = 0)
	{
		EngineHost.Reset ();
		System.IO.Directory.CreateDirectory (dataDir);
		EngineHost.SetDataFolder (dataDir);
		// These profile fields are statics that survive scene loads, so each start clears them by
		// hand; otherwise one run's user, stage and tutorial flags would carry into the next.
		Defines.MyProfile.user = null;
		Defines.MyProfile.stageInfo = null;
		Defines.MyProfile.nAvailableCount = 0;
		Defines.MyProfile.nCurStage = 39;
		Defines.MyProfile.BgmMgr = new Defines.BgmManager ();
		Defines.MyProfile.perkInfo.Clear ();
		Defines.MyProfile.nLastClearedStage = 0;
		Defines.MyProfile.bFirstLevelup = false;
		Defines.MyProfile.IsTutorialPlayed = new bool[7];
		Scenes.Register ();
		EngineHost.LoadLevel (firstScene);
	}

	public static void Wait (float seconds)
	{
		// Seconds become a whole frame count: with a FrameTime of 0.02, say, wait:0.5 runs 25
		// frames, and a span under half a frame runs none; quitting stops the loop early.
		int frames = (int)Math.Round (seconds / EngineHost.FrameTime);
		for (int i = 0; i < frames && !EngineHost.Quit; i++)
			EngineHost.Frame ();
	}

	/// <summary>Runs one step; returns what it prints (only "show" prints).</summary>
	public static string Run (string step)
	{
		// The split is at the first colon only, so drag:100,200:300,400 keeps both points in arg;
		// a step without a colon gets an empty argument.
		int colon = step.IndexOf (':');
		string verb = colon < 0 ? step : step.Substring (0, colon);
		string arg = colon < 0 ? "" : step.Substring (colon + 1);
		switch (verb) {
		case "wait":
			// Invariant culture makes "0.5" parse the same under any system locale.
			Wait (float.Parse (arg, System.Globalization.CultureInfo.InvariantCulture));
			break;
		case "sleep":
			// Unlike wait, sleep follows wall-clock time, running a frame about every 10 ms, so
			// its frame count depends on the machine.
			var clock = System.Diagnostics.Stopwatch.StartNew ();
			double seconds = double.Parse (arg, System.Globalization.CultureInfo.InvariantCulture);
			while (clock.Elapsed.TotalSeconds < seconds && !EngineHost.Quit) {
				EngineHost.Frame ();
				System.Threading.Thread.Sleep (10);
			}
			break;
		case "click":
			Click (arg);
			break;
		case "slide":
			// slide:OnBgmSliderChange=0.3 sets the first active slider whose functionName is
			// OnBgmSliderChange to 0.3, then runs one frame.
			string[] kv = arg.Split ('=');
			UISlider slider = Active<UISlider> ().FirstOrDefault (s => s.functionName == kv [0]);
			if (slider == null)
				throw new ArgumentException ("no active slider calls " + kv [0]);
			slider.sliderValue = float.Parse (kv [1], System.Globalization.CultureInfo.InvariantCulture);
			EngineHost.Frame ();
			break;
		case "tap":
			// The press is held for one frame and released in the next, so both a down frame and
			// an up frame occur.
			Vector3 p = Point (arg);
			EngineHost.SetMouse (p, true);
			EngineHost.Frame ();
			EngineHost.SetMouse (p, false);
			EngineHost.Frame ();
			break;
		case "drag":
			string[] ends = arg.Split (':');
			Vector3 from = Point (ends [0]), to = Point (ends [1]);
			// The press is held at the start for 0.3 s of frames, then moves in ten even steps of
			// a tenth each with the button down, and is released at the end.
			EngineHost.SetMouse (from, true);
			Wait (0.3f);
			for (int i = 1; i <= 10; i++) {
				EngineHost.SetMouse (Vector3.Lerp (from, to, i / 10.0f), true);
				EngineHost.Frame ();
			}
			EngineHost.SetMouse (to, false);
			EngineHost.Frame ();
			break;
		case "key":
			// The argument must be a KeyCode member name such as Escape; any other text makes
			// Enum.Parse throw.
			EngineHost.PressKey ((KeyCode)Enum.Parse (typeof(KeyCode), arg));
			EngineHost.Frame ();
			break;
		case "show":
			return Show ();
		default:
			throw new ArgumentException ("unknown step: " + step);
		}
		return "";
	}

	/// <summary>Clicks the first (or the #n-th) active button whose UIButtonMessage calls the function.</summary>
	public static void Click (string function)
	{
		// click:OnPushDeploy1#2 clicks the second matching active button; without '#', n stays 1
		// and Skip(0) takes the first.
		int n = 1;
		int hash = function.IndexOf ('#');
		if (hash >= 0) {
			n = int.Parse (function.Substring (hash + 1));
			function = function.Substring (0, hash);
		}
		UIButtonMessage button = Active<UIButtonMessage> ().Where (b => b.functionName == function).Skip (n - 1).FirstOrDefault ();
		if (button == null)
			throw new ArgumentException ("no active button calls " + function);
		button.SendMessage ("OnClick");
		EngineHost.Frame ();
	}

	public static System.Collections.Generic.IEnumerable<T> Active<T> () where T : Component
	{
		// An object counts only if it and all its parents are active; the order follows
		// SceneObjects.
		return EngineHost.SceneObjects ().Where (o => o.activeInHierarchy).SelectMany (o => o.GetComponents<T> ());
	}

	/// <summary>The screen as text: labels, sprites, sliders, disabled buttons, characters, tagged objects, then the log since the last print.</summary>
	public static string Show ()
	{
		var sb = new StringBuilder ();
		sb.AppendLine ("== scene: " + EngineHost.SceneName);
		// The objects are copied into a list before anything is read from them.
		foreach (var o in EngineHost.SceneObjects ().Where (o => o.activeInHierarchy).ToList ()) {
			// Labels at alpha 0 are hidden and not printed.
			foreach (var label in o.GetComponents<UILabel> ().Where (l => l.alpha > 0))
				sb.AppendLine ("label " + o.name + ": " + label.text);
			// Fill is printed only below 1, and a position only for the two select marks.
			foreach (var sprite in o.GetComponents<UISprite> ())
				sb.AppendLine ("sprite " + o.name + ": " + sprite.spriteName + " alpha " + F (sprite.alpha) + Tint (sprite.color)
					+ (sprite.fillAmount < 1 ? " fill " + F (sprite.fillAmount) : "") + (o.name == "SelectMark" || o.name == "SelectIndicator" ? At (o) : ""));
			foreach (var sprite in o.GetComponents<tk2dSprite> ())
				sb.AppendLine ("tk2d sprite " + o.name + ": alpha " + F (sprite.color.a));
			foreach (var slider in o.GetComponents<UISlider> ())
				sb.AppendLine ("slider " + o.name + ": " + F (slider.sliderValue));
			foreach (var button in o.GetComponents<UIButton> ().Where (b => !b.isEnabled))
				sb.AppendLine ("button " + o.name + ": disabled");
			if (o.GetComponent<CFriend> () != null || o.GetComponent<CPixie> () != null)
				sb.AppendLine ("character " + o.name + At (o));
			if (o.tag != "Untagged")
				sb.AppendLine ("object " + o.name + " [" + o.tag + "]" + At (o));
		}
		foreach (string line in EngineHost.Log)
			sb.AppendLine ("log: " + line);
		// Clearing after printing makes each Show report only the log lines since the previous
		// one.
		EngineHost.Log.Clear ();
		return sb.ToString ();
	}

	/// <summary>A sprite's colour where it is not white (the perk icons: owned, trainable, blocked).</summary>
	static string Tint (Color c)
	{
		return c.r == 1 && c.g == 1 && c.b == 1 ? "" : " color " + F (c.r) + "," + F (c.g) + "," + F (c.b);
	}

	static string At (GameObject o)
	{
		return " at " + F (o.transform.position.x) + "," + F (o.transform.position.y);
	}

	static Vector3 Point (string xy)
	{
		string[] v = xy.Split (',');
		return new Vector3 (float.Parse (v [0], System.Globalization.CultureInfo.InvariantCulture), float.Parse (v [1], System.Globalization.CultureInfo.InvariantCulture), 0);
	}

	static string F (float v)
	{
		// At most two decimals, with trailing zeros dropped: 0.5 gives "0.5", 1.0 gives "1", 0.333
		// gives "0.33".
		return v.ToString ("0.##", System.Globalization.CultureInfo.InvariantCulture);
	}
}
