using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonSkill;
using DataModels;
using Defines;
using SmoothMoves;
using UnityEngine;
using Xunit;

/// <summary>Fighting, the pixie, the test stage; and the rules they rest on.</summary>
public class BattleSkillTests
{
	/// <summary>The battle scene on that stage, as pressing play on it: a new player (Tify, Bardo and the had ones), the guides already seen.</summary>
	internal static CGameManager Battle (int stage, int pixie = 0, params int[] had)
	{
		Game.Start ();
		MyProfile.user = new UserData ();
		MyProfile.Init ();
		MyProfile.user.SelectedPixieID = pixie;
		foreach (int id in had)
			MyProfile.user.charData [id].status = CHAR_STATUS.STAT_WAITING;
		for (int i = 0; i < MyProfile.IsTutorialPlayed.Length; i++)
			MyProfile.IsTutorialPlayed [i] = true;
		MyProfile.nCurStage = stage;
		EngineHost.LoadLevel (4);
		return Host.Active<CGameManager> ().Single ();
	}

	internal static T Get<T> (object o, string field) => (T)o.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue (o);

	internal static object Call (object o, string method, params object[] args) =>
		o.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke (o, args);

	internal static CFriend Friend (int id) => Host.Active<CFriend> ().Single (f => f.m_nID == id);

	internal static List<GameObject> Ground (CGameManager gm) => Get<List<GameObject>> (gm, "m_groundMonsters");

	/// <summary>A monster of the wave's kind, put on path 1 at x (it walks on to the treasure).</summary>
	internal static CMonster Put (CGameManager gm, int mobId, float x, float y = 360)
	{
		gm.Spawn (mobId, 1, 1, 0);
		CMonster mon = Host.Active<CMonster> ().Last ();
		mon.transform.position = new Vector3 (x, y, 0);
		return mon;
	}

	static string Log () => string.Join ("\n", EngineHost.Log);

	// ---- fighting ----

	[Fact]
	public void ATapShootsAnArrowAndADragFromTifyThrowsTheBombWhereReleased ()
	{
		CGameManager gm = Battle (4);
		Host.Wait (17);
		CMonster goblin = Host.Active<CMonster> ().First ();
		Assert.InRange (goblin.transform.position.x, 550, 650);
		EngineHost.Log.Clear ();
		// Tify's arrow (10 + 3 a level, physical) flies at the tapped point and meets the goblin on the way.
		Host.Run ("tap:" + (goblin.transform.position.x - 60) + ",360");
		Host.Wait (1);
		Assert.Equal (50 - 13, goblin.m_nCurHp);
		Assert.Contains ("play: Arrow", Log ());
		Assert.Contains ("play: hit", Log ());

		// A press on Tify held past the drag time shows the range marker under the finger; the release throws the bomb there.
		Vector3 at = goblin.transform.position + new Vector3 (-80, 0, 0);
		EngineHost.SetMouse (new Vector3 (150, 380, 0), true);
		Host.Wait (0.3f);
		EngineHost.SetMouse (at, true);
		EngineHost.Frame ();
		Vector3 markSize = gm.BombMarker.transform.localScale;
		Assert.True (gm.RangeMarker.activeSelf);
		Assert.Equal (at.x, gm.RangeMarker.transform.position.x);
		Assert.Equal (160, gm.RangeMarker.transform.localScale.x);
		EngineHost.SetMouse (at, false);
		EngineHost.Frame ();
		Assert.False (gm.RangeMarker.activeSelf);
		Assert.True (gm.BombMarker.gameObject.activeSelf);
		Assert.Contains ("play: Bomb", Log ());
		// Aimed again during the throw's flash, the mark keeps its size.
		gm.BombMarker.InitBomb (at);
		Host.Wait (0.5f);
		Assert.Equal (markSize, gm.BombMarker.transform.localScale);
		Host.Wait (1f);
		// 48 magical damage in an 80 radius where the bomb lands: the goblin dies.
		Assert.Equal (0, goblin.m_nCurHp);
		Assert.Contains ("play: GoblinDie", Log ());
		// The bomb is cooling: another drag from Tify only shoots an arrow.
		EngineHost.Log.Clear ();
		Host.Run ("drag:150,380:400,300");
		Assert.False (gm.RangeMarker.activeSelf);
		Assert.DoesNotContain ("play: Bomb", Log ());
	}

