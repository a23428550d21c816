/*
 * Drives battles started through the statically imported helpers of BattleSkillTests with scripted
 * clicks, drags, taps and waits. It checks the friend deploy flow: the menu holding the monsters
 * still, placement refused on roads, supplies spent only on a confirmed deploy, and refusals for a
 * repeat pick or an empty supply. It also checks the guides of stages 1 to 3. Pausing is judged by
 * whether a monster moves in half a second. Guide pieces are found by object name, and each guide
 * ends on the tap or drag it asks for.
 */
using System.Collections.Generic;
using System.Linq;
using Defines;
using UnityEngine;
using Xunit;
using static BattleSkillTests;

/// <summary>Deploying friends, and the guides of stages 1 to 3.</summary>
public class DeployAndTutorialTests
{
	/// <summary>
	/// Advances the game by half a second, so every call also adds to the elapsed battle time; an
	/// unchanged position means the battle is held still.
	/// </summary>
	static bool Moves (CMonster mon)
	{
		Vector3 at = mon.transform.position;
		Host.Wait (0.5f);
		return mon.transform.position != at;
	}

	/// <summary>
	/// A null result means that piece of the guide is no longer shown.
	/// </summary>
	static GameObject Guide (string part) => GameObject.Find (part);

	[Fact]
	public void TheDeployMenuPausesPlacesOffTheRoadsSpendsSuppliesAndRefuses ()
	{
		CGameManager gm = Battle (4, 0, 2);
		Host.Wait (5);
		CMonster goblin = Host.Active<CMonster> ().First ();
		string screen = Game.Steps ("click:OnSpawnFriend", "wait:1");
		Assert.Contains ("label AvCount: Available: 2", screen);
		Assert.Equal (3912, gm.DeployMenu.transform.position.x);
		Assert.False (gm.FriendButton.gameObject.activeSelf || gm.MenuButton.gameObject.activeSelf);
		// While the deploy menu is open, both battle buttons are hidden and the goblin stands
		// still.
		Assert.False (Moves (goblin));

		// Bardo follows the finger; over a road he can't stay.
		screen = Game.Steps ("click:OnPushDeploy1", "wait:1", "drag:100,100:500,360", "click:OnConfirmDeploy");
		Assert.Contains ("label NoticeText: Can't Deploy on roads!", screen);
		Assert.False (gm.DeployMenu.activeSelf);
		Assert.True (gm.DeployPanel.activeSelf);
		Assert.Equal (new Vector3 (500, 360, 0), Friend (1).transform.position);
		Game.Steps ("drag:500,360:500,200", "click:OnConfirmDeploy");
		// A valid spot sets the friend's z to 0.2, where the refused spot left 0, and spends one
		// supply: 2 to 1.
		Assert.Equal (new Vector3 (500, 200, 0.2f), Friend (1).transform.position);
		Assert.Equal (1, MyProfile.nAvailableCount);
		Assert.False (gm.DeployPanel.activeSelf);
		Assert.True (gm.FriendButton.gameObject.activeSelf && gm.MenuButton.gameObject.activeSelf);
		Assert.True (Moves (goblin));

		// A friend already on the field can't be picked a second time.
		Assert.Contains ("label NoticeText: Already deployed!", Game.Steps ("click:OnSpawnFriend", "click:OnPushDeploy1"));
		// Grumbo comes, then is sent back: no supply spent, the battle goes on.
		Game.Steps ("click:OnPushDeploy2", "wait:1", "drag:100,100:900,200", "click:OnCancelDeploy", "wait:0.5");
		// Two friends are found after the cancel, and three once Grumbo is deployed again, so the
		// cancelled one still counts as active.
		Assert.Equal (2, Host.Active<CFriend> ().Count ());
		Assert.Equal (1, MyProfile.nAvailableCount);
		Assert.True (gm.FriendButton.gameObject.activeSelf && Moves (goblin));

		Game.Steps ("click:OnSpawnFriend", "click:OnPushDeploy2", "wait:1", "drag:100,100:900,200", "click:OnConfirmDeploy");
		Assert.Equal (0, MyProfile.nAvailableCount);
		screen = Game.Steps ("click:OnSpawnFriend", "click:OnPushDeploy1");
		// With no supply left, any pick is refused, and cancelling the menu resumes the battle.
		Assert.Contains ("label NoticeText: Using max character!", screen);
		Assert.Contains ("label AvCount: Available: 0", screen);
		Game.Steps ("click:OnCancelMenu", "wait:1");
		Assert.False (gm.DeployMenu.activeSelf);
		Assert.True (gm.FriendButton.gameObject.activeSelf && Moves (goblin));
		Assert.Equal (3, Host.Active<CFriend> ().Count ());
	}

