/*
 * Checks data-model rules without a battle. A profile saved and reloaded through the game's own
 * profile storage keeps its money, characters, perks, cleared quests and training times.
 * Experience gains carry across level thresholds. A wave's mob count leaves out high ids. Each
 * quest type renders its text with its value.
 */
using System;
using System.Collections.Generic;
using DataModels;
using Xunit;

public class DataModelsTests
{
	[Fact]
	public void ProfileRoundTripsThroughMySerializer ()
	{
		Game.Start ();
		var user = new UserData { nMoney = 120, nSupplies = 3, SelectedPixieID = 2 };
		Defines.MyProfile.user = user;
		// Init runs after the user is assigned and before charData is indexed, since the reloaded
		// profile is expected to hold eight characters, the second waiting and the third unknown.
		Defines.MyProfile.Init ();
		user.charData [1].obtainPerkList.Add (12);
		user.ClearedStage.Add (new StageInfoS { nID = 1, Quest1Cleared = true, Quest3Cleared = true });
		DateTime done = new DateTime (2026, 12, 24, 10, 30, 0);
		// The completion time goes in as text and is read back through the time property, so the
		// round trip is checked as a DateTime.
		user.assignedPerk.Add (new TrainingPerk { nID = 13, trainerID = 1, strCompleteDate = done.ToString () });
		Defines.MyProfile.Save ();

		// Clearing the user makes Load rebuild it from what Save wrote rather than keep the object
		// in memory.
		Defines.MyProfile.user = null;
		Assert.True (Defines.MyProfile.Load ());

		UserData read = Defines.MyProfile.user;
		Assert.Equal (120, read.nMoney);
		Assert.Equal (2, read.SelectedPixieID);
		Assert.Equal (8, read.charData.Count);
		Assert.Equal (CHAR_STATUS.STAT_WAITING, read.charData [1].status);
		Assert.Equal (CHAR_STATUS.STAT_UNKNOWN, read.charData [2].status);
		Assert.Equal (new List<int> { 12 }, read.charData [1].obtainPerkList);
		Assert.True (read.ClearedStage [0].Quest3Cleared);
		Assert.False (read.ClearedStage [0].Quest2Cleared);
		Assert.Equal (done, read.assignedPerk [0].time);
	}

	[Fact]
	public void AddExpLevelsUpAcrossThresholdsAndKeepsTheRemainder ()
	{
		// Thresholds: 392 exp at level 1, 417 at level 2.
		var info = new CharInfo ();

		Assert.Equal (0, info.AddExp (391));
		// Trace: 391 + 1 reaches 392 and level 2 with nothing left, 417 more reaches level 3, and
		// 5 remains; two levels were gained.
		Assert.Equal (2, info.AddExp (1 + 417 + 5));
		Assert.Equal (3, info.nLv);
		Assert.Equal (5, info.nExp);
	}

	[Fact]
	public void GetMaxMobLeavesOutIdsOfAThousandAndAbove ()
	{
		var wave = new Wave ();
		wave.m_subWave.Add (new SubWave { m_nMobID = 3, m_nMaxMobCount = 4 });
		wave.m_subWave.Add (new SubWave { m_nMobID = 999, m_nMaxMobCount = 2 });
		wave.m_subWave.Add (new SubWave { m_nMobID = 1000, m_nMaxMobCount = 7 });

		// Only ids below 1000 count: 4 + 2 = 6, and the sub-wave of id 1000 adds none of its 7.
		Assert.Equal (6, wave.GetMaxMob ());
	}

	[Theory]
	[InlineData (QUEST_TYPE.PERFECT_DEFENCE, "Perfect Defence")]
	[InlineData (QUEST_TYPE.SPECIAL_KILL, "Kill 5 special monster")]
	[InlineData (QUEST_TYPE.USE_CHARACTER_OVER, "Use character more than 5")]
	[InlineData (QUEST_TYPE.USE_CHARACTER_UNDER, "Use character less than 5")]
	[InlineData (QUEST_TYPE.USE_SKILL_OVER, "Use skill more than 5 times")]
	[InlineData (QUEST_TYPE.USE_SKILL_UNDER, "Use skill less than 5 times")]
	[InlineData (QUEST_TYPE.TREASURE_TOUCH_COUNT, "Treasure moves under 5 times")]
	public void QuestStringForEachType (QUEST_TYPE type, string text)
	{
		Assert.Equal (text, new Quest { type = type, nValue = 5 }.GetQeustString ());
	}
}