	[Fact]
	public void BardoFiresByHimselfAndATouchUsesHisShockwaveOrPlaysTheCooldownSound ()
	{
		CGameManager gm = Battle (4);
		Game.Steps ("wait:5", "click:OnSpawnFriend", "click:OnPushDeploy1", "wait:1", "drag:100,100:600,290", "click:OnConfirmDeploy");
		CMonster goblin = Host.Active<CMonster> ().First ();
		EngineHost.Log.Clear ();
		// The goblin walks into his sling's range (250): he hits it, 12 + 3 a level.
		while (goblin.m_nCurHp == 50)
			Host.Wait (0.1f);
		Assert.Contains ("play: Sling", Log ());
		Assert.Equal (50 - 15, goblin.m_nCurHp);
		Assert.InRange (goblin.transform.position.x, 800, 850);

		// Touched, he shakes the ground within 200 (25 + 5 a level) and stuns.
		Host.Wait (1);
		Host.Run ("tap:600,310");
		Assert.Contains ("play: UseSkill", Log ());
		Host.Wait (0.3f);
		Assert.Contains ("play: Shockwave", Log ());
		Assert.Equal (50 - 15 - 30, goblin.m_nCurHp);
		Assert.Equal (MON_STATE.Stunning, Get<MON_STATE> (goblin, "m_state"));
		EngineHost.Log.Clear ();
		Host.Run ("tap:600,310");
		Assert.Contains ("play: Cooling", Log ());
		Assert.DoesNotContain ("play: UseSkill", Log ());
	}

	[Fact]
	public void AStealthyGhostIsHiddenUntilAStealthFinderIsNear ()
	{
		CGameManager gm = Battle (0, 0, 4);
		Game.Steps ("wait:4.5", "click:OnSpawnFriend", "click:OnPushDeploy4", "wait:1", "drag:100,100:800,250", "click:OnConfirmDeploy", "wait:0.5");
		CMonster ghost = Put (gm, 4, 1200);
		ghost.m_nCurHp = 1000;
		Host.Wait (0.1f);
		Assert.False (ghost.m_bRevealed);
		Assert.False (ghost.barObj.activeSelf);
		// Pawl senses 200 around him: the ghost shows while it walks past him, then hides again.
		Host.Wait (6);
		Assert.InRange (ghost.transform.position.x, 850, 950);
		Assert.True (ghost.m_bRevealed);
		Assert.True (ghost.barObj.activeSelf);
		while (ghost.transform.position.x > 600)
			Host.Wait (0.5f);
		Assert.False (ghost.m_bRevealed);
	}

