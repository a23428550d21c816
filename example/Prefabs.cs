/*
 * Builds the shared resources that the scenes load by path: four music clips, the cooldown,
 * health-bar and task-slot UI prefabs, a FriendManager holding eight friends with their skills and
 * perk sets, and a PixieManager holding five pixies. Each object is built with the shared builders
 * (Obj, Sprite, Label, Slider) and then handed to EngineHost.RegisterResource under a "Bgm/..." or
 * "Prefab/..." path, and that path is how the scenes find it. Friend writes into the manager's
 * friends array, so the array must exist before the first Friend call. SetSkill and Wide then fill
 * the skills reached through the returned CFriend.
 */
using UnityEngine;
using SmoothMoves;
using CommonSkill;
using DataModels;
using Defines;

/// <summary>
/// The prefabs and resources the main and battle scenes load: "Prefab/Manager/FriendManager" (friends 0 to 7
/// with their skills, bullets and bodies; one PerkSet per friend, also "Prefab/PerkSet/{id}"),
/// "Prefab/Manager/PixieManager" (pixies 1 to 5), the UI bits (cooldownObj, HealthBar, AbleTaskObj,
/// WorkingTaskObj) and the four BGM clips. Blank art; sizes in screen points.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Indexed by friend id 0 to 7. Friend uses it to name each friend's objects, and the task
	/// board's worker buttons read FriendNames[i + 1].
	/// </summary>
	public static readonly string[] FriendNames = { "Tify", "Bardo", "Grumbo", "Blufi", "Pawl", "Bella", "Popo", "Farkas" };

	static partial void SharedAssets ()
	{
		// Each clip gets the same name as its resource path minus the prefix, so "BGM_Main" is
		// registered as "Bgm/BGM_Main".
		foreach (string bgm in new[] { "BGM_Main", "BGM_BasicBattle", "BGM_DarkBattle", "BGM_BossBattle" })
			EngineHost.RegisterResource ("Bgm/" + bgm, Clip (bgm));

		// The slider has no parent, receiver or function, so it stands alone with no event target,
		// and it fills with the "cooldown" sprite instead of the default "slider".
		GameObject cool = Slider ("cooldownObj", null, null, "", "cooldown").gameObject;
		cool.AddComponent<CooldownObj> ();
		EngineHost.RegisterResource ("Prefab/UI/cooldownObj", cool);

		CHealthBar hp = Obj ("HealthBar").AddComponent<CHealthBar> ();
		hp.foreground = Sprite ("Fill", hp.gameObject, "hp");
		hp.offset = new Vector3 (0, 40, 0);
		EngineHost.RegisterResource ("Prefab/UI/HealthBar", hp.gameObject);

		// One builder makes both slot kinds. The able slot has only an icon and a kind label,
		// while the working slot adds a worker, a countdown and two marks that start hidden.
		EngineHost.RegisterResource ("Prefab/UI/AbleTaskObj", TaskSlot ("AbleTaskObj", false));
		EngineHost.RegisterResource ("Prefab/UI/WorkingTaskObj", TaskSlot ("WorkingTaskObj", true));

		// Friend writes manager.friends[id], so this eight-entry array must be allocated before
		// the first Friend call, or that write fails.
		FriendManager friends = Obj ("FriendManager").AddComponent<FriendManager> ();
		// These three bullet prefabs are not registered as resources and are reached only through
		// each skill's m_bullet. Arrow (speed 800) serves Tify's normal skill and both of Blufi's
		// skills, bomb (500) serves Tify's active skill, and bolt (600) serves Pawl's normal
		// skill.
		GameObject arrow = Bullet ("Arrow", 800), bomb = Bullet ("Bomb", 500), bolt = Bullet ("MagicBolt", 600);
		// These short aliases keep each SetSkill call on one line.
		const ATTACK_TYPE P = ATTACK_TYPE.Physical, M = ATTACK_TYPE.Magical;
		const SKILL_TYPE I = SKILL_TYPE.SKILL_INSTANT, J = SKILL_TYPE.SKILL_PROJ;
		const SKILL_TYPE2 G = SKILL_TYPE2.Ground, B = SKILL_TYPE2.Both;
		const Defines.ACTIVATION_TYPE USE = Defines.ACTIVATION_TYPE.ATYPE_USE;
		CFriend f;
		friends.friends = new GameObject[8];
		// Tify, the player: taps shoot arrows where tapped; a drag from her throws a bomb (lobbed, bursts where it lands).
		f = Friend (friends, 0, Defines.ACTIVATION_TYPE.ATYPE_USE_TARGET, AIM_MODE.AIM_MANUAL);
		// Arguments in order: name, kind, attack type, damage, damage per level, fire rate, range,
		// targets and bullet. For example, Arrow is a projectile doing 10 physical damage plus 3
		// per level, with fire rate 1.0 and range 500.
		SetSkill (f.m_normalSkill, "Arrow", J, P, 10, 3, 1.0f, 500, B, arrow);
		SetSkill (f.m_activeSkill, "Bomb", J, M, 40, 8, 10, 600, B, bomb);
		// Bomb flies curved, and its hit radius of 80 is set on top of what SetSkill fills.
		f.m_activeSkill.m_projType = PROJ_TYPE.PROJ_CURVED;
		f.m_activeSkill.m_fHitRadius = 80;
		// Bardo fires by himself; touched, he shakes the ground around him and stuns.
		f = Friend (friends, 1, USE, AIM_MODE.AIM_AUTO);
		SetSkill (f.m_normalSkill, "Sling", I, P, 12, 3, 1.5f, 250, G, null);
		SetSkill (f.m_activeSkill, "Shockwave", I, P, 25, 5, 12, 200, G, null);
		// Wide turns the shockwave into an explosive hit whose on-hit aura stuns monsters, with
		// value 0 and duration 1.5.
		Wide (f.m_activeSkill, AURA_TYPE.AURA_STUN, 0, 1.5f);
		// Grumbo (id 2): Quake's on-hit aura slows with value 0.5 for duration 3.
		f = Friend (friends, 2, USE, AIM_MODE.AIM_AUTO);
		SetSkill (f.m_normalSkill, "Smash", I, P, 18, 4, 2, 120, G, null);
		SetSkill (f.m_activeSkill, "Quake", I, P, 20, 4, 15, 180, G, null);
		Wide (f.m_activeSkill, AURA_TYPE.AURA_SLOW, 0.5f, 3);
		// Blufi (id 3) is the only friend activated by ATYPE_SWITCH. Both his skills fire the
		// arrow bullet, and the active one pierces, with a short 3 fire rate.
		f = Friend (friends, 3, Defines.ACTIVATION_TYPE.ATYPE_SWITCH, AIM_MODE.AIM_AUTO);
		SetSkill (f.m_normalSkill, "Long shot", J, P, 15, 4, 2, 600, B, arrow);
		SetSkill (f.m_activeSkill, "Piercing shot", J, P, 30, 6, 3, 700, B, arrow);
		f.m_activeSkill.m_projType = PROJ_TYPE.PROJ_PIERCE;
		// Pawl (id 4) finds stealth monsters within a sense range of 200. His Fire burst is
		// explosive but its aura is AURA_NONE, so the hit carries no extra effect.
		f = Friend (friends, 4, USE, AIM_MODE.AIM_AUTO);
		f.m_bStealthFinder = true;
		f.m_fSenseRange = 200;
		SetSkill (f.m_normalSkill, "Magic bolt", J, M, 12, 3, 1.5f, 350, B, bolt);
		SetSkill (f.m_activeSkill, "Fire burst", I, M, 30, 6, 12, 200, B, null);
		Wide (f.m_activeSkill, AURA_TYPE.AURA_NONE, 0, 0);
		// Bella (id 5): Stab gets a 0.3 critical rate, and Assassinate adds a 0.1 chance to kill
		// outright.
		f = Friend (friends, 5, USE, AIM_MODE.AIM_AUTO);
		SetSkill (f.m_normalSkill, "Stab", I, P, 20, 5, 1.2f, 100, G, null);
		f.m_normalSkill.m_fCriticalRate = 0.3f;
		SetSkill (f.m_activeSkill, "Assassinate", I, P, 80, 10, 15, 150, G, null);
		f.m_activeSkill.m_listChance.Add (new CChanceEffect { type = CHANCE_TYPE.Chance_Kill, fChance = 0.1f });
		// Popo (id 6): Paw adds a 0.15 stun chance, and Roll is explosive with a stun lasting 2.
		f = Friend (friends, 6, USE, AIM_MODE.AIM_AUTO);
		SetSkill (f.m_normalSkill, "Paw", I, P, 14, 3, 1.5f, 110, G, null);
		f.m_normalSkill.m_listChance.Add (new CChanceEffect { type = CHANCE_TYPE.Chance_Stun, fChance = 0.15f });
		SetSkill (f.m_activeSkill, "Roll", I, P, 20, 4, 14, 160, G, null);
		Wide (f.m_activeSkill, AURA_TYPE.AURA_STUN, 0, 2);
		f = Friend (friends, 7, USE, AIM_MODE.AIM_AUTO);
		SetSkill (f.m_normalSkill, "Slash", I, P, 22, 5, 1, 120, G, null);
		SetSkill (f.m_activeSkill, "Blade storm", I, P, 40, 8, 12, 180, G, null);
		Wide (f.m_activeSkill, AURA_TYPE.AURA_NONE, 0, 0);

		// Perks: slots 1-3 and 4-6 are chains (see UICharInfo.OnGet), 7-9 stand alone; slot 9 is the friend's own.
		var special = new (string name, ABILITY_TYPE type, float value, ABILITY_TARGET target, float duration, string desc)[] {
			("Piercing arrows", ABILITY_TYPE.ChangeToPierce, 0, ABILITY_TARGET.NormalSkill, 0, "Arrows fly through monsters"),
			default, // Bardo has no ninth perk: his OnPerk5 answers "Perk is not available!"
			("Long quake", ABILITY_TYPE.AddCCTime, 0.5f, ABILITY_TARGET.Both, 0, "Slows and stuns last 50% longer"),
			("Headshot", ABILITY_TYPE.AddChanceCritical, 0.15f, ABILITY_TARGET.NormalSkill, 0, "15% more critical hits"),
			("Far sight", ABILITY_TYPE.ShowStealth, 100, ABILITY_TARGET.NormalSkill, 0, "Finds stealth monsters farther away"),
			("Death mark", ABILITY_TYPE.AddChanceKill, 0.05f, ABILITY_TARGET.NormalSkill, 0, "5% chance to kill at once"),
			("Heavy paw", ABILITY_TYPE.AddStun, 0, ABILITY_TARGET.NormalSkill, 1, "Hits stun for 1 sec"),
			("True blade", ABILITY_TYPE.FDmgConvrt, 0, ABILITY_TARGET.Both, 0, "Damage ignores armour"),
		};
		// Builds one PerkSet per friend with the same eight common perks in slots 1 to 8. Each set
		// is kept twice, in the manager's PerkDatas list and as its own "Prefab/PerkSet/{id}"
		// resource.
		for (int id = 0; id < 8; id++) {
			PerkSet set = Obj ("PerkSet" + id).AddComponent<PerkSet> ();
			Perk (set, id, 1, "Sharp edge", 50, ABILITY_TYPE.PDmgAdd, 5, ABILITY_TARGET.NormalSkill, 0, "Normal skill damage +5");
			Perk (set, id, 2, "Quick hands", 100, ABILITY_TYPE.Cooldown, 0.1f, ABILITY_TARGET.NormalSkill, 0, "Normal skill cooldown -10%");
			Perk (set, id, 3, "Long reach", 150, ABILITY_TYPE.AddRange, 50, ABILITY_TARGET.Both, 0, "Both skills' range +50");
			Perk (set, id, 4, "Heavy blow", 50, ABILITY_TYPE.PDmgAdd, 10, ABILITY_TARGET.ActiveSkill, 0, "Active skill damage +10");
			Perk (set, id, 5, "Fast recovery", 100, ABILITY_TYPE.Cooldown, 0.15f, ABILITY_TARGET.ActiveSkill, 0, "Active skill cooldown -15%");
			Perk (set, id, 6, "Stunning strike", 150, ABILITY_TYPE.AddChanceStun, 0.1f, ABILITY_TARGET.NormalSkill, 0, "10% chance to stun");
			Perk (set, id, 7, "Fast learner", 80, ABILITY_TYPE.ExpUp, 0.1f, ABILITY_TARGET.NormalSkill, 0, "Exp +10%");
			Perk (set, id, 8, "Treasure hunter", 80, ABILITY_TYPE.GoldUp, 0.1f, ABILITY_TARGET.NormalSkill, 0, "Supplies +10%");
			// special is indexed by friend id, so it needs one entry per friend (eight), or
			// special[7] would be out of range.
			var s = special [id];
			// The default entry has a null name, so Bardo's set ends after slot 8 while every
			// other friend gets a ninth perk.
			if (s.name != null)
				Perk (set, id, 9, s.name, 200, s.type, s.value, s.target, s.duration, s.desc);
			friends.PerkDatas.Add (set);
			EngineHost.RegisterResource ("Prefab/PerkSet/" + id, set);
		}
		// The manager is registered only after all eight perk sets are added to it.
		EngineHost.RegisterResource ("Prefab/Manager/FriendManager", friends.gameObject);

		PixieManager pixies = Obj ("PixieManager").AddComponent<PixieManager> ();
		// Pixie ids run 1 to 5. Lumi has no second effect (empty name, None, 0), and only Mudi
		// aims its second effect at the active skill; the rest take the NormalSkill default.
		pixies.Pixies = new[] {
			Pixie (1, "Lumi", "Stun", ABILITY_TYPE.AddChanceStun, 0.1f, "10% chance that an arrow stuns", "", ABILITY_TYPE.None, 0, ""),
			Pixie (2, "Fori", "Attack up", ABILITY_TYPE.PDmgAdd, 6, "Arrow damage +6", "Critical", ABILITY_TYPE.AddChanceCritical, 0.1f, "10% more critical hits"),
			Pixie (3, "Wari", "Slow", ABILITY_TYPE.AddChanceSlow, 0.2f, "20% chance that an arrow slows", "Sharp arrows", ABILITY_TYPE.PDmgAdd, 4, "Arrow damage +4"),
			Pixie (4, "Mudi", "Fast arrows", ABILITY_TYPE.ChangeBulletSpeed, 0.5f, "Arrows fly 50% faster", "More bombs", ABILITY_TYPE.Cooldown, 0.2f, "Bomb cooldown -20%", ABILITY_TARGET.ActiveSkill),
			Pixie (5, "Frams", "Money", ABILITY_TYPE.GoldUp, 0.2f, "Supplies +20%", "More arrows", ABILITY_TYPE.Cooldown, 0.15f, "Arrow cooldown -15%"),
		};
		EngineHost.RegisterResource ("Prefab/Manager/PixieManager", pixies.gameObject);
	}

	/// <summary>A slider whose foreground sprite fills (the cooldown bar and the volume sliders).</summary>
	public static UISlider Slider (string name, GameObject parent, GameObject receiver, string function, string fillSprite = "slider")
	{
		UISlider slider = Obj (name, parent).AddComponent<UISlider> ();
		// The slider stores the fill sprite's transform, not the sprite, and the receiver and
		// function name set below are its change target.
		slider.foreground = Sprite ("Foreground", slider.gameObject, fillSprite).transform;
		slider.eventReceiver = receiver;
		slider.functionName = function;
		return slider;
	}

	/// <summary>A task slot: icon and kind; a working one also shows its worker, countdown and done marks.</summary>
	static GameObject TaskSlot (string name, bool working)
	{
		GameObject go = Obj (name);
		go.AddComponent<UIButton> ();
		// Only the function name is set here; no target object is assigned.
		go.AddComponent<UIButtonMessage> ().functionName = "OnTaskInfo";
		TaskObj task = go.AddComponent<TaskObj> ();
		task.iconSprite = Sprite ("Icon", go);
		task.taskText = Label ("Kind", go);
		if (working) {
			task.charSprite = Sprite ("Worker", go);
			task.timeText = Label ("Countdown", go);
			task.completeMark = Sprite ("Done", go, "complete").gameObject;
			// Both marks start inactive, so a fresh working slot shows neither the done mark nor
			// the get mark.
			task.completeMark.SetActive (false);
			task.getButton = Sprite ("GetMark", go, "button_get").gameObject;
			task.getButton.SetActive (false);
		}
		return go;
	}

	static GameObject Bullet (string name, float speed)
	{
		GameObject go = Obj (name);
		// The bullet sits on the BULLET layer, with a trigger sphere of radius 10. GetComponent on
		// the next line fetches the collider just added.
		go.layer = LayerMask.NameToLayer ("BULLET");
		CBullet bullet = go.AddComponent<CBullet> ();
		bullet.m_speed = speed;
		go.AddComponent<SphereCollider> ().radius = 10;
		go.GetComponent<SphereCollider> ().isTrigger = true;
		// The visible tk2dSprite lives on a child object, kept in m_child.
		bullet.m_child = Obj ("Sprite", go);
		bullet.m_child.AddComponent<tk2dSprite> ();
		return go;
	}

	/// <summary>A friend: CFriend on a FRIEND-layer box (placing), a body with a bone animation and the pick sphere, a range mark and a ready glow.</summary>
	static CFriend Friend (FriendManager manager, int id, Defines.ACTIVATION_TYPE aType, AIM_MODE aim)
	{
		// The animated body is a separate root object, not a child of the friend, and is linked
		// only through m_animation.
		GameObject body = Obj (FriendNames [id] + "Body");
		BoneAnimation anim = body.AddComponent<BoneAnimation> ();
		// Six clips. Only Stand and Move loop; the one-shot clips run from 0.3 (Hit) to 1 (Die).
		foreach (var c in new[] { ("Stand", 1f, true), ("Move", 1f, true), ("Attack", 0.5f, false), ("S_attack", 0.8f, false), ("Hit", 0.3f, false), ("Die", 1f, false) })
			anim.clips.Add (new BoneAnimation.Clip { name = c.Item1, length = c.Item2, loop = c.Item3 });
		Obj ("Body", body);
		body.AddComponent<MeshRenderer> ().material = new Material (Shader.Find ("Unlit/Transparent"));
		// The pick sphere is a trigger of radius 40, centred 20 points above the body's origin.
		SphereCollider pick = body.AddComponent<SphereCollider> ();
		pick.center = new Vector3 (0, 20, 0);
		pick.radius = 40;
		pick.isTrigger = true;

		GameObject go = Obj (FriendNames [id]);
		go.layer = LayerMask.NameToLayer ("FRIEND");
		// The friend object's 60 by 60 by 10 trigger box lies on the FRIEND layer.
		BoxCollider box = go.AddComponent<BoxCollider> ();
		box.size = new Vector3 (60, 60, 10);
		box.isTrigger = true;
		CFriend f = go.AddComponent<CFriend> ();
		f.m_nID = id;
		f.m_animation = body;
		f.m_aType = aType;
		f.m_aimMode = aim;
		f.Range = Obj ("Range", go);
		f.Range.AddComponent<tk2dSprite> ();
		f.ReadyAura = Obj ("ReadyAura", go).AddComponent<tk2dSprite> ();
		// id must be below the array's length (8), or this write throws.
		manager.friends [id] = go;
		return f;
	}

	static void SetSkill (CSkill s, string name, SKILL_TYPE type, ATTACK_TYPE attack, int dmg, int dmgPerLv, float cooldown, float range, SKILL_TYPE2 targets, GameObject bullet)
	{
		s.skillName = name;
		s.m_skillType = type;
		s.m_attackType = attack;
		s.m_nDmg = dmg;
		s.m_nDmgIncPerLv = dmgPerLv;
		s.m_fFireRate = cooldown;
		s.m_fSkillRange = range;
		s.m_skillType2 = targets;
		s.m_bullet = bullet;
		// Every skill gets a 0.2 hit delta and the shared "hit" sound, and its active sound is
		// named after the skill.
		s.fHitDelta = 0.2f;
		s.m_ActiveSound = Sound (name);
		s.m_hitSound = Sound ("hit");
	}

	/// <summary>An active skill that hits every monster around the friend, with an on-hit aura.</summary>
	static void Wide (CSkill s, AURA_TYPE aura, float value, float duration)
	{
		// Makes the skill explosive and sends its on-hit aura to monsters, with value and duration
		// stored as given.
		s.m_skillAffectType = SKILL_AFFECT_TYPE.Explosive;
		s.m_onHit.m_type = aura;
		s.m_onHit.m_targetType = TARGET_TYPE.TYPE_MONSTER;
		s.m_onHit.m_fValue1 = value;
		s.m_onHit.m_fDuration = duration;
	}

	static void Perk (PerkSet set, int charId, int slot, string name, int cost, ABILITY_TYPE type, float value, ABILITY_TARGET target, float duration, string desc)
	{
		// The id packs friend and slot as charId * 10 + slot, so friend 7's slot 9 becomes 79.
		// With slots 1 to 9, no two friends share an id.
		PerkData perk = new PerkData { nID = charId * 10 + slot, name = name, trainingCost = cost, description = desc };
		perk.effect = new PerkEffect { effect = type, effectValue = value, target = target, duration = duration };
		set.perkDatas.Add (perk);
	}

	static GameObject Pixie (int id, string name, string name1, ABILITY_TYPE effect1, float value1, string text1,
		string name2, ABILITY_TYPE effect2, float value2, string text2, ABILITY_TARGET target2 = ABILITY_TARGET.NormalSkill)
	{
		GameObject go = Obj ("Pixie" + id);
		BoneAnimation anim = go.AddComponent<BoneAnimation> ();
		// Stand_001 loops and keeps the default length, while Stand_002 (2) and Skill (1) get
		// explicit lengths.
		anim.clips.Add (new BoneAnimation.Clip { name = "Stand_001", loop = true });
		anim.clips.Add (new BoneAnimation.Clip { name = "Stand_002", length = 2 });
		anim.clips.Add (new BoneAnimation.Clip { name = "Skill", length = 1 });
		// The first effect always targets the normal skill; only the second one takes the target
		// argument.
		go.AddComponent<CPixie> ().data = new PixieData {
			nID = id, name = name,
			effectName1 = name1, effect1 = effect1, effectValue1 = value1, effectText1 = text1, target1 = ABILITY_TARGET.NormalSkill,
			effectName2 = name2, effect2 = effect2, effectValue2 = value2, effectText2 = text2,
			target2 = target2
		};
		return go;
	}
}
