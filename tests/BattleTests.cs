using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CommonSkill;
using DataModels;
using Defines;
using UnityEngine;
using Xunit;

/// <summary>The battle's waves and treasure, the menu and leaving, the result; and the rules they rest on.</summary>
public class BattleTests
{
	/// <summary>A new player's way in: the main menu, then the first stage of the stage select (with or without its guides).</summary>
	static string ToStage1 (bool tutorials)
	{
		string dir = Game.Start ();
		Game.Steps ("wait:4");
		if (!tutorials)
			MyProfile.IsTutorialPlayed [0] = MyProfile.IsTutorialPlayed [1] = true;
		Game.Steps ("click:OnStartGame", "click:OnStage", "wait:0.1");
		return dir;
	}

	static CMonster[] Monsters () => Host.Active<CMonster> ().Where (m => m.m_nCurHp > 0).ToArray ();

	/// <summary>Taps the nearest live monster in Tify's range every half second (or, while a guide is up, a harmless spot) until the result shows.</summary>
	static void FightUntilOver (bool shoot)
	{
		for (int i = 0; i < 240 && GameObject.Find ("ResultSprite") == null; i++) {
			CMonster target = Monsters ().Where (m => m.transform.position.x < 600).OrderBy (m => m.transform.position.x).FirstOrDefault ();
			if (shoot && target != null)
				Host.Run ("tap:" + target.transform.position.x + "," + target.transform.position.y);
			else if (GameObject.Find ("GuideText") != null)
				Host.Run ("tap:1000,100");
			Host.Wait (0.5f);
		}
	}

	[Fact]
	public void CountsDownSpawnsTheWaveAndLosesWhenTheTreasureIsCarriedOff ()
	{
		string dir = ToStage1 (false);
		Assert.Contains ("label NoticeText: Ready", Game.Steps ("wait:1"));
		Assert.Contains ("label NoticeText: 2", Game.Steps ("wait:1"));
		Assert.Contains ("label NoticeText: 1", Game.Steps ("wait:1"));
		Assert.Empty (Monsters ());
		string screen = Game.Steps ("wait:1.1");
		Assert.Contains ("label NoticeText: Go!", screen);
		Assert.Contains ("log: play: BGM_BasicBattle volume 1", screen);
		// The goblins come one by one, four seconds apart, from the start of path 1.
		Vector3 at = Monsters ().Single ().transform.position;
		Assert.InRange (at.x, 1240, 1250);
		Assert.Equal (360, at.y);
		Host.Wait (4);
		Assert.Equal (2, Monsters ().Length);

		File.Delete (Path.Combine (dir, "user.dat"));
		FightUntilOver (false);
		screen = Game.Steps ("wait:2.1");
		Assert.Contains ("sprite ResultSprite: lose", screen);
		Assert.Contains ("log: play: Lost", screen);
		Assert.True (GameObject.Find ("ResultMenu").activeInHierarchy);
		// The carrier took the treasure back to the start of its path; the other goblin is still about.
		Assert.Single (Monsters ());
		Assert.True (File.Exists (Path.Combine (dir, "user.dat")));
		Assert.Empty (MyProfile.user.ClearedStage);
	}

