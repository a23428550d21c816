using UnityEngine;

/// <summary>
/// The battle scene ("Battle", build index 4): CGameManager with every field it reads, the UI
/// "Panel" that holds health bars and cooldowns, the notice text, countdown and result sprite,
/// touch marks, bomb and range markers, the menu (volume sliders, resume, leave), the deploy menu
/// and panel, the result popup, the tutorial's guide, and the test stage's panel.
/// </summary>
public static partial class Scenes
{
	static partial void BattleScene ()
	{
		GameObject gmObj = Obj ("GameManager");
		GameObject ui = Obj ("UI Root");
		// Health bars and cooldown bars are put under "Panel".
		Obj ("Panel", ui).AddComponent<UIPanel> ();

		// Found by name in Awake, so the test panel is up while the scene starts.
		GameObject test = Obj ("TestPanel", ui);
		Label ("FCount", test);
		Label ("SCount", test, "0");
		Label ("Fps", test);
		Button ("SpawnSprite", test, gmObj, "OnSpawnSprite");

		CGameManager gm = gmObj.AddComponent<CGameManager> ();
		gm.TestPanel = test;
		gm.m_cam = Obj ("Main Camera").AddComponent<Camera> ();
		gm.uiCam = Obj ("UI Camera").AddComponent<Camera> ();
		gm.SoundReadyGo = Sound ("ReadyGo");
		gm.WinSound = Sound ("Win");
		gm.LostSound = Sound ("Lost");
		gm.UseSound = Sound ("UseSkill");
		gm.CoolSound = Sound ("Cooling");
		gm.PhysicEffect = s_physicEffect;
		gm.MagicEffect = s_magicEffect;
		gm.m_Sprite = s_testSprite;

		gm.NoticeText = Label ("NoticeText", ui).gameObject;
		gm.WarningSign = Sprite ("WarningSign", ui, "warning").gameObject;
		gm.ResultSprite = Sprite ("ResultSprite", ui);
		gm.MenuButton = Button ("MenuButton", ui, gmObj, "OnMenu").GetComponent<UIButton> ();
		gm.FriendButton = Button ("FriendButton", ui, gmObj, "OnSpawnFriend").GetComponent<UIButton> ();
		gm.FriendButton.transform.position = new Vector3 (1200, 80, 0);
		gm.RangeMarker = Sprite ("RangeMarker", ui, "range").gameObject;
		gm.BombMarker = TouchMarkObj ("BombMarker", ui, "bomb_mark");
		for (int i = 0; i < gm.marker.Length; i++)
			gm.marker [i] = TouchMarkObj ("TouchMark" + (i + 1), ui, "touch");

		GameObject menu = Panel ("MenuPanel", ui);
		gm.MenuPanel = menu;
		gm.BgmSlider = Slider ("BgmSlider", menu, gmObj, "OnBgmSliderChange");
		gm.SfxSlider = Slider ("SfxSlider", menu, gmObj, "OnSoundSliderChange");
		Button ("Resume", menu, gmObj, "OnExitOption");
		Button ("Leave", menu, gmObj, "OnEscape");

		GameObject deployMenu = Panel ("DeployMenu", ui);
		deployMenu.AddComponent<TweenPosition> ().enabled = false;
		DeployMenu deploy = deployMenu.AddComponent<DeployMenu> ();
		deploy.AvCount = Label ("AvCount", deployMenu);
		deploy.charB = new GameObject[7];
		for (int i = 0; i < 7; i++) {
			deploy.charB [i] = Button ("CharB" + (i + 1), deployMenu, gmObj, "OnPushDeploy" + (i + 1));
			deploy.charB [i].GetComponentInChildren<UISprite> ().spriteName = "button_friend_00" + (i + 1);
		}
		Button ("CancelMenu", deployMenu, gmObj, "OnCancelMenu");
		gm.DeployMenu = deployMenu;
		gm.DeployPanel = Panel ("DeployPanel", ui);
		Button ("Confirm", gm.DeployPanel, gmObj, "OnConfirmDeploy");
		Button ("Cancel", gm.DeployPanel, gmObj, "OnCancelDeploy");

		gm.ResultMenu = ResultMenu (ui, gmObj);

		TutorialManager tutorial = Obj ("Tutorial", ui).AddComponent<TutorialManager> ();
		tutorial.guideText = Label ("GuideText", tutorial.gameObject);
		tutorial.pointer = Sprite ("Pointer", tutorial.gameObject, "pointer").gameObject;
		tutorial.target = Sprite ("Target", tutorial.gameObject, "target").gameObject;
		tutorial.guideText.gameObject.SetActive (false);
		tutorial.pointer.SetActive (false);
		tutorial.target.SetActive (false);
		gm.tutorial = tutorial;
	}

	static GameObject Panel (string name, GameObject parent)
	{
		GameObject go = Obj (name, parent);
		go.AddComponent<UIPanel> ();
		return go;
	}

	static TouchMark TouchMarkObj (string name, GameObject parent, string spriteName)
	{
		UISprite sprite = Sprite (name, parent, spriteName);
		TouchMark mark = sprite.gameObject.AddComponent<TouchMark> ();
		mark.sprite = sprite;
		sprite.gameObject.SetActive (false);
		return mark;
	}

	/// <summary>The result: quest texts with their stars and "Clear!" marks, gold and exp counters, eight character slots with level-up marks, back to the stages.</summary>
	static GameObject ResultMenu (GameObject ui, GameObject gmObj)
	{
		GameObject go = Panel ("ResultMenu", ui);
		ResultPopup popup = go.AddComponent<ResultPopup> ();
		popup.star = new GameObject[3];
		popup.ClearText = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			popup.star [i] = Sprite ("Star" + (i + 1), go, "star").gameObject;
			popup.ClearText [i] = Label ("Clear" + (i + 1), go, "Clear!").gameObject;
		}
		popup.QuestText1 = Label ("Quest1", go);
		popup.QuestText2 = Label ("Quest2", go);
		popup.QuestText3 = Label ("Quest3", go);
		popup.TotalGold = Obj ("TotalGold", go);
		popup.GoldObj = popup.TotalGold.AddComponent<ResourcePanel> ();
		popup.GoldObj.text = Label ("Gold", popup.TotalGold, "0");
		popup.GoldObj.duration = 1;
		popup.TotalExp = Obj ("TotalExp", go);
		popup.ExpObj = popup.TotalExp.AddComponent<ResourcePanel> ();
		popup.ExpObj.text = Label ("Exp", popup.TotalExp, "0");
		popup.ExpObj.duration = 1;
		popup.CharStatus = new GameObject[8];
		popup.lvUpList = new GameObject[8];
		for (int i = 0; i < 8; i++) {
			popup.CharStatus [i] = Obj ("CharSlot" + (i + 1), go, 200 + i * 120, 200);
			popup.lvUpList [i] = Sprite ("LvUp" + (i + 1), go, "lv_up").gameObject;
			popup.lvUpList [i].AddComponent<tk2dSpriteAnimator> ().clips.Add (new tk2dSpriteAnimationClip { name = "LvUp", wrapMode = tk2dSpriteAnimationClip.WrapMode.Once });
		}
		popup.LvUpSound = Sound ("LvUp");
		popup.QuestClearSound = Sound ("QuestClear");
		popup.ResourceSound = Sound ("Counting");
		Button ("StageDone", go, gmObj, "OnStageDone");
		return go;
	}
}