	/// <summary>A goblin (30 hp at level 1) hit for 10 (or 7) after an aura: armour halves its kind, immunities block theirs (fixed damage only both), a shield takes the damage first, evasion misses.</summary>
	[Theory]
	[InlineData (ARMOR_TYPE.Physical, AURA_TYPE.AURA_NONE, 0, ATTACK_TYPE.Physical, 7, true, 27)]
	[InlineData (ARMOR_TYPE.Physical, AURA_TYPE.AURA_NONE, 0, ATTACK_TYPE.Magical, 7, true, 23)]
	[InlineData (ARMOR_TYPE.Magical, AURA_TYPE.AURA_NONE, 0, ATTACK_TYPE.Magical, 10, true, 25)]
	[InlineData (ARMOR_TYPE.Physical, AURA_TYPE.AURA_NONE, 0, ATTACK_TYPE.Fixed, 10, true, 20)]
	[InlineData (ARMOR_TYPE.None, AURA_TYPE.AURA_PDMG_IMMUNE, 0, ATTACK_TYPE.Physical, 10, true, 30)]
	[InlineData (ARMOR_TYPE.None, AURA_TYPE.AURA_MDMG_IMMUNE, 0, ATTACK_TYPE.Magical, 10, true, 30)]
	[InlineData (ARMOR_TYPE.None, AURA_TYPE.AURA_ADMG_IMMUNE, 0, ATTACK_TYPE.Fixed, 10, true, 30)]
	[InlineData (ARMOR_TYPE.None, AURA_TYPE.AURA_SHIELD, 15, ATTACK_TYPE.Physical, 10, true, 30)]
	[InlineData (ARMOR_TYPE.None, AURA_TYPE.AURA_SHIELD, 6, ATTACK_TYPE.Physical, 10, true, 26)]
	[InlineData (ARMOR_TYPE.None, AURA_TYPE.AURA_EVADE, 1, ATTACK_TYPE.Fixed, 10, false, 30)]
	public void CalcDmgAndApplyDmgWeighArmourImmunitiesShieldAndEvasion (ARMOR_TYPE armour, AURA_TYPE aura, float value, ATTACK_TYPE attack, int dmg, bool landed, int hp)
	{
		CGameManager gm = Battle (0);
		CMonster goblin = Put (gm, 1, 900);
		Host.Wait (0.1f);
		goblin.m_armorType = armour;
		goblin.GetAura (new CAura { m_type = aura, m_fValue1 = value, m_fDuration = 5 });
		Assert.Equal (landed, goblin.ApplyDmg (dmg, attack));
		Assert.Equal (hp, goblin.m_nCurHp);
	}

	/// <summary>Timed auras on a monster undo themselves when they run out; a heal is instant and never stored.</summary>
	[Theory]
	[InlineData (AURA_TYPE.AURA_SLOW, 0.5f, "m_fSpeedMod", 0.5f, 1f)]
	[InlineData (AURA_TYPE.AURA_SLOW, 0.95f, "m_fSpeedMod", 0.1f, 1f)]
	[InlineData (AURA_TYPE.AURA_SPEED_UP, 0.5f, "m_fSpeedMod", 1.5f, 1f)]
	[InlineData (AURA_TYPE.AURA_SHIELD, 8, "m_nShield", 8, 0)]
	[InlineData (AURA_TYPE.AURA_EVADE, 0.3f, "m_fEvade", 0.3f, 0f)]
	[InlineData (AURA_TYPE.AURA_PDMG_IMMUNE, 0, "m_bPDmgImmune", true, false)]
	[InlineData (AURA_TYPE.AURA_STUN, 0, "m_state", MON_STATE.Stunning, MON_STATE.Moving)]
	[InlineData (AURA_TYPE.AURA_STEALTH, 0, "m_bRevealed", false, true)]
	public void MonsterAurasLastTheirDurationThenWearOff (AURA_TYPE aura, float value, string field, object during, object after)
	{
		CGameManager gm = Battle (0);
		Host.Wait (4.1f);
		CMonster goblin = Put (gm, 1, 900);
		Host.Wait (0.1f);
		goblin.GetAura (new CAura { m_type = aura, m_fValue1 = value, m_fDuration = 1 });
		Host.Wait (0.9f);
		Assert.Equal (during, Get<object> (goblin, field));
		Host.Wait (0.2f);
		Assert.Equal (after, Get<object> (goblin, field));
	}

