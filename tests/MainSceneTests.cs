/*
 * Works through the main scene's info pages, perk training and task board by clicking through the
 * host, then checks labels, sprites, component state and the saved profile. Text reads the last
 * active label with a given name, because a name can repeat across pages. SavedUser reads the
 * profile back from disk and then restores the in-memory user, so a test can compare what was
 * written with what is live without disturbing later steps. Several tests edit User, save, and
 * restart the host on the same folder, so the next run starts from that edited save.
 */
using System;
using System.Linq;
using DataModels;
using UnityEngine;
using Xunit;

/// <summary>The main scene (character and pixie info, perk training, the task board), and the rules they rest on.</summary>
public class MainSceneTests
{
	/// <summary>
	/// Last rather than Single, because several pages can hold a label of the same name; it throws
	/// if no active label matches.
	/// </summary>
	static string Text (string name)
	{
		return Host.Active<UILabel> ().Last (l => l.name == name).text;
	}

	static UserData User { get { return Defines.MyProfile.user; } }

	/// <summary>
	/// Clears user before Load, so afterwards user holds only what the file gave. It then puts the
	/// live object back, so later steps and User keep working on it.
	/// </summary>
	static UserData SavedUser ()
	{
		UserData now = Defines.MyProfile.user;
		Defines.MyProfile.user = null;
		Defines.MyProfile.Load ();
		UserData saved = Defines.MyProfile.user;
		Defines.MyProfile.user = now;
		return saved;
	}

	[Fact]
	public void CharacterInfoShowsSkillsAndPerkIconsAndBackPutsTheCharacterBack ()
	{
		Game.Start ();
		Game.Steps ("wait:4");
		// Had after the menu placed her: the perk page shows it, her skill numbers stay.
		User.charData [0].obtainPerkList.Add (1);
		GameObject tify = Host.Active<CFriend> ().First ().gameObject;
		Vector3 place = tify.transform.position;
		string screen = Game.Steps ("click:OnGoInfo", "click:OnCharInfoButton1");
		Assert.Contains ("label Name: Tify", screen);
		Assert.Equal ("Lv.\n1", Text ("Level"));
		Assert.Contains ("sprite ExpFill: exp alpha 1 fill 0", screen);
		Assert.Equal (new[] { "Arrow", "13", "Physical", "1 sec", "500 m", "Both", "None" },
			new[] { "SkillName1", "Dmg1", "DmgType1", "CoolTime1", "Range1", "Targets1", "OnHit1" }.Select (Text));
		Assert.Equal (new[] { "Bomb (Active type)", "48", "Magical", "10 sec", "600 m" },
			new[] { "SkillName2", "Dmg2", "DmgType2", "CoolTime2", "Range2" }.Select (Text));
		// Opening the info page moves the character away from its menu spot; the back step later
		// must restore that position and a scale of 3,3,1.
		Assert.NotEqual (place, tify.transform.position);

		Game.Steps ("click:OnPerkButton");
		Assert.Equal ("0", Text ("TrainingPoints"));
		Color w = Color.white, r = Color.red, g = Color.green;
		// Nine slots with perk 1 already had: slot 1 is white; slots whose prerequisites are met
		// (2, 4, 7, 8, 9) are green; slots 3, 5 and 6, still waiting on an earlier slot in their
		// chain, are red.
		Assert.Equal (new[] { w, g, r, g, r, r, g, g, g }, Host.Active<UICharInfo> ().Single ().PerkList.Select (s => s.color));
		Assert.Contains ("sprite PerkIcon: Range up", Game.Steps ("click:OnPerk1_3"));
		Game.Steps ("click:OnBack", "wait:0.5");

		Game.Steps ("click:OnBackToMain");
		Assert.Equal (place, tify.transform.position);
		Assert.Equal (new Vector3 (3, 3, 1), tify.transform.localScale);
		// Steps with no arguments only reads the screen, here to see the character's menu button
		// again.
		Assert.Contains ("sprite CharInfo1:", Game.Steps ());
	}

	[Fact]
	public void PixieInfoShowsEffectsAndSetSavesTheCompanionAndMovesTheMark ()
	{
		Game.Start ();
		Game.Steps ("wait:4");
		// Pixie 3 is added as had after the menu loaded, so its tab button is enabled, while pixie
		// 1, not had, stays disabled and shows the unknown sprite.
		User.havingPixieID.Add (3);
		string tabs = Game.Steps ("click:OnGoInfo", "click:OnPixieTab");
		Assert.Contains ("button PixieInfo1: disabled", tabs);
		Assert.Contains ("sprite PixieInfo1: button_pixie_unknown", tabs);
		Assert.DoesNotContain ("button PixieInfo3: disabled", tabs);
		string screen = Game.Steps ("click:OnPixieInfoButton3");
		Assert.Contains ("label Name: Wari", screen);
		Assert.Contains ("label SkillName1: Slow", screen);
		Assert.Contains ("label Effect1: 20% chance that an arrow slows", screen);
		Assert.Contains ("label Effect2: Arrow damage +4", screen);
		Assert.DoesNotContain ("label Dmg1", screen);

		Assert.Contains ("label Notice: Wari with you!", Game.Steps ("click:OnSet"));
		Assert.Contains ("sprite SelectMark: select alpha 1 at 600,400", Game.Steps ("click:OnBackToMain"));
		// The choice is read from the saved profile, so Set or the return to main must have
		// written it; no pixie object stays active afterwards.
		Assert.Equal (3, SavedUser ().SelectedPixieID);
		Assert.Empty (Host.Active<CPixie> ());
	}

