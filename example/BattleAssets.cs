using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CommonSkill;
using DataModels;
using Defines;

/// <summary>
/// What the battle scene loads: the tile maps "Prefab/TileMap/{map}" (the player's place, the
/// treasure, two paths, the roads), "Prefab/Manager/MonManager" (monsters 1 to 5), the hit effects,
/// the test stage's sprite, and the data written with MySerializer: "Stage/{map}" (the stages of a
/// map, one length-prefixed StageInfo after another: stages 1-5 on map 0, 6-9 on map 1) and
/// "Wave/{stage}" (a length-prefixed List&lt;Wave&gt;). Positions are screen points.
/// </summary>
public static partial class Scenes
{
	public const int LastStage = 9;
	static GameObject s_physicEffect, s_magicEffect, s_testSprite;

	static partial void BattleAssets ()
	{
		GameObject map = TileMapAsset ();
		EngineHost.RegisterResource ("Prefab/TileMap/0", map);
		EngineHost.RegisterResource ("Prefab/TileMap/1", map);

		MonsterManager monsters = Obj ("MonManager").AddComponent<MonsterManager> ();
		monsters.mon = new[] {
			Monster ("Goblin", 25, 5, 50, false, MOVE_TYPE.WalkOneWay),
			Monster ("Bat", 20, 5, 50, true, MOVE_TYPE.FlyDirect),
			Monster ("Shaman", 40, 8, 40, false, MOVE_TYPE.WalkOneWay, "Skill"),
			Monster ("Ghost", 30, 5, 45, false, MOVE_TYPE.WalkOneWay),
			Monster ("Knight", 60, 10, 35, false, MOVE_TYPE.WalkOneWay),
		};
		// The shaman heals the monsters around it now and then.
		CMonSkill skill = monsters.mon [2].GetComponent<CMonster> ().m_skill;
		skill.m_type = ACTIVATION_TYPE_MON.ACT_BY_CHECK_PROB;
		skill.m_fActValue = 0.5f;
		skill.m_fTimeValue = 3;
		skill.m_sound = Sound ("heal");
		skill.m_skill.m_type = AURA_TYPE.AURA_HEAL;
		skill.m_skill.m_fValue1 = 10;
		skill.m_skill.m_fEffRadius = 100;
		skill.skillText = "Heals the monsters around";
		monsters.mon [3].GetComponent<CMonster> ().m_bStealth = true;
		monsters.mon [4].GetComponent<CMonster> ().m_armorType = ARMOR_TYPE.Physical;
		EngineHost.RegisterResource ("Prefab/Manager/MonManager", monsters.gameObject);

		// A character's line on the result: portrait, level and exp bar.
		ResultCharInfo info = Obj ("CharStatus").AddComponent<ResultCharInfo> ();
		info.portrait = Sprite ("Portrait", info.gameObject);
		info.lvText = Label ("LvText", info.gameObject);
		info.expBar = Obj ("ExpBar", info.gameObject).AddComponent<CHealthBar> ();
		info.expBar.foreground = Sprite ("Fill", info.expBar.gameObject, "exp");
		EngineHost.RegisterResource ("Prefab/UI/CharStatus", info.gameObject);

		s_physicEffect = Obj ("PhysicEffect");
		s_physicEffect.AddComponent<NcDontActive> ();
		s_magicEffect = Obj ("MagicEffect");
		s_magicEffect.AddComponent<NcDontActive> ();
		s_testSprite = Obj ("TestSprite");
		s_testSprite.AddComponent<tk2dSprite> ();
		s_testSprite.AddComponent<tk2dSpriteAnimator> ().clips.Add (new tk2dSpriteAnimationClip { name = "Idle" });

		MySerializer serializer = new MySerializer ();
		for (int m = 0; m < 2; m++) {
			MemoryStream stages = new MemoryStream ();
			for (int s = m == 0 ? 1 : 6; s <= (m == 0 ? 5 : LastStage); s++)
				serializer.SerializeWithLengthPrefix (stages, Stage (s), typeof(StageInfo), ProtoBuf.PrefixStyle.Base128, 0);
			EngineHost.RegisterResource ("Stage/" + m, new TextAsset (stages.ToArray ()));
		}
		for (int s = 1; s <= LastStage; s++) {
			MemoryStream waves = new MemoryStream ();
			serializer.SerializeWithLengthPrefix (waves, Waves (s), typeof(List<Wave>), ProtoBuf.PrefixStyle.Base128, 0);
			EngineHost.RegisterResource ("Wave/" + s, new TextAsset (waves.ToArray ()));
		}
	}

	/// <summary>Tify stands at the left behind the treasure; path 1 runs straight from the right edge to her, path 2 bends down from the top right.</summary>
	static GameObject TileMapAsset ()
	{
		GameObject go = Obj ("TileMap");
		TileMap map = go.AddComponent<TileMap> ();
		map.PlayerPos = Obj ("PlayerPos", go, 150, 360);
		GameObject treasure = Obj ("Treasure", go, 260, 360);
		treasure.tag = "treasure";
		treasure.layer = LayerMask.NameToLayer ("TREASURE");
		treasure.AddComponent<MeshRenderer> ();
		SphereCollider col = treasure.AddComponent<SphereCollider> ();
		col.radius = 30;
		col.isTrigger = true;
		treasure.AddComponent<CTreasure> ();
		map.m_treasure = treasure;
		map.m_path1 = new[] {
			Path (go, "Path1", 1250, 360, 700, 360, 150, 360),
			Path (go, "Path2", 1250, 620, 700, 620, 700, 360, 150, 360),
		};
		Road (go, "Road1", 700, 360, 1160, 60);
		Road (go, "Road2", 975, 620, 610, 60);
		Road (go, "Road3", 700, 490, 60, 260);
		return go;
	}

