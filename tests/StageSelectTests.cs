using System.Linq;
using DataModels;
using Defines;
using UnityEngine;
using Xunit;

/// <summary>Stage select (pages, stars, locks, starting a stage, the notices).</summary>
public class StageSelectTests
{
	[Fact]
	public void ShowsStarsAndLocksStartsAFreeStageAndPopsTheLevelGuideOnce ()
	{
		Game.Start ();
		Game.Steps ("wait:4");
		MyProfile.user.ClearedStage.Add (new StageInfoS { nID = 1, Quest1Cleared = true, Quest3Cleared = true });
		MyProfile.bFirstLevelup = true;
		string screen = Game.Steps ("click:OnStartGame", "wait:0.1");
		Assert.Contains ("== scene: SelectStage", screen);
		Assert.Contains ("label PageName: Map 1", screen);
		Assert.Contains ("label Title: Perk point gained!", screen);
		Assert.False (MyProfile.bFirstLevelup);
		CStageButton[] buttons = Host.Active<CStageButton> ().ToArray ();
		Assert.Equal (new[] { 1, 2, 3, 4, 5 }, buttons.Select (b => b.m_nID));
		Assert.Equal (new[] { "stage_select", "stage_select", "stage_lock", "stage_lock", "stage_lock" }, buttons.Select (b => b.back.spriteName));
		Assert.Equal (new[] { true, true, false, false }, new[] { buttons [0].star1, buttons [0].star2, buttons [0].star3, buttons [1].star1 }.Select (s => s.activeSelf));
		Assert.Equal ("", buttons [2].text.text);

		// The second page: stages 6 to 9, all locked; the fifth button is hidden.
		Game.Steps ("click:OnNextPage");
		Assert.Equal (new[] { "stage_lock", "stage_lock", "stage_lock", "stage_lock" }, Host.Active<CStageButton> ().Select (b => b.back.spriteName));
		Game.Steps ("click:OnPrevPage");

		// Escape leads to the main menu; coming back after the last stage was won, the all-clear pops, not the guide again.
		Assert.Contains ("== scene: main", Game.Steps ("key:Escape", "wait:0.1"));
		MyProfile.nLastClearedStage = Scenes.LastStage;
		screen = Game.Steps ("click:OnStartGame", "wait:0.1");
		Assert.Contains ("label Title: Evil warlock defeated!", screen);
		Assert.DoesNotContain ("Perk point gained!", screen);

		Assert.Contains ("== scene: SelectStage", Game.Steps ("click:OnStage#3", "wait:0.1"));
		Assert.Contains ("== scene: Battle", Game.Steps ("click:OnStage#2", "wait:0.1"));
		Assert.Equal (2, MyProfile.nCurStage);
		Assert.Equal (2, MyProfile.stageInfo.nID);
		Assert.Equal (MyProfile.stageInfo.nRequiredSupplies, MyProfile.nAvailableCount);
	}
}