	[Fact]
	public void PerkTrainingSpendsGoldAndAPointAndChangesTheSkill ()
	{
		string dir = Game.Start ();
		string[] open = { "wait:4", "click:OnGoInfo", "click:OnCharInfoButton1", "click:OnPerkButton", "click:OnPerk1_1" };
		// With 0 gold and no training points, the notice shown is the one about points.
		Assert.Contains ("label Notice: No available training!", Game.Steps (open.Append ("click:OnGet").ToArray ()));
		User.nMoney = 300;
		User.charData [0].nAvailableTraining = 2;
		Defines.MyProfile.Save ();
		Host.Start (dir);
		Game.Steps (open);
		// Perk 1 costs 50 here: 300 gold drops to 250, the points go from 2 to 1, and the arrow's
		// damage rises from 13 to 18.
		string screen = Game.Steps ("click:OnGet", "wait:1.5", "click:OnSkillButton");
		Assert.Contains ("label Notice: Perk gained.", screen);
		Assert.Contains ("label Gold: 250", screen);
		Assert.Contains ("label Dmg1: 18", screen);
		UserData saved = SavedUser ();
		Assert.Equal (250, saved.nMoney);
		Assert.Equal (1, saved.charData [0].nAvailableTraining);
		Assert.Equal (new[] { 1 }, saved.charData [0].obtainPerkList);
	}

	// Slots: 1-3 and 4-6 are chains (2 needs 1; 3 needs 1 and 2), 7-9 stand alone; Bardo has no slot 9.
	[Theory]
	[InlineData (1, "OnPerk1_1", "", 1, 40, "Not enough gold!")]
	[InlineData (1, "OnPerk1_1", "1", 1, 1000, "Already having this perk!")]
	[InlineData (1, "OnPerk1_2", "", 1, 1000, "Can't train yet!")]
	[InlineData (1, "OnPerk1_3", "2", 1, 1000, "Can't train yet!")]
	[InlineData (1, "OnPerk1_3", "1,2", 1, 1000, "Perk gained.")]
	[InlineData (2, "OnPerk5", "", 1, 1000, "Perk is not available!")]
	public void OnGetFollowsThePrerequisiteRules (int button, string perk, string had, int points, int gold, string notice)
	{
		Game.Start ();
		Game.Steps ("wait:4");
		CharInfo c = User.charData [button - 1];
		// had lists slot numbers, and each becomes a perk id of nID*10+slot; for a character with
		// nID 1, "1,2" becomes 11 and 12.
		c.obtainPerkList.AddRange (had.Split (',', StringSplitOptions.RemoveEmptyEntries).Select (s => c.nID * 10 + int.Parse (s)));
		c.nAvailableTraining = points;
		User.nMoney = gold;
		int before = c.obtainPerkList.Count;
		string screen = Game.Steps ("click:OnGoInfo", "click:OnCharInfoButton" + button, "click:OnPerkButton", "click:" + perk);
		// Selecting an unavailable slot shows its notice at once, so Get is clicked only in the
		// other cases.
		if (notice != "Perk is not available!")
			screen = Game.Steps ("click:OnGet");
		Assert.Contains ("label Notice: " + notice, screen);
		// Only a granted perk grows the list, and by exactly one; every refusal leaves it
		// unchanged.
		Assert.Equal (before + (notice == "Perk gained." ? 1 : 0), c.obtainPerkList.Count);
	}

	[Fact]
	public void TaskBoardShowsTheCreatedTasksAndTheSavedOnesOnALaterVisit ()
	{
		string dir = Game.Start ();
		string screen = Game.Steps ("wait:4", "click:OnTaskMenu");
		Assert.Equal (3, User.availableTask.Count);
		Assert.Equal (3, Host.Active<TaskObj> ().Count (t => t.taskInfo != null));
		// The "#2" suffix targets the second matching button, whose note must show
		// availableTask[1].
		screen = Game.Steps ("click:OnTaskInfo#2");
		Assert.Equal (User.availableTask [1].taskName, Text ("Content"));
		Assert.Contains ("label Time: estimated time : 1 min", screen);
		Assert.Contains ("label Reward: Rewards : 10 supplies", screen);

		// The tasks are renamed, saved and the host restarted, so the later visit must show the
		// saved tasks rather than newly made ones.
		for (int i = 0; i < 3; i++)
			User.availableTask [i].taskName = "saved" + i;
		Defines.MyProfile.Save ();
		Host.Start (dir);
		Game.Steps ("wait:4", "click:OnTaskMenu");
		Assert.Equal (new[] { "saved0", "saved1", "saved2" }, Host.Active<TaskObj> ().Select (t => t.taskInfo.taskName));
	}