	/// <summary>A hit does not end a stun: the monster stays stunned until the stun runs out.</summary>
	[Fact]
	public void AHitLeavesAStunnedMonsterStunned ()
	{
		CGameManager gm = Battle (0);
		CMonster goblin = Put (gm, 1, 900);
		Host.Wait (0.1f);
		goblin.GetAura (new CAura { m_type = AURA_TYPE.AURA_STUN, m_fDuration = 2 });
		Assert.True (goblin.ApplyDmg (5, ATTACK_TYPE.Physical));
		Host.Wait (1);
		Assert.Equal (MON_STATE.Stunning, Get<MON_STATE> (goblin, "m_state"));
	}

	/// <summary>A skill used on spawn that tints the monster (an immunity) works before its first frame.</summary>
	[Fact]
	public void ASpawnSkillAppliesItsAuraToTheNewMonster ()
	{
		CGameManager gm = Battle (0);
		CMonSkill skill = Get<GameObject> (gm, "m_monManager").GetComponent<MonsterManager> ().mon [0].GetComponent<CMonster> ().m_skill;
		skill.m_type = ACTIVATION_TYPE_MON.ACT_WHEN_SPAWN;
		skill.m_skill.m_type = AURA_TYPE.AURA_PDMG_IMMUNE;
		skill.m_skill.m_fDuration = 5;
		CMonster goblin = Put (gm, 1, 900);
		Assert.Equal (Color.yellow, goblin.GetComponentInChildren<tk2dSprite> ().color);
		Assert.True (goblin.ApplyDmg (10, ATTACK_TYPE.Physical));
		Assert.Equal (30, goblin.m_nCurHp);
	}

	/// <summary>A homing arrow steers at its target from where it is, so it hits a target that moved.</summary>
	[Fact]
	public void AHomingShotFollowsAMovingTarget ()
	{
		CGameManager gm = Battle (0);
		CMonster goblin = Put (gm, 1, 450);
		CFriend tify = Friend (0);
		tify.GetPerkAbility (new PerkEffect { effect = ABILITY_TYPE.ChangeToHoming, target = ABILITY_TARGET.NormalSkill }, false);
		tify.m_normalSkill.UseSkill (goblin.gameObject);
		while (!Host.Active<CBullet> ().Any ())
			EngineHost.Frame ();
		Host.Wait (0.15f);
		goblin.transform.position = new Vector3 (330, 560, 0);
		Host.Wait (0.4f);
		Assert.Equal (30 - 13, goblin.m_nCurHp);
	}

	/// <summary>A dying character plays its Die clip to the end before it is dead.</summary>
	[Fact]
	public void ADyingCharacterIsDeadOnlyOnceItsDieClipEnds ()
	{
		Battle (0);
		CState state = Get<CState> (Friend (0), "m_state");
		state.SetState (STATE.Dying);
		Host.Wait (0.5f);
		Assert.Equal (STATE.Dying, state.GetState ());
		Host.Wait (0.7f);
		Assert.Equal (STATE.Dead, state.GetState ());
	}

	[Fact]
	public void TheShamansHealAuraHealsTheMonstersAroundIt ()
	{
		CGameManager gm = Battle (0);
		Host.Wait (4.1f);
		CMonster goblin = Put (gm, 1, 960), shaman = Put (gm, 3, 950), far = Put (gm, 1, 1250);
		goblin.m_nCurHp = 5;
		far.m_nCurHp = 5;
		// Every 3 s a toss (made sure here): heal 10 within 100, the Skill clip and sound.
		shaman.m_skill.m_fActValue = 1;
		Host.Wait (3);
		Assert.Equal (MON_STATE.Casting, Get<MON_STATE> (shaman, "m_state"));
		Assert.Contains ("play: heal", Log ());
		Assert.Equal (15, goblin.m_nCurHp);
		Assert.Equal (5, far.m_nCurHp);
	}

