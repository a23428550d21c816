using UnityEngine;

/// <summary>
/// The editor's part: every scene and prefab of the game, built in code with blank art. Each scene
/// has its own file (IntroScene.cs, MainScene.cs, SelectStageScene.cs, ShopScene.cs, BattleScene.cs).
/// </summary>
public static partial class Scenes
{
	public const string Battle = "Battle";

	public static void Register ()
	{
		EngineHost.BuildAssets (() => {
			SharedAssets ();
			BattleAssets ();
			ShopAssets ();
		});
		EngineHost.RegisterScene ("Intro", () => Intro ());
		EngineHost.RegisterScene ("main", () => Main ());
		EngineHost.RegisterScene ("SelectStage", () => SelectStage ());
		EngineHost.RegisterScene ("Shop", () => Shop ());
		EngineHost.RegisterScene (Battle, () => BattleScene ());
	}

	static partial void SharedAssets ();
	static partial void BattleAssets ();
	static partial void ShopAssets ();
	static partial void Intro ();
	static partial void Main ();
	static partial void SelectStage ();
	static partial void Shop ();
	static partial void BattleScene ();

	// Small builders shared by the scenes.

	public static GameObject Obj (string name, GameObject parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject (name);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.transform.position = new Vector3 (x, y, 0);
		return go;
	}

	public static UILabel Label (string name, GameObject parent, string text = "")
	{
		UILabel label = Obj (name, parent).AddComponent<UILabel> ();
		label.text = text;
		return label;
	}

	public static UISprite Sprite (string name, GameObject parent, string spriteName = "")
	{
		UISprite sprite = Obj (name, parent).AddComponent<UISprite> ();
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>A button with a background sprite child, that sends function to target when clicked.</summary>
	public static GameObject Button (string name, GameObject parent, GameObject target, string function)
	{
		GameObject go = Obj (name, parent);
		go.AddComponent<UIButton> ();
		UIButtonMessage message = go.AddComponent<UIButtonMessage> ();
		message.target = target;
		message.functionName = function;
		Sprite ("Background", go, "button");
		return go;
	}

	public static AudioClip Clip (string name)
	{
		AudioClip clip = new AudioClip ();
		clip.name = name;
		return clip;
	}

	public static Defines.SoundObj Sound (string name)
	{
		Defines.SoundObj sound = new Defines.SoundObj ();
		sound.clip = Clip (name);
		return sound;
	}

	/// <summary>The NoticePopup (title, contents, portrait, OK button) that the stage select and the shop pop.</summary>
	public static NoticePopup Notice (GameObject ui)
	{
		GameObject popupObj = Obj ("NoticePopup", ui, 640, 360);
		popupObj.AddComponent<UIPanel> ();
		NoticePopup popup = popupObj.AddComponent<NoticePopup> ();
		popup.TitleText = Label ("Title", popupObj);
		popup.ContentText = Label ("Content", popupObj);
		popup.ContentText2 = Label ("Content2", popupObj);
		popup.sprite = Sprite ("Portrait", popupObj);
		popup.sound = Clip ("popup");
		Button ("OkButton", popupObj, popupObj, "OnOk");
		return popup;
	}
}
