/*
 * Builds the main scene's info menu under the UI root and stores each piece in MainManager's or
 * UICharInfo's fields. Buttons in the menu itself send their messages to the manager's object,
 * while the popup's buttons send them to the popup object, where UICharInfo is attached. The menu,
 * the pixie panel and the popup get UIPanels at alpha 0, so they start invisible.
 */
using UnityEngine;

/// <summary>
/// The main scene's info menu: character and pixie tabs with their buttons, the pixie select mark, the
/// back button, and the UICharInfo popup (skill page, perk page with nine perk buttons, perk popup,
/// notice, Set for pixies).
/// </summary>
public static partial class Scenes
{
	static void MainInfoMenu (MainManager main, GameObject ui)
	{
		GameObject managerObj = main.gameObject;
		main.InfoMenu = Obj ("InfoMenu", ui);
		main.InfoMenu.AddComponent<UIPanel> ().alpha = 0;
		Btn ("Back", main.InfoMenu, managerObj, "OnBackToMain");

		main.TabObj = Obj ("Tabs", main.InfoMenu);
		main.CharTab = Btn ("CharTab", main.TabObj, managerObj, "OnCharTab");
		// The Characters tab starts out selected, with the select sprite and yellow text, while
		// the Pixies tab has the plain sprite and white text.
		main.CharTab.GetComponentInChildren<UISprite> ().spriteName = "Meun_button_select";
		main.CharTabText = Label ("CharTabText", main.CharTab, "Characters");
		main.CharTabText.color = Color.yellow;
		main.CharTabText.effectColor = Color.black;
		main.PixieTab = Btn ("PixieTab", main.TabObj, managerObj, "OnPixieTab");
		main.PixieTab.GetComponentInChildren<UISprite> ().spriteName = "Meun_button";
		main.PixieTabText = Label ("PixieTabText", main.PixieTab, "Pixies");
		main.PixieTabText.color = Color.white;
		main.PixieTabText.effectColor = Color.gray;

		main.CharPanel = Obj ("CharButtons", main.InfoMenu);
		for (int i = 0; i < 8; i++) {
			main.charInfoButton [i] = Btn ("CharInfo" + (i + 1), main.CharPanel, managerObj, "OnCharInfoButton" + (i + 1));
			main.charInfoButton [i].GetComponentInChildren<UISprite> ().spriteName = "button_friend_00" + i;
		}
		main.PixiePanel = Obj ("PixieButtons", main.InfoMenu);
		main.PixiePanel.AddComponent<UIPanel> ().alpha = 0;
		for (int i = 0; i < 5; i++) {
			main.PixieInfoButton [i] = Btn ("PixieInfo" + (i + 1), main.PixiePanel, managerObj, "OnPixieInfoButton" + (i + 1));
			// Pixie buttons are spaced 150 apart from x 300, giving 300, 450, 600, 750 and 900 at
			// y 400.
			main.PixieInfoButton [i].transform.position = new Vector3 (300 + i * 150, 400, 0);
			main.PixieInfoButton [i].GetComponentInChildren<UISprite> ().spriteName = "button_pixie_00" + (i + 1);
		}
		// Host.Show prints this mark's position because of its name, "SelectMark".
		main.SelectPixie = Sprite ("SelectMark", main.PixiePanel, "select").gameObject;

		// The popup: a character's skills and perks, or a pixie's effects.
		main.CharInfoPup = Obj ("CharInfo", main.InfoMenu);
		main.CharInfoPup.AddComponent<UIPanel> ().alpha = 0;
		GameObject pup = main.CharInfoPup;
		UICharInfo info = pup.AddComponent<UICharInfo> ();
		info.manager = main;
		info.CharPos = Obj ("CharPos", pup, 320, 360);
		info.Name = Label ("Name", pup);
		info.LvText = Label ("Level", pup);
		info.ExpBar = Obj ("ExpBar", pup).AddComponent<CHealthBar> ();
		info.ExpBar.foreground = Sprite ("ExpFill", info.ExpBar.gameObject, "exp");
		info.ExpText = Label ("ExpText", pup, "Exp");
		info.SpecialText = Label ("Special", pup, "Finds stealth monsters");
		// The target is pup rather than the manager, so OnSkillButton and the other popup handlers
		// reach UICharInfo.
		info.SkillButton = Btn ("SkillTab", pup, pup, "OnSkillButton");
		Label ("SkillTabText", info.SkillButton, "Skills");
		info.PerkButton = Btn ("PerkTab", pup, pup, "OnPerkButton");
		Label ("PerkTabText", info.PerkButton, "Perks");
		info.SetButton = Btn ("Set", pup, pup, "OnSet");
		info.Notice = Label ("Notice", pup).gameObject;

		info.SkillPage = Obj ("SkillPage", pup);
		info.SkillName1 = Label ("SkillName1", info.SkillPage);
		info.SkillName2 = Label ("SkillName2", info.SkillPage);
		info.Skill1 = Obj ("Skill1", info.SkillPage);
		info.Skill2 = Obj ("Skill2", info.SkillPage);
		// SkillLabels returns the six labels in a fixed order, so indexes 0 to 5 map onto Dmg,
		// DmgType, CoolTime, Range, Targets and Type, and the last label, named OnHit, fills Type1
		// or Type2.
		UILabel[] skill1 = SkillLabels (info.Skill1, "1"), skill2 = SkillLabels (info.Skill2, "2");
		info.Dmg1 = skill1 [0]; info.DmgType1 = skill1 [1]; info.CoolTime1 = skill1 [2]; info.Range1 = skill1 [3]; info.Targets1 = skill1 [4]; info.Type1 = skill1 [5];
		info.Dmg2 = skill2 [0]; info.DmgType2 = skill2 [1]; info.CoolTime2 = skill2 [2]; info.Range2 = skill2 [3]; info.Targets2 = skill2 [4]; info.Type2 = skill2 [5];
		info.Pixie = Obj ("PixieEffects", info.SkillPage);
		info.PixieText1 = Label ("Effect1", info.Pixie);
		info.PixieText2 = Label ("Effect2", info.Pixie);

		// Perk slots 1..9: OnPerk1_1..1_3 and 2_1..2_3 are two chains, OnPerk3..5 stand alone.
		info.PerkPage = Obj ("PerkPage", pup);
		info.ATCount = Label ("TrainingPoints", info.PerkPage);
		info.PerkPanel = Obj ("PerkButtons", info.PerkPage);
		// PerkList follows this order: indexes 0 to 2 hold the first chain, 3 to 5 the second, and
		// 6 to 8 perks 3, 4 and 5.
		foreach (string perk in new[] { "1_1", "1_2", "1_3", "2_1", "2_2", "2_3", "3", "4", "5" })
			info.PerkList.Add (Btn ("Perk" + perk, info.PerkPanel, pup, "OnPerk" + perk).GetComponentInChildren<UISprite> ());
		info.originalColor = Color.white;
		info.redColor = Color.red;
		info.greenColor = Color.green;

		info.Popup = Obj ("PerkPopup", pup);
		info.PerkName = Label ("PerkName", info.Popup);
		info.PerkDesc = Label ("PerkDesc", info.Popup);
		info.TrainingCost = Label ("TrainingCost", info.Popup);
		info.PerkIcon = Sprite ("PerkIcon", info.Popup);
		Btn ("GetPerk", info.Popup, pup, "OnGet");
		Btn ("PerkBack", info.Popup, pup, "OnBack");
	}

	static UILabel[] SkillLabels (GameObject parent, string n)
	{
		// The suffix n makes each skill's label names distinct, such as Dmg1 and Dmg2.
		string[] names = { "Dmg", "DmgType", "CoolTime", "Range", "Targets", "OnHit" };
		UILabel[] labels = new UILabel[names.Length];
		for (int i = 0; i < names.Length; i++)
			labels [i] = Label (names [i] + n, parent);
		return labels;
	}
}