	/// <summary>A kill chance kills a monster the arrow leaves alive, and one the arrow kills itself is counted once.</summary>
	[Theory]
	[InlineData (100)]
	[InlineData (5)]
	public void AKillChanceKillsTheMonsterItHitsOnce (int hp)
	{
		CGameManager gm = Battle (4);
		Host.Wait (17);
		CMonster goblin = Host.Active<CMonster> ().First ();
		goblin.m_nCurHp = hp;
		Friend (0).m_normalSkill.m_listChance.Add (new CChanceEffect { type = CHANCE_TYPE.Chance_Kill, fChance = 1 });
		Host.Run ("tap:" + (goblin.transform.position.x - 60) + ",360");
		Host.Wait (1);
		Assert.Equal (0, goblin.m_nCurHp);
		Assert.Equal (1, Get<int> (gm, "mobDeadCount"));
		Assert.Equal (goblin.GetExp (), Get<int> (gm, "nTotalExp"));
		Assert.Single (EngineHost.Log, l => l.Contains ("GoblinDie"));
	}

	/// <summary>An attack aura perk: a hit lends the friends around the target +12 damage until the aura runs out.</summary>
	[Fact]
	public void AnAuraPerkLendsTheFriendsAroundTheTargetItsBonusUntilItRunsOut ()
	{
		Battle (4);
		Host.Wait (17);
		CMonster goblin = Host.Active<CMonster> ().First ();
		CFriend tify = Friend (0);
		tify.GetPerkAbility (new PerkEffect { effect = ABILITY_TYPE.AddAtkAura, target = ABILITY_TARGET.NormalSkill }, false);
		int dmg = tify.m_normalSkill.m_nDmg;
		Host.Run ("tap:" + (goblin.transform.position.x - 60) + ",360");
		while (goblin.m_nCurHp == 50)
			Host.Wait (0.1f);
		Assert.Equal (dmg + 12, tify.m_normalSkill.m_nDmg);
		Host.Wait (1.2f);
		Assert.Equal (dmg, tify.m_normalSkill.m_nDmg);
	}

	// ---- skill rules ----

	/// <summary>A perk or pixie effect aimed at the normal skill, the active one, or both (where the effect reaches both).</summary>
	[Theory]
	[InlineData (ABILITY_TYPE.AddRange, ABILITY_TARGET.NormalSkill, "550 600")]
	[InlineData (ABILITY_TYPE.AddRange, ABILITY_TARGET.ActiveSkill, "500 650")]
	[InlineData (ABILITY_TYPE.AddRange, ABILITY_TARGET.Both, "550 650")]
	[InlineData (ABILITY_TYPE.PDmgAdd, ABILITY_TARGET.Both, "63 98")]
	[InlineData (ABILITY_TYPE.AddExpRange, ABILITY_TARGET.ActiveSkill, "0 130")]
	[InlineData (ABILITY_TYPE.AddExplosion, ABILITY_TARGET.NormalSkill, "50 Explosive")]
	[InlineData (ABILITY_TYPE.FDmgConvrt, ABILITY_TARGET.Both, "Fixed Fixed")]
	[InlineData (ABILITY_TYPE.ChangeToPierce, ABILITY_TARGET.ActiveSkill, "PROJ_STRAIGHT PROJ_PIERCE")]
	[InlineData (ABILITY_TYPE.ChangeBulletSpeed, ABILITY_TARGET.Both, "50 0")]
	[InlineData (ABILITY_TYPE.AddChanceStun, ABILITY_TARGET.Both, "1 0")]
	[InlineData (ABILITY_TYPE.AddStun, ABILITY_TARGET.Both, "AURA_STUN 2 AURA_STUN 2")]
	public void GetPerkAbilityChangesTheSkillsItsTargetNames (ABILITY_TYPE type, ABILITY_TARGET target, string expect)
	{
		Battle (0);
		CFriend tify = Friend (0);
		tify.GetPerkAbility (new PerkEffect { effect = type, effectValue = 50, target = target, duration = 2 }, false);
		CSkill n = tify.m_normalSkill, a = tify.m_activeSkill;
		string seen = type switch {
			ABILITY_TYPE.AddRange => n.m_fSkillRange + " " + a.m_fSkillRange,
			ABILITY_TYPE.PDmgAdd => n.m_nDmg + " " + a.m_nDmg,
			ABILITY_TYPE.AddExpRange => n.m_fHitRadius + " " + a.m_fHitRadius,
			ABILITY_TYPE.AddExplosion => n.m_fHitRadius + " " + n.m_projHitType,
			ABILITY_TYPE.FDmgConvrt => n.m_attackType + " " + a.m_attackType,
			ABILITY_TYPE.ChangeToPierce => n.m_projType + " " + a.m_projType,
			ABILITY_TYPE.ChangeBulletSpeed => n.m_fBulletSpeedMod + " " + a.m_fBulletSpeedMod,
			ABILITY_TYPE.AddChanceStun => n.m_listChance.Count + " " + a.m_listChance.Count,
			_ => n.m_onHit.m_type + " " + n.m_onHit.m_fDuration + " " + a.m_onHit.m_type + " " + a.m_onHit.m_fDuration,
		};
		Assert.Equal (expect, seen);
	}