	static CPath Path (GameObject map, string name, params float[] xy)
	{
		CPath path = Obj (name, map).AddComponent<CPath> ();
		path.waypoints = new Transform[xy.Length / 2];
		for (int i = 0; i < path.waypoints.Length; i++)
			path.waypoints [i] = Obj ("WP" + i, path.gameObject, xy [2 * i], xy [2 * i + 1]).transform;
		return path;
	}

	static void Road (GameObject map, string name, float x, float y, float w, float h)
	{
		GameObject road = Obj (name, map, x, y);
		road.layer = LayerMask.NameToLayer ("ROAD");
		BoxCollider box = road.AddComponent<BoxCollider> ();
		box.size = new Vector3 (w, h, 10);
		box.isTrigger = true;
	}

	/// <summary>A monster: CMonster on a MONSTER-layer sphere tagged "monster", and its body (sprite, renderer, animator with Move, Hit, Die).</summary>
	static GameObject Monster (string name, int hp, int hpPerLv, float speed, bool fly, MOVE_TYPE move, params string[] moreClips)
	{
		GameObject body = Obj (name + "Body");
		body.AddComponent<tk2dSprite> ().boundsSize = new Vector3 (40, 40, 1);
		body.AddComponent<MeshRenderer> ().material = new Material (Shader.Find ("Unlit/Transparent"));
		tk2dSpriteAnimator anim = body.AddComponent<tk2dSpriteAnimator> ();
		anim.clips.Add (new tk2dSpriteAnimationClip { name = "Move" });
		anim.clips.Add (new tk2dSpriteAnimationClip { name = "Hit", length = 0.3f, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once });
		anim.clips.Add (new tk2dSpriteAnimationClip { name = "Die", length = 0.5f, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once });
		foreach (string clip in moreClips)
			anim.clips.Add (new tk2dSpriteAnimationClip { name = clip, length = 0.5f, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once });

		GameObject go = Obj (name);
		go.tag = "monster";
		go.layer = LayerMask.NameToLayer ("MONSTER");
		SphereCollider col = go.AddComponent<SphereCollider> ();
		col.radius = 20;
		col.isTrigger = true;
		CMonster mon = go.AddComponent<CMonster> ();
		mon.name = name;
		mon.m_animation = body;
		mon.m_nHp = hp;
		mon.m_nHpIncPerLv = hpPerLv;
		mon.m_fMoveSpeed = speed;
		mon.m_bFly = fly;
		mon.m_moveType = move;
		mon.nExpIncPerLv = 100;
		mon.nBaseGold = 10;
		mon.nGoldIncPerLv = 5;
		mon.m_hitSound = Sound (name + "Hit");
		mon.m_dieSound = Sound (name + "Die");
		mon.FlashShader = Shader.Find ("Flash");
		return go;
	}

	/// <summary>Three quests a stage: no treasure touched, few skills, and (odd stages) a friend placed or (even) the treasure moved at most once.</summary>
	static StageInfo Stage (int s)
	{
		StageInfo info = new StageInfo { nID = s, nRequiredSupplies = 2 };
		info.quest1 = new Quest { type = QUEST_TYPE.PERFECT_DEFENCE, nValue = 1, nRewardType = RESOURCE_TYPE.MONEY, nRewardValue = 50 };
		info.quest2 = new Quest { type = QUEST_TYPE.USE_SKILL_UNDER, nValue = 20 + 5 * s, nRewardType = RESOURCE_TYPE.EXP, nRewardValue = 50 };
		info.quest3 = s % 2 == 1 ? new Quest { type = QUEST_TYPE.USE_CHARACTER_OVER, nValue = 1 } : new Quest { type = QUEST_TYPE.TREASURE_TOUCH_COUNT, nValue = 1 };
		info.monInfo.Add (1);
		if (s >= 2)
			info.monInfo.Add (2);
		if (s >= 3)
			info.monInfo.Add (3 + s % 3);
		return info;
	}

	/// <summary>Stage 1: two goblins. From 2 a bat joins; from 3 a second wave comes down path 2 (shaman, ghost or knight). The last wave waits for nothing after its spawns.</summary>
	static List<Wave> Waves (int s)
	{
		List<Wave> waves = new List<Wave> ();
		Wave first = new Wave { m_fPreWatingTime = s >= 3 ? 12 : 0 };
		first.m_subWave.Add (new SubWave { m_fStartTime = 0, m_fSpawnInterval = 4, m_nMobID = 1, m_nMobLv = s + 1, m_nMaxMobCount = 2, m_nPathID = 1 });
		if (s >= 2)
			first.m_subWave.Add (new SubWave { m_fStartTime = 3, m_fSpawnInterval = 1, m_nMobID = 2, m_nMobLv = s, m_nMaxMobCount = 1, m_nPathID = 2 });
		waves.Add (first);
		if (s >= 3) {
			Wave second = new Wave ();
			second.m_subWave.Add (new SubWave { m_fStartTime = 0, m_fSpawnInterval = 3, m_nMobID = 3 + s % 3, m_nMobLv = s, m_nMaxMobCount = 2, m_nPathID = 2 });
			waves.Add (second);
		}
		return waves;
	}
}