	[Fact]
	public void Stage1OfANewProfileGuidesTwiceAndOnlyOnce ()
	{
		Game.Start ();
		Game.Steps ("wait:4", "click:OnStartGame", "click:OnStage", "wait:6.1");
		Assert.Contains ("label GuideText: Protect the treasure!", Host.Show ());
		Assert.Equal (new Vector3 (260, 360, 0), Guide ("Pointer").transform.position);
		CMonster goblin = Host.Active<CMonster> ().Single ();
		// Too soon to end; once read, a tap ends it and the battle goes on.
		Game.Steps ("tap:1000,100");
		Assert.NotNull (Guide ("GuideText"));
		Assert.False (Moves (goblin));
		Game.Steps ("wait:0.5", "tap:1000,100");
		Assert.Null (Guide ("GuideText"));
		Assert.True (Moves (goblin));

		string screen = Game.Steps ("wait:1");
		Assert.Contains ("label GuideText: Tap near a monster to shoot it!", screen);
		// The second guide points at the goblin itself, which stands still until the guide is
		// dismissed.
		Assert.Equal (goblin.transform.position, Guide ("Pointer").transform.position);
		Assert.False (Moves (goblin));
		Game.Steps ("wait:0.5", "tap:1000,100");
		Assert.Null (Guide ("GuideText"));

		// Played once: the same stage again shows none.
		Game.Steps ("click:OnMenu", "click:OnEscape", "wait:0.1", "click:OnStartGame", "click:OnStage", "wait:10");
		Assert.Null (Guide ("GuideText"));
		Assert.Equal (2, Host.Active<CMonster> ().Count ());
	}

	[Fact]
	public void Stage2GuidesTheBombAndStage3TheDeployingStepByStep ()
	{
		CGameManager gm = Battle (2);
		// Resetting the seven flags after the battle starts makes this stage's guide show again;
		// stage 3 resets them the same way.
		MyProfile.IsTutorialPlayed = new bool[7];
		Host.Wait (8.1f);
		Assert.Contains ("label GuideText: Drag from your hero to the monsters to throw a bomb!", Host.Show ());
		CMonster goblin = Host.Active<CMonster> ().First ();
		Assert.Equal (new Vector3 (150, 360, 0), Guide ("Pointer").transform.position);
		Assert.Equal (goblin.transform.position, Guide ("Target").transform.position);
		Assert.False (Moves (goblin));
		// The drag that the guide asks for ends it and throws the bomb.
		Assert.Contains ("log: play: Bomb", Game.Steps ("drag:150,380:" + goblin.transform.position.x + ",360"));
		Assert.Null (Guide ("GuideText"));
		Assert.True (Moves (goblin));

		gm = Battle (3);
		MyProfile.IsTutorialPlayed = new bool[7];
		Assert.Contains ("label GuideText: Tap here to call a friend!", Game.Steps ("wait:8"));
		Assert.Equal (gm.FriendButton.transform.position, Guide ("Pointer").transform.position);
		Assert.Contains ("label GuideText: Choose a friend to deploy.", Game.Steps ("tap:1200,80", "click:OnSpawnFriend"));
		Assert.NotNull (Guide ("Pointer"));
		string screen = Game.Steps ("click:OnPushDeploy1", "wait:1");
		Assert.Contains ("label GuideText: Drag your friend off the road, then confirm.", screen);
		// While the friend is being placed, the guide has no pointer.
		Assert.Null (Guide ("Pointer"));
		screen = Game.Steps ("drag:100,100:500,200", "click:OnConfirmDeploy");
		Assert.Contains ("label GuideText: Tap a friend to use its special skill!", screen);
		Assert.Equal (new Vector3 (500, 200, 0.2f), Guide ("Pointer").transform.position);
		// After the confirm, the battle stays held by the guide, with the pointer on the friend's
		// new place, until the friend is tapped.
		Assert.True (Get<bool> (gm, "bTutorialPause"));
		// The tap on Bardo ends the last guide and uses his skill.
		Assert.Contains ("log: play: UseSkill", Game.Steps ("wait:1", "tap:500,220"));
		Assert.Null (Guide ("GuideText"));
		Assert.False (Get<bool> (gm, "bTutorialPause") || Get<bool> (gm, "bPause"));
		// Every flag from index 3 on is set after these guides; the first three aren't checked
		// here.
		Assert.All (MyProfile.IsTutorialPlayed.Skip (3), Assert.True);
	}
}