	/// <summary>A chance that comes up changes the next shot only: a bigger blast, fixed damage or piercing; kill, slow and stun go with the hit instead.</summary>
	[Theory]
	[InlineData (CHANCE_TYPE.Chance_Explode, 1f, 20f, ATTACK_TYPE.Magical, PROJ_TYPE.PROJ_STRAIGHT)]
	[InlineData (CHANCE_TYPE.Chance_FixedDmg, 1f, 0f, ATTACK_TYPE.Fixed, PROJ_TYPE.PROJ_STRAIGHT)]
	[InlineData (CHANCE_TYPE.Chance_Pierce, 1f, 0f, ATTACK_TYPE.Magical, PROJ_TYPE.PROJ_PIERCE)]
	[InlineData (CHANCE_TYPE.Chance_Pierce, 0f, 0f, ATTACK_TYPE.Magical, PROJ_TYPE.PROJ_STRAIGHT)]
	[InlineData (CHANCE_TYPE.Chance_Kill, 1f, 0f, ATTACK_TYPE.Magical, PROJ_TYPE.PROJ_STRAIGHT)]
	public void ProcessChanceQueuesWhatPreProcChanceAppliesToOneShot (CHANCE_TYPE type, float chance, float radius, ATTACK_TYPE attack, PROJ_TYPE proj)
	{
		CSkill skill = new CSkill { m_onHit = new CAura () };
		skill.m_listChance.Add (new CChanceEffect { type = type, fChance = chance });
		Assert.Equal (chance > 0, skill.ProcessChance ());
		float r = 0;
		ATTACK_TYPE a = ATTACK_TYPE.Magical;
		PROJ_TYPE p = PROJ_TYPE.PROJ_STRAIGHT;
		skill.PreProcChance (ref r, ref a, ref p);
		Assert.Equal ((radius, attack, proj), (r, a, p));
		Assert.Equal (type == CHANCE_TYPE.Chance_Kill ? 1 : 0, Get<List<CAura>> (skill, "m_listOnHit").Count);
		// Used up: the shot after is plain.
		r = 0;
		a = ATTACK_TYPE.Magical;
		p = PROJ_TYPE.PROJ_STRAIGHT;
		skill.PreProcChance (ref r, ref a, ref p);
		Assert.Equal ((0f, ATTACK_TYPE.Magical, PROJ_TYPE.PROJ_STRAIGHT), (r, a, p));
	}