	// The board had old0..old2 and its last batch was made minutes ago; one batch is due every 10 minutes, at most 3.
	[Theory]
	[InlineData (5, 0)]
	[InlineData (25, 2)]
	[InlineData (95, 3)]
	public void DueTasksAreCountedCappedAndReplaceTheOldestOffers (int minutesAgo, int created)
	{
		string dir = Game.Start ();
		Game.Steps ("wait:4");
		for (int i = 0; i < 3; i++)
			User.availableTask [i].taskName = "old" + i;
		// The creation time is stored as text, in the local format of DateTime.ToString.
		User.taskCreationTime = DateTime.Now.AddMinutes (-minutesAgo).ToString ();
		Defines.MyProfile.Save ();
		Host.Start (dir);
		Game.Steps ("wait:4");
		Assert.Equal (3, User.availableTask.Count);
		// At 25 minutes, 2 batches are due: old0 and old1 drop from the front, old2 moves to slot
		// 0, and two new tasks fill slots 1 and 2. At 95 minutes, 9 batches are due, capped at 3,
		// so all three offers are replaced.
		Assert.Equal (new[] { "old0", "old1", "old2" }.Skip (created), User.availableTask.Take (3 - created).Select (t => t.taskName));
		Assert.DoesNotContain (User.availableTask.Skip (3 - created), t => t.taskName.StartsWith ("old"));
	}

	[Fact]
	public void ASentCharacterWorksUntilDoneThenGetAddsTheSuppliesAndFreesHim ()
	{
		string dir = Game.Start ();
		Game.Steps ("wait:4", "click:OnTaskMenu", "click:OnTaskInfo");
		TaskInfo task = User.availableTask [0];
		// After confirming, charData[1] is on duty, and the same task object has moved from the
		// offers into assignedTask.
		string screen = Game.Steps ("click:OnAssignChar1", "click:OnConfirmTask", "wait:1");
		Assert.Equal (CHAR_STATUS.STAT_ON_DUTY, User.charData [1].status);
		Assert.Same (task, User.assignedTask.Single ().task);
		Assert.DoesNotContain (task, User.availableTask);
		// One second after starting, the one-minute task shows 0:5x left.
		Assert.Matches ("label Countdown: 0:5[0-9]", screen);
		Assert.Single (SavedUser ().assignedTask);

		// An offered task's note after the working one's shows the offer's time, not that countdown.
		screen = Game.Steps ("click:OnTaskInfo#3", "click:OnCloseTaskInfo", "click:OnTaskInfo", "wait:1");
		Assert.Contains ("label Time: estimated time : 1 min", screen);
		Game.Steps ("click:OnCloseTaskInfo");

		// A busy worker is not offered.
		Assert.Contains ("button Worker1: disabled", Game.Steps ("click:OnTaskInfo", "click:OnAssignChar1"));
		Assert.Null (GameObject.Find ("SendPopup"));
		Game.Steps ("click:OnCloseTaskInfo");

		// Time passes: the task is due. A later run collects it (Get shows only when done) and ends as a quitting player's does.
		User.assignedTask [0].strCompleteDate = DateTime.Now.AddSeconds (-1).ToString ();
		Program.Main (new[] { "--data", dir, "wait:4", "click:OnTaskMenu", "click:OnTaskInfo#3", "click:OnGetReward" });

		// What that run saved: the task gone, the worker free, the supplies counted once.
		EngineHost.SetDataFolder (dir);
		UserData saved = SavedUser ();
		Assert.Empty (saved.assignedTask);
		Assert.Equal (10, saved.nSupplies);
		Assert.Equal (CHAR_STATUS.STAT_WAITING, saved.charData [1].status);
		Host.Start (dir);
		Game.Steps ("wait:4", "click:OnTaskMenu");
		CTaskManager board = Host.Active<CTaskManager> ().Single ();
		// The freed worker's button is enabled again on the board.
		Assert.True (board.charButton [0].GetComponent<UIButton> ().isEnabled);

		// AssignTask refuses a busy worker and any past nMaxAssignableTask (2).
		Assert.True (board.AssignTask (User.availableTask [0], 1));
		Assert.False (board.AssignTask (User.availableTask [0], 1));
		// Characters 2 and 3 are set to waiting by hand, so the refusal of the last call comes
		// from the cap and not from a busy worker.
		User.charData [2].status = CHAR_STATUS.STAT_WAITING;
		User.charData [3].status = CHAR_STATUS.STAT_WAITING;
		Assert.True (board.AssignTask (User.availableTask [0], 2));
		Assert.False (board.AssignTask (new TaskInfo (), 3));
		Assert.Equal (2, User.assignedTask.Count);
	}
}
