/*
 * Names the kinds that describe skill chances, targets, auras, monster skill activation, attack
 * and projectile types and armour.
 */
namespace CommonSkill
{
	public enum CHANCE_TYPE
	{
		Chance_Explode,
		Chance_FixedDmg,
		Chance_Pierce,
		Chance_Kill,
		Chance_Slow,
		Chance_Stun,
		Aura_FireRate,
		Aura_DmgNRate,
	}

	public enum TARGET_TYPE
	{
		TYPE_MONSTER,
		TYPE_FRIEND,
	}

	public enum AURA_TYPE
	{
		/// <summary>
		/// Zero is set explicitly here and in ACTIVATION_TYPE_MON, so a new field of either type
		/// starts as the none value until code assigns another.
		/// </summary>
		AURA_NONE = 0,
		AURA_SLOW,
		AURA_STUN,
		AURA_KILL,
		AURA_ATK_RATE,
		AURA_ATK_DMGNRATE,
		AURA_SPEED_UP,
		AURA_HEAL,
		AURA_SHIELD,
		AURA_EVADE,
		AURA_STEALTH,
		AURA_PDMG_IMMUNE,
		AURA_MDMG_IMMUNE,
		AURA_ADMG_IMMUNE,
		AURA_SLOW_IMMUNE,
		AURA_STUN_IMMUNE,
	}

	public enum ACTIVATION_TYPE_MON
	{
		ACT_NONE = 0,
		ACT_ALWAYS,
		ACT_WHEN_SPAWN,
		ACT_AFTER_SEC,
		ACT_BY_CHECK_PROB,
		ACT_BY_LOW_HEALTH,
		ACT_BY_DEATH,
	}

	public enum SKILL_AFFECT_TYPE
	{
		Single,
		Explosive,
	}

	public enum ATTACK_TYPE
	{
		Physical,
		Magical,
		Fixed,
	}

	public enum SKILL_TYPE
	{
		SKILL_INSTANT,
		SKILL_PROJ,
	}

	public enum SKILL_TYPE2
	{
		Ground,
		Air,
		Both,
	}

	public enum PROJ_TYPE
	{
		PROJ_STRAIGHT,
		PROJ_PIERCE,
		PROJ_HOMING,
		PROJ_CURVED,
	}

	public enum PROJ_HIT_TYPE
	{
		Single,
		Explosive,
	}

	public enum PROJ_HIT_EFFECT
	{
	}

	public enum ARMOR_TYPE
	{
		None,
		Physical,
		Magical,
	}
}