	/// <summary>Three goblins in Tify's range with 20, 10 and 30 hp: first (in the order they came), weakest, strongest; a hidden ghost is never chosen.</summary>
	[Theory]
	[InlineData (TARGETTING_TYPE.FIRST_TARGET, false, 0)]
	[InlineData (TARGETTING_TYPE.FIRST_TARGET, true, 0)]
	[InlineData (TARGETTING_TYPE.WEAKEST_TARGET, false, 1)]
	[InlineData (TARGETTING_TYPE.STRONGEST_TARGET, false, 2)]
	public void AFriendChoosesItsTargetByItsTargetingRule (TARGETTING_TYPE rule, bool ghostFirst, int chosen)
	{
		CGameManager gm = Battle (0);
		if (ghostFirst)
			Put (gm, 4, 400).m_nCurHp = 1;
		CMonster[] mobs = { Put (gm, 1, 450), Put (gm, 1, 500), Put (gm, 1, 550) };
		mobs [0].m_nCurHp = 20;
		mobs [1].m_nCurHp = 10;
		mobs [2].m_nCurHp = 30;
		CFriend tify = Friend (0);
		tify.m_targetingType = rule;
		Call (tify, "UpdateTarget");
		Assert.Same (mobs [chosen].gameObject, Get<GameObject> (tify, "m_target"));
	}

	// ---- the pixie and the test stage ----

	[Fact]
	public void ThePixieStandsByTifyAddsItsEffectsAndPlaysItsSkillWhenItsChanceComesUp ()
	{
		CGameManager gm = Battle (4, 3);
		CPixie wari = Host.Active<CPixie> ().Single ();
		Assert.Equal (new Vector3 (164, 393, -2), wari.transform.position);
		CFriend tify = Friend (0);
		// Wari: 20% chance that an arrow slows, and arrow damage +4.
		CChanceEffect slow = tify.m_normalSkill.m_listChance.Single ();
		Assert.True (slow.byPixie && slow.type == CHANCE_TYPE.Chance_Slow);
		Host.Wait (17);
		CMonster goblin = Host.Active<CMonster> ().First ();
		slow.fChance = 1;
		Host.Run ("tap:" + (goblin.transform.position.x - 60) + ",360");
		Assert.True (wari.GetComponent<BoneAnimation> ().IsPlaying ("Skill"));
		Host.Wait (1);
		Assert.Equal (50 - 13 - 4, goblin.m_nCurHp);
		Assert.Equal (0.4f, Get<float> (goblin, "m_fSpeedMod"), 3);
	}

	/// <summary>Frams: arrow cooldown -15%, given after Tify is set up, shortens the arrow's 1 s cooldown.</summary>
	[Fact]
	public void APixieCooldownEffectShortensTheCooldown ()
	{
		Battle (4, 5);
		Host.Wait (5);
		Host.Run ("tap:400,360");
		Host.Wait (0.9f);
		Assert.True (Friend (0).m_normalSkill.CanUse ());
	}

	/// <summary>A wave asking for a path the map lacks sends its monster down path 1.</summary>
	[Fact]
	public void APathPastTheMapsPathsFallsBackToPath1 ()
	{
		CGameManager gm = Battle (0);
		gm.Spawn (1, 1, 3, 0);
		Assert.Equal (new Vector3 (1250, 360, 0), Host.Active<CMonster> ().Single ().transform.position);
	}

	[Fact]
	public void TheTestStageCountsFriendsShowsTheFpsAndDropsSprites ()
	{
		Battle (0);
		string screen = Game.Steps ("wait:5");
		Assert.Contains ("label FCount: 1", screen);
		Assert.Contains ("label Fps: Fps: 29", screen);
		Assert.Empty (Host.Active<CMonster> ());
		screen = Game.Steps ("click:OnSpawnSprite", "wait:0.3", "drag:600,300:700,400");
		Assert.Contains ("label SCount: 1", screen);
		GameObject sprite = Host.Active<tk2dSpriteAnimator> ().Single (a => a.name == "TestSprite(Clone)").gameObject;
		Assert.InRange (sprite.transform.position.x, 600, 700);
		screen = Game.Steps ("click:OnSpawnFriend", "click:OnPushDeploy1", "wait:1", "drag:100,100:600,200", "click:OnConfirmDeploy");
		Assert.Contains ("label FCount: 2", screen);
	}
}