	[Fact]
	public void KillingEveryMonsterWinsCountsTheRewardsAndTheStageSelectShowsTheStars ()
	{
		ToStage1 (true);
		CharInfo tify = MyProfile.user.charData [0];
		FightUntilOver (true);
		string screen = Game.Steps ("wait:5");
		Assert.Contains ("sprite ResultSprite: victory", screen);
		Assert.Contains ("log: play: Win", screen);
		// Quest 1 (perfect defence) and 2 (few skills) cleared, 3 (more than one character) not.
		Assert.Contains ("label Quest1: Perfect Defence", screen);
		Assert.Equal (new[] { true, true, false }, Enumerable.Range (1, 3).Select (i => GameObject.Find ("Star" + i) != null));
		Assert.Contains ("log: play: QuestClear", screen);
		// Two level-2 goblins: 2 x 203 exp x 1.4 = 568; gold (2 x 20 + 568 / 20) x 1.4 = 95.
		Assert.Contains ("label Exp: 568", screen);
		Assert.Contains ("label Gold: 95", screen);
		Assert.Equal (95, MyProfile.user.nMoney);
		Assert.Equal (2, tify.nLv);
		Assert.Equal (568 - 392, tify.nExp);
		Assert.Equal (1, tify.nAvailableTraining);
		Assert.Contains ("label LvText: Lv.2", screen);
		Assert.True (GameObject.Find ("LvUp1").activeInHierarchy);
		Assert.Equal (1, MyProfile.nLastClearedStage);

		screen = Game.Steps ("click:OnStageDone", "wait:0.1");
		Assert.Contains ("== scene: SelectStage", screen);
		Assert.Contains ("label Title: Perk point gained!", screen);
		CStageButton[] buttons = Host.Active<CStageButton> ().ToArray ();
		Assert.True (buttons [0].star2.activeSelf && !buttons [0].star3.activeSelf);
		Assert.Equal ("stage_select", buttons [1].back.spriteName);
		// The next battle plays its own music again.
		Assert.Contains ("log: play: BGM_BasicBattle", Game.Steps ("wait:0.5", "click:OnOk", "click:OnStage", "wait:6"));
		MyProfile.user = null;
		MyProfile.Load ();
		Assert.True (MyProfile.user.ClearedStage.Single ().Quest2Cleared);
	}

	/// <summary>A last wave whose wait outlasts its monsters wins when it ends.</summary>
	[Fact]
	public void ALastWaveEndingAfterItsMonstersAreKilledWins ()
	{
		CGameManager gm = BattleSkillTests.Battle (1);
		BattleSkillTests.Get<List<Wave>> (gm, "m_Wave") [0].m_fPreWatingTime = 20;
		Host.Wait (9);
		foreach (CMonster mon in Monsters ())
			mon.ApplyDmg (1000, ATTACK_TYPE.Fixed);
		Host.Wait (2);
		Assert.Null (GameObject.Find ("ResultSprite"));
		Host.Wait (14);
		Assert.Contains ("sprite ResultSprite: victory", Game.Steps ());
	}

	[Fact]
	public void MenuPausesMonstersAndWaveClockUntilResumeAndEscapeLeavesToMain ()
	{
		ToStage1 (false);
		Game.Steps ("wait:4.5");
		CMonster goblin = Monsters ().Single ();
		Game.Steps ("click:OnMenu", "wait:1");
		Vector3 at = goblin.transform.position;
		Game.Steps ("wait:5");
		Assert.Equal (at, goblin.transform.position);
		Assert.Single (Monsters ());

		Game.Steps ("click:OnExitOption", "wait:1");
		Assert.Null (GameObject.Find ("MenuPanel"));
		Assert.True (goblin.transform.position.x < at.x);
		Assert.Single (Monsters ());
		Game.Steps ("wait:3.5");
		Assert.Equal (2, Monsters ().Length);

		Assert.Contains ("slider BgmSlider", Game.Steps ("key:Escape", "wait:0.5"));
		Assert.Contains ("== scene: main", Game.Steps ("click:OnEscape", "wait:0.1"));
	}

	// ---- rules, on a battle of stage 1 started directly ----

	static CGameManager Battle ()
	{
		Game.Start ();
		MyProfile.nCurStage = 1;
		EngineHost.LoadLevel (4);
		return Host.Active<CGameManager> ().Single ();
	}

	static object Call (object o, string method, params object[] args) =>
		o.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke (o, args);

	static void Set (object o, string field, object value) =>
		o.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue (o, value);

	static T Get<T> (object o, string field) => (T)o.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (o);

