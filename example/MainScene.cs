using UnityEngine;

/// <summary>
/// Scene 1 "main": MainManager's menu (play, info, shop, options, exit, gold), the eight character
/// places, the option panel with its sliders, the message popup, and the "Panel" UI root that the
/// friends' cooldown bars join. The info menu (MainInfo.cs) and the village task board follow.
/// </summary>
public static partial class Scenes
{
	static partial void Main ()
	{
		GameObject cam = Obj ("Main Camera");
		cam.AddComponent<Camera> ();
		GameObject ui = Obj ("Panel");
		ui.AddComponent<UIPanel> ();

		GameObject managerObj = Obj ("MainManager", ui);
		MainManager main = managerObj.AddComponent<MainManager> ();
		main.camera = cam;
		main.m_friendManager = Resources.Load ("Prefab/Manager/FriendManager") as GameObject;
		main.m_pixieManager = Resources.Load ("Prefab/Manager/PixieManager") as GameObject;

		main.PlayButton = Btn ("Play", ui, managerObj, "OnStartGame");
		main.InfoButton = Btn ("Info", ui, managerObj, "OnGoInfo");
		main.ShopMenu = Btn ("Shop", ui, managerObj, "OnGoShop");
		main.OptionButtion = Btn ("Option", ui, managerObj, "OnOption");
		main.ExitButton = Btn ("Exit", ui, managerObj, "OnExitGame");
		main.GoldText = Label ("Gold", ui);
		main.Gold = main.GoldText.gameObject.AddComponent<ResourcePanel> ();
		main.Gold.text = main.GoldText;
		main.Gold.duration = 1.0f;

		for (int i = 0; i < 8; i++) {
			main.charPos [i] = Obj ("CharPlace" + (i + 1), null, 150 + i * 140, 200);
			Sprite ("EmptyPlace", main.charPos [i], "empty_place");
		}

		main.OptionPanel = Obj ("OptionPanel", ui);
		main.OptionPanel.AddComponent<UIPanel> ().alpha = 0;
		main.BgmSlider = Slider ("BgmSlider", main.OptionPanel, managerObj, "OnBgmSliderChange");
		main.SfxSlider = Slider ("SfxSlider", main.OptionPanel, managerObj, "OnSoundSliderChange");
		Btn ("CloseOption", main.OptionPanel, managerObj, "OnOption");

		main.PopupPanel = Obj ("MessagePopup", ui);
		main.PopupPanel.AddComponent<UIPanel> ().alpha = 0;
		main.MessageText = Label ("Message", main.PopupPanel);
		Btn ("CloseMessage", main.PopupPanel, managerObj, "ClosePopup");

		MainInfoMenu (main, ui);
		MainTaskBoard (main, ui);
	}

	/// <summary>The village task board: open offers, working slots, the task note, the worker choice and the confirm popup.</summary>
	static void MainTaskBoard (MainManager main, GameObject ui)
	{
		GameObject board = Obj ("TaskBoard", ui, 200, 560);
		CTaskManager tasks = board.AddComponent<CTaskManager> ();
		tasks.mainManager = main;
		tasks.nMaxTask = 3;
		tasks.nMaxAssignableTask = 2;
		tasks.fCreationDuration = 10;
		Btn ("OpenBoard", board, board, "OnTaskMenu");
		tasks.TaskPos = new GameObject[3];
		for (int i = 0; i < 3; i++)
			tasks.TaskPos [i] = Obj ("TaskSlot" + (i + 1), board, 100 + i * 120, 600);
		tasks.WorkingTaskPos = new GameObject[2];
		for (int i = 0; i < 2; i++)
			tasks.WorkingTaskPos [i] = Obj ("WorkSlot" + (i + 1), board, 100 + i * 120, 480);

		tasks.NotePanel = HiddenPanel ("TaskNote", board);
		TaskObj note = Obj ("Note", tasks.NotePanel).AddComponent<TaskObj> ();
		note.charSprite = Sprite ("Worker", note.gameObject);
		note.taskText = Label ("Kind", note.gameObject);
		note.contentText = Label ("Content", note.gameObject);
		note.timeText = Label ("Time", note.gameObject);
		note.rewardText = Label ("Reward", note.gameObject);
		note.getButton = Btn ("GetReward", note.gameObject, board, "OnGetReward");
		tasks.NoteObj = note.gameObject;
		Btn ("CloseNote", tasks.NotePanel, board, "OnCloseTaskInfo");
		ElderObj elder = Obj ("Elder", tasks.NotePanel).AddComponent<ElderObj> ();
		elder.balloon = Sprite ("Balloon", elder.gameObject, "balloon");
		elder.talkText = Label ("ElderTalk", elder.gameObject, "Well done! Here is your reward.");
		tasks.ElderObj = elder.gameObject;
		tasks.ElderObj.SetActive (false);

		// Worker buttons for characters 1 to 7 (index 0 is character 1); only the first two can be sent.
		tasks.SelectPanel = HiddenPanel ("WorkerChoice", board);
		tasks.charButton = new GameObject[7];
		for (int i = 0; i < 7; i++) {
			if (i < 2)
				tasks.charButton [i] = Btn ("Worker" + (i + 1), tasks.SelectPanel, board, "OnAssignChar" + (i + 1));
			else
				(tasks.charButton [i] = Obj ("Worker" + (i + 1), tasks.SelectPanel)).AddComponent<UIButton> ();
			Label ("WorkerName", tasks.charButton [i], FriendNames [i + 1]);
		}

		tasks.PopupPanel = HiddenPanel ("SendPopup", board);
		Label ("SendText", tasks.PopupPanel, "Send this character on the task?");
		Btn ("Confirm", tasks.PopupPanel, board, "OnConfirmTask");
		Btn ("Cancel", tasks.PopupPanel, board, "OnCancelTask");

		tasks.GlobalPopup = HiddenPanel ("TaskResult", board);
		tasks.messageText = Label ("ResultText", tasks.GlobalPopup);
		Btn ("CloseResult", tasks.GlobalPopup, board, "OnCloseResult");
	}

	/// <summary>A button whose face sprite is named after it, so the screen print tells the buttons apart.</summary>
	static GameObject Btn (string name, GameObject parent, GameObject target, string function)
	{
		GameObject go = Button (name, parent, target, function);
		go.transform.Find ("Background").name = name;
		return go;
	}

	/// <summary>A hidden UIPanel (alpha 0 as saved in the editor; the managers raise it before showing).</summary>
	static GameObject HiddenPanel (string name, GameObject parent)
	{
		GameObject go = Obj (name, parent);
		go.AddComponent<UIPanel> ().alpha = 0;
		go.SetActive (false);
		return go;
	}
}
