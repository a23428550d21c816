using UnityEngine;

/// <summary>
/// The "SelectStage" scene (build index 2): StageSelectManager with five stage buttons (number,
/// three stars, background), the page name, previous/next page, back, and the NoticePopup for the
/// level guide and the all-clear notice.
/// </summary>
public static partial class Scenes
{
	static partial void SelectStage ()
	{
		GameObject ui = Obj ("UI Root");
		NoticePopup popup = Notice (ui);

		GameObject managerObj = Obj ("StageSelectManager", ui);
		StageSelectManager manager = managerObj.AddComponent<StageSelectManager> ();
		manager.Notice = popup;
		manager.PageText = Label ("PageName", ui);
		manager.stageButtons = new CStageButton[5];
		for (int i = 0; i < manager.stageButtons.Length; i++) {
			GameObject go = Button ("Stage" + (i + 1), ui, managerObj, "OnStage");
			go.transform.position = new Vector3 (200 + i * 220, 360, 0);
			CStageButton button = go.AddComponent<CStageButton> ();
			button.back = go.GetComponentInChildren<UISprite> ();
			button.text = Label ("Number", go);
			button.star1 = Sprite ("Star1", go, "star").gameObject;
			button.star2 = Sprite ("Star2", go, "star").gameObject;
			button.star3 = Sprite ("Star3", go, "star").gameObject;
			manager.stageButtons [i] = button;
		}
		Button ("PrevPage", ui, managerObj, "OnPrevPage");
		Button ("NextPage", ui, managerObj, "OnNextPage");
		Button ("Back", ui, managerObj, "OnBack");
	}
}