	[Theory]
	[InlineData (QUEST_TYPE.SPECIAL_KILL, 2, "specialKillCount", 2, true)]
	[InlineData (QUEST_TYPE.SPECIAL_KILL, 2, "specialKillCount", 1, false)]
	[InlineData (QUEST_TYPE.PERFECT_DEFENCE, 1, "bPerfectDefence", true, true)]
	[InlineData (QUEST_TYPE.PERFECT_DEFENCE, 1, "bPerfectDefence", false, false)]
	[InlineData (QUEST_TYPE.PERFECT_DEFENCE, 0, "bPerfectDefence", false, true)]
	[InlineData (QUEST_TYPE.PERFECT_DEFENCE, 0, "bPerfectDefence", true, false)]
	[InlineData (QUEST_TYPE.USE_SKILL_OVER, 3, "skillCount", 3, false)]
	[InlineData (QUEST_TYPE.USE_SKILL_OVER, 3, "skillCount", 4, true)]
	[InlineData (QUEST_TYPE.USE_SKILL_UNDER, 3, "skillCount", 3, false)]
	[InlineData (QUEST_TYPE.USE_SKILL_UNDER, 3, "skillCount", 2, true)]
	[InlineData (QUEST_TYPE.USE_CHARACTER_OVER, 1, null, null, false)]
	[InlineData (QUEST_TYPE.USE_CHARACTER_UNDER, 2, null, null, true)]
	[InlineData (QUEST_TYPE.TREASURE_TOUCH_COUNT, 1, "touchCount", 1, true)]
	[InlineData (QUEST_TYPE.TREASURE_TOUCH_COUNT, 1, "touchCount", 2, false)]
	public void CheckQuestComparesTheBattleCounters (QUEST_TYPE type, int value, string counter, object count, bool passes)
	{
		CGameManager gm = Battle ();
		// The character quests count the friends placed (none here).
		if (counter != null)
			Set (gm, counter, count);
		Assert.Equal (passes, Call (gm, "CheckQuest", new Quest { type = type, nValue = value }));
	}

	/// <summary>Quests 1 (perfect) and 2 (under 5 skills) pass, 3 (more than one character) fails.</summary>
	[Theory]
	[InlineData (true, false, 0f, 420, 169)]  // first clear: rate 1.4; gold (100 + 420 / 20) x 1.4
	[InlineData (true, true, 0f, 360, 141)]   // quest 1 cleared before: only quest 2 raises the rate, 1.2
	[InlineData (false, false, 0f, 300, 115)] // lost: rate 1, no quest checked
	[InlineData (true, false, 0.1f, 420, 181)] // a friend's gold bonus adds to the gold rate only: 121 x 1.5
	public void CalcResultRaisesTheRateByNewQuestClearsAndCountsTheGold (bool win, bool clearedBefore, float goldBonus, int exp, int gold)
	{
		CGameManager gm = Battle ();
		MyProfile.stageInfo.quest1 = new Quest { type = QUEST_TYPE.PERFECT_DEFENCE, nValue = 1 };
		MyProfile.stageInfo.quest2 = new Quest { type = QUEST_TYPE.USE_SKILL_UNDER, nValue = 5 };
		MyProfile.stageInfo.quest3 = new Quest { type = QUEST_TYPE.USE_CHARACTER_OVER, nValue = 1 };
		if (clearedBefore)
			MyProfile.user.ClearedStage.Add (new StageInfoS { nID = 1, Quest1Cleared = true });
		Host.Active<CFriend> ().Single ().m_fBonusGoldRate = goldBonus;
		Set (gm, "nTotalExp", 300);
		Set (gm, "nTotalGold", 100);
		Call (gm, "CalcResult", win);
		Assert.Equal (gold, MyProfile.user.nMoney);
		CharInfo tify = MyProfile.user.charData [0];
		Assert.Equal (exp, (tify.nLv - 1) * 392 + tify.nExp);
		Assert.Equal (win ? 1 : 0, MyProfile.user.ClearedStage.Count);
		Assert.Equal (win, MyProfile.user.ClearedStage.FirstOrDefault ()?.Quest2Cleared ?? false);
	}

	/// <summary>The exp is split evenly over the friends in battle; a friend's exp bonus raises only its own piece.</summary>
	[Fact]
	public void CalcResultSplitsTheExpOverTheFriends ()
	{
		CGameManager gm = Battle ();
		GameObject bardo = (GameObject)Object.Instantiate (((GameObject)Resources.Load ("Prefab/Manager/FriendManager")).GetComponent<FriendManager> ().Spawn (1));
		bardo.GetComponent<CFriend> ().m_fBonusExpRate = 0.5f;
		Get<List<GameObject>> (gm, "m_friends").Add (bardo);
		Set (gm, "nTotalExp", 300);
		Call (gm, "CalcResult", false);
		Assert.Equal (150, MyProfile.user.charData [0].nExp);
		Assert.Equal (225, MyProfile.user.charData [1].nExp);
	}

	/// <summary>Stage 2: the bat flies for the treasure too and, finding it taken, flies back along the path.</summary>
	[Fact]
	public void AFlierGoesForTheTreasureAndFliesBackWhenItIsTaken ()
	{
		CGameManager gm = BattleSkillTests.Battle (2);
		Host.Wait (27.5f);
		CMonster bat = Host.Active<CMonster> ().Single (m => m.m_bFly);
		Assert.InRange (bat.transform.position.x, 250, 270);
		Host.Wait (3);
		Assert.True (bat);
		Assert.InRange (bat.transform.position.x, 380, 440);
		Assert.Equal (0, Get<int> (gm, "mobDeadCount"));
	}

	/// <summary>A sub-wave starting at 1 s with a mob every 2 s, three at most; elapsed is the wave's time.</summary>
	[Theory]
	[InlineData (0.5f, 0, 0, false)] // not started yet
	[InlineData (1.0f, 0, 1, false)] // the first at its start
	[InlineData (1.5f, 0, 1, false)] // a first frame just after the start spawns at once
	[InlineData (2.5f, 1, 1, false)] // waits out the interval
	[InlineData (3.0f, 1, 2, false)] // one interval on, the second
	[InlineData (9.0f, 3, 3, true)]  // all spawned: the sub-wave is over
	public void ProcessSubWaveSpawnsOneMobAnIntervalFromItsStart (float elapsed, int spawned, int count, bool over)
	{
		CGameManager gm = Battle ();
		SubWave sub = new SubWave { m_fStartTime = 1, m_fSpawnInterval = 2, m_nMobID = 1, m_nMobLv = 1, m_nMaxMobCount = 3, m_nPathID = 1, m_nCurMobCount = spawned };
		Wave wave = new Wave ();
		wave.m_subWave.Add (sub);
		Set (gm, "CurWaveStartTime", Time.timeSinceLevelLoad - elapsed);
		Assert.Equal (over, Call (gm, "ProcessSubWave", wave));
		Assert.Equal (count, sub.m_nCurMobCount);
		Assert.Equal (count - spawned, Get<List<GameObject>> (gm, "m_groundMonsters").Count);
	}

	[Fact]
	public void TheLastMonsterGettingAwayWithTheTreasureLosesInsteadOfWinning ()
	{
		CGameManager gm = Battle ();
		gm.Spawn (1, 1, 1, 1);
		GameObject carrier = Get<List<GameObject>> (gm, "m_groundMonsters").Single ();
		Set (gm, "bWaveDone", true);
		gm.HideTreasure (carrier);
		CMonster mon = carrier.GetComponent<CMonster> ();
		Set (mon, "m_bCarrying", true);
		// It gets away: its removal is reported first, then the game is lost.
		Call (mon, "ProcessRun");
		Assert.Equal ("lose", gm.ResultSprite.spriteName);
	}

	[Theory]
	[InlineData (WAVE_STATUS.WAVE_WAITING, 0f)]
	[InlineData (WAVE_STATUS.WAVE_GOING, 2.5f)]
	public void ResumeShiftsTheWaveClockByThePauseOnlyForARunningWave (WAVE_STATUS status, float shift)
	{
		CGameManager gm = Battle ();
		Set (gm, "CurWaveStartTime", 10f);
		Call (gm, "ResumeWave", new Wave { m_status = status }, 2.5f);
		Assert.Equal (10f + shift, Get<float> (gm, "CurWaveStartTime"));
	}
}
