/*
 * Defines the data and flow of a tower-style skill. ProcessChance rolls each chance entry when the
 * skill is used. Its results go into two private queues and may rewrite the shared m_onHit aura.
 * Coroutines started on the game manager wait fHitDelta and then drain those queues, either
 * damaging the target at once or spawning a CBullet that carries them. ProcessProjHit and
 * ProcessWideBullet apply a hit for a given target or point, using an aura list that the caller
 * passes in. SetGM must run before any use, and the caller starts the cooldown with PostProcess.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Defines;

namespace CommonSkill
{
	/// <summary>
	/// One proc. fChance is compared with a uniform 0..1 roll in ProcessChance. For the Aura_
	/// types, fValue becomes the aura strength and fChance also becomes its duration.
	/// </summary>
	[System.Serializable]
public class CChanceEffect
	{
		public CHANCE_TYPE type;
		public float fChance;
		public float fValue;
		public bool byPixie;
	}

	/// <summary>
	/// An effect handed to monsters or friends through GetAura. Set copies neither m_effect nor the
	/// private duration multiplier, so the receiver keeps its own.
	/// </summary>
	[System.Serializable]
public class CAura
	{
		public float m_fEffRadius;
		public float m_fDuration;
		public float m_fValue1;
		public TARGET_TYPE m_targetType;
		public AURA_TYPE m_type;
		public GameObject m_effect;

		private float m_fDurationMod = 1.0f;


		public void Set (CAura aura)
		{
			m_fEffRadius = aura.m_fEffRadius;
			m_fDuration = aura.m_fDuration;
			m_fValue1 = aura.m_fValue1;
			m_targetType = aura.m_targetType;
			m_type = aura.m_type;
		}

		public void SetDurationMod (float value)
		{
			m_fDurationMod = value;
		}

		/// <summary>
		/// Additive: starting from 1.0, AddDurationMod(0.5) makes GetDuration return 1.5 times
		/// m_fDuration.
		/// </summary>
		public void AddDurationMod (float value)
		{
			m_fDurationMod += value;
		}

		public float GetDuration ()
		{
			return m_fDuration * m_fDurationMod;
		}
	}


	[System.Serializable]
public class CMonSkill
	{
		public ACTIVATION_TYPE_MON m_type;
		public float m_fActValue;
		public float m_fTimeValue;
		public GameObject m_activeEffect;
		public SoundObj m_sound;
		public CAura m_skill;
		public string skillText;
	}


	[System.Serializable]
public class CSkill
	{
		public string skillName = "name";

		/// <summary>
		/// Level time after which CanUse returns true. It starts at 0, so a fresh skill is usable
		/// as soon as any level time has passed.
		/// </summary>
		float m_fUsableTime;
		MonoBehaviour m_owner;
		CGameManager m_gm;
		public float fHitDelta;
		public float m_fFireRate;
		public float m_fBonusFireRate;
		/// <summary>
		/// Cooldown in seconds after the fire-rate bonus, recomputed by Init and PostProcess.
		/// </summary>
		float m_fRealRate;
		public float m_fSkillRange;
		public float m_fEffectValue;
		public float m_fLiveDuration;
		public float m_fHitRadius;
		public float m_fHitEffectDuration;
		public int m_nDmg;
		public int m_nDmgIncPerLv;
		public float m_fCriticalRate;
		/// <summary>
		/// Set only through SetMiss. A roll at or below it cancels the hit in ProcessInstant and
		/// ProcessProjHit.
		/// </summary>
		float m_fMissProb;
		public float m_fBulletSpeedMod;

		public GameObject m_bullet;
		public GameObject m_effect;
		public GameObject m_activeEffect;
		public SoundObj m_hitSound;
		public SoundObj m_ActiveSound;

		public SKILL_AFFECT_TYPE m_skillAffectType;
		public ATTACK_TYPE m_attackType;
		public SKILL_TYPE m_skillType;
		public SKILL_TYPE2 m_skillType2;
		public TARGET_TYPE m_targetType;
		public PROJ_TYPE m_projType;
		public PROJ_HIT_TYPE m_projHitType;
		public PROJ_HIT_EFFECT m_projHitEffect;

		public List<CChanceEffect> m_listChance = new List<CChanceEffect> ();

		/// <summary>
		/// Filled by ProcessChance and consumed later by a hit or projectile coroutine. A second
		/// use before the first coroutine runs adds to the same lists, so the first coroutine takes
		/// both sets of procs.
		/// </summary>
		List<CChanceEffect> m_listPreProc = new List<CChanceEffect> ();
		List<CAura> m_listOnHit = new List<CAura> ();

		/// <summary>
		/// The Aura_ chance types rewrite this object in place. Nothing resets it, so the change
		/// lasts for later uses too, not only the roll that produced it.
		/// </summary>
		public CAura m_onHit;

		public void Init (MonoBehaviour owner, int nLv)
		{
			m_owner = owner;
			// Adds onto the current m_nDmg instead of a separate base, so repeated calls compound.
			// Base 10 with +3 per level at level 2 gives 16, and a second call gives 22.
			m_nDmg = m_nDmg + nLv * m_nDmgIncPerLv;
			// The bonus is a fraction of the fire rate: 2.0 with a bonus of 0.25 gives 2.0 - 0.5 =
			// 1.5 seconds.
			m_fRealRate = m_fFireRate - m_fFireRate * m_fBonusFireRate;
		}

		public void SetMiss (float value)
		{
			m_fMissProb = value;
		}

		public float GetMiss ()
		{
			return m_fMissProb;
		}

		/// <summary>
		/// Clears references so the owner checks in the coroutines fail afterwards. CSkill is not a
		/// MonoBehaviour, so Unity does not call this itself.
		/// </summary>
		public void OnDestroy ()
		{
			m_owner = null;
			m_gm = null;
			skillName = null;
			m_bullet = null;
			m_effect = null;
			m_activeEffect = null;
			m_hitSound = null;
			m_ActiveSound = null;
			m_onHit = null;
		}

		public void SetGM (CGameManager gm)
		{
			m_gm = gm;
		}

		/// <summary>
		/// Strict comparison: at the exact moment level time equals m_fUsableTime, the skill still
		/// counts as cooling down.
		/// </summary>
		public bool CanUse ()
		{
			if (m_fUsableTime < Time.timeSinceLevelLoad) {

				return true;
			}

			return false;
		}

		public float GetCoolRate ()
		{
			// Divides by the bonus-adjusted rate, so the result reaches 1.0 when the skill is ready.
			float fRet = (Mathf.Abs (m_fRealRate - (m_fUsableTime - Time.timeSinceLevelLoad))) / m_fRealRate;
			// Example with a real rate of 2, ready at 10: at time 8 this gives 0, at 9 it gives
			// 0.5, and at 11 it gives 1.5, so the value keeps growing past 1 once the skill is
			// ready.
			return fRet;
		}

		// return true if chance occur
		public bool ProcessChance ()
		{
			bool bReturn = false;
			// Each entry is rolled on its own, so several can fire in one call. Any success makes
			// the result true, and an entry marked byPixie also triggers the pixie skill through
			// the game manager.
			foreach (var chance in m_listChance) {
				if (chance.fChance > Random.Range (0.0f, 1.0f)) {
					bReturn = true;

					if (chance.byPixie) {
						m_gm.UsePixieSkill ();
					}

					switch (chance.type) {
					// These three types only queue the entry. Their effect on radius, attack type
					// and projectile type is applied later by PreProcChance.
					case CHANCE_TYPE.Chance_Explode:
						m_listPreProc.Add (chance);
						break;
					case CHANCE_TYPE.Chance_FixedDmg:
						m_listPreProc.Add (chance);
						break;
					case CHANCE_TYPE.Chance_Pierce:
						m_listPreProc.Add (chance);
						break;
					case CHANCE_TYPE.Chance_Kill:
						{
							// Kill, Slow and Stun build fresh monster auras with fixed values:
							// Slow is 0.6 for one second, and Stun lasts one second.
							CAura aura = new CAura ();
							aura.m_type = AURA_TYPE.AURA_KILL;
							aura.m_targetType = TARGET_TYPE.TYPE_MONSTER;
							m_listOnHit.Add (aura);
						}
						break;
					case CHANCE_TYPE.Chance_Slow:
						{
							CAura aura = new CAura ();
							aura.m_type = AURA_TYPE.AURA_SLOW;
							aura.m_fValue1 = 0.6f;
							aura.m_fDuration = 1.0f;
							aura.m_targetType = TARGET_TYPE.TYPE_MONSTER;
							m_listOnHit.Add (aura);
						}
						break;
					case CHANCE_TYPE.Chance_Stun:
						{
							CAura aura = new CAura ();
							aura.m_type = AURA_TYPE.AURA_STUN;
							aura.m_fDuration = 1.0f;
							aura.m_targetType = TARGET_TYPE.TYPE_MONSTER;
							m_listOnHit.Add (aura);
						}
						break;
					case CHANCE_TYPE.Aura_FireRate:
						// This overwrites the shared m_onHit instead of queueing, so when several
						// Aura_ entries fire in one roll, the last one in list order wins.
						m_onHit.m_type = AURA_TYPE.AURA_ATK_RATE;
						m_onHit.m_targetType = TARGET_TYPE.TYPE_FRIEND;
						m_onHit.m_fValue1 = chance.fValue;
						m_onHit.m_fDuration = chance.fChance;
						break;
					case CHANCE_TYPE.Aura_DmgNRate:
						m_onHit.m_type = AURA_TYPE.AURA_ATK_DMGNRATE;
						m_onHit.m_targetType = TARGET_TYPE.TYPE_FRIEND;
						m_onHit.m_fValue1 = chance.fValue;
						m_onHit.m_fDuration = chance.fChance;
						break;
					}
				}
			}

			return bReturn;
		}

		/// <summary>
		/// Applies the queued procs only to the caller's local copies, leaving the skill's fields
		/// unchanged, then empties the queue. Explode forces a radius of 20, which the projectile
		/// coroutines treat as explosive.
		/// </summary>
		public void PreProcChance (ref float hitRadius, ref ATTACK_TYPE atkType, ref PROJ_TYPE projType)
		{
			foreach (var chance in m_listPreProc) {
				switch (chance.type) {
				case CHANCE_TYPE.Chance_Explode:
					hitRadius = 20.0f;
					break;
				case CHANCE_TYPE.Chance_FixedDmg:
					atkType = ATTACK_TYPE.Fixed;
					break;
				case CHANCE_TYPE.Chance_Pierce:
					projType = PROJ_TYPE.PROJ_PIERCE;
					break;
				}
			}

			m_listPreProc.Clear ();
		}

		public void ProcessOnHit (GameObject target)
		{
			foreach (var aura in m_listOnHit) {
				// Needs a CMonster component on the target. Queued Kill, Slow and Stun auras go
				// only to the monster that was hit.
				target.GetComponent<CMonster> ().GetAura (aura);
			}

			// A monster aura goes only to the hit target. A friend aura spreads to every friend
			// within skill range of the target.
			if (m_onHit.m_type != AURA_TYPE.AURA_NONE && m_onHit.m_targetType == TARGET_TYPE.TYPE_MONSTER) {
				target.GetComponent<CMonster> ().GetAura (m_onHit);
			} else if (m_onHit.m_targetType == TARGET_TYPE.TYPE_FRIEND) {
				List<GameObject> objs = new List<GameObject> ();
				m_gm.GetFriendInRadius (target.transform.position, m_fSkillRange, ref objs);
				foreach (var obj in objs) {
					obj.GetComponent<CFriend> ().GetAura (m_onHit);
				}
			}
		}


		public void ProcessOnHit (GameObject target, List<CAura> listOnHit)
		{
			// This variant takes its on-hit list from the caller, and a null list goes straight to
			// the shared m_onHit handling. It leaves m_listOnHit untouched.
			if (listOnHit != null) {
				foreach (var aura in listOnHit) {
					target.GetComponent<CMonster> ().GetAura (aura);
				}
			}

			if (m_onHit.m_type != AURA_TYPE.AURA_NONE && m_onHit.m_targetType == TARGET_TYPE.TYPE_MONSTER) {
				target.GetComponent<CMonster> ().GetAura (m_onHit);
			} else if (m_onHit.m_targetType == TARGET_TYPE.TYPE_FRIEND) {
				List<GameObject> objs = new List<GameObject> ();
				m_gm.GetFriendInRadius (target.transform.position, m_fSkillRange, ref objs);
				foreach (var obj in objs) {
					obj.GetComponent<CFriend> ().GetAura (m_onHit);
				}
			}
		}

		public void UseSkill (GameObject target)
		{
			// The effect spawns at the owner's position, raised by the prefab's own y offset. It
			// turns 180 degrees about the up axis when the target lies to the right of the owner.
			if (m_activeEffect != null) {
				GameObject newOne = GameObject.Instantiate (m_activeEffect, m_owner.transform.position, m_activeEffect.transform.rotation) as GameObject;
				Vector3 vPos = new Vector3 (m_owner.transform.position.x, m_owner.transform.position.y + m_activeEffect.transform.position.y, m_owner.transform.position.z);
				newOne.transform.position = vPos;
				if (target.transform.position.x > m_owner.transform.position.x) {
					newOne.transform.rotation = Quaternion.AngleAxis (-180.0f, Vector3.up);
				}
			}
			// Chances are rolled before the coroutine starts, and the coroutine consumes what they
			// queue after fHitDelta. A skill type that is neither instant nor projectile still
			// rolls and plays the sound but starts no hit.
			ProcessChance ();
			PlayActiveSound ();

			switch (m_skillType) {
			case SKILL_TYPE.SKILL_INSTANT:
				m_gm.StartCoroutine (ProcessInstant (target));
				break;
			case SKILL_TYPE.SKILL_PROJ:
				// A homing bullet keeps the target object. Every other projectile type aims at
				// where the target stands at this moment.
				if (m_projType == PROJ_TYPE.PROJ_HOMING) 
					m_gm.StartCoroutine (ProcessProjectile (target));
				else
					m_gm.StartCoroutine (ProcessProjectile (target.transform.position));
				break;
			}
		}

		public bool UseSkill (Vector3 vTargetPos)
		{
			// Point-targeted use always spawns a projectile, whatever m_skillType is, shows no
			// active effect, and tells the caller whether any chance fired.
			PlayActiveSound ();
			bool ret = ProcessChance ();
			m_gm.StartCoroutine (ProcessProjectile (vTargetPos));

			return ret;
		}


		public void PostProcess ()
		{
			// Sets the cooldown from the moment of the call, with the fire-rate bonus in force then
			// (perks, the pixie, auras). The caller runs this after a use, and CanUse stays false
			// until the time passes.
			m_fRealRate = m_fFireRate - m_fFireRate * m_fBonusFireRate;
			// Example: a fire rate of 2 with a 0.25 bonus, called at level time 30, makes the
			// skill ready after 31.5.
			m_fUsableTime = Time.timeSinceLevelLoad + m_fRealRate;
		}

		public void ResetCoolTime (float fAddTime)
		{
			// A negative value brings the ready time forward.
			m_fUsableTime += fAddTime;
		}

		public void ShowHitEffect (GameObject target)
		{
			// Without its own effect, the skill uses the game manager's generic effect: the
			// physical one for Physical attacks and the magic one for every other attack type.
			if (m_effect != null) {
				GameObject.Instantiate (m_effect, target.transform.position, m_owner.transform.rotation);
			} else {
				if (m_attackType == ATTACK_TYPE.Physical) 
					GameObject.Instantiate (m_gm.PhysicEffect, target.transform.position, m_owner.transform.rotation);
				else
					GameObject.Instantiate (m_gm.MagicEffect, target.transform.position, m_owner.transform.rotation);
			}
		}

		// Single target
		public IEnumerator ProcessInstant (GameObject target)
		{
			yield return new WaitForSeconds (fHitDelta);

			// Both objects are checked after the wait because either may have been destroyed
			// during it, and Unity objects test false once destroyed.
			if (target && m_owner) {
				bool bIsMiss = false;
				// The miss roll comes before PreProcChance. On a miss, or if the target is gone,
				// the queued procs stay in both lists for the next use.
				if (m_fMissProb > 0.0f && Random.Range (0.0f, 1.0f) <= m_fMissProb) {
					bIsMiss = true;
				}

				if (!bIsMiss) {
					int nDmg = m_nDmg;
					float fHitRange = m_fHitRadius;
					ATTACK_TYPE attackType = m_attackType;
					PROJ_TYPE projType = m_projType;

					PreProcChance (ref fHitRange, ref attackType, ref projType);
					// A roll at or below m_fCriticalRate doubles the damage, so 0.2 gives about
					// one crit in five, and 0 skips the roll.
					if (m_fCriticalRate > 0.0f && m_fCriticalRate >= Random.Range (0.0f, 1.0f)) {

						nDmg *= 2;
					}
					// Hit effects, on-hit auras and sound follow only when ApplyDmg returns true.
					// Otherwise m_listOnHit is kept for a later use.
					if (target.GetComponent<CMonster> ().ApplyDmg (nDmg, attackType)) {
						ProcessOnHit (target);
						ShowHitEffect (target);
						PlayHitSound ();
						m_listOnHit.Clear ();
					}
				}
			}
		}

		// Apply projectile to the target.
		public void ProcessProjHit (GameObject target, List<CAura> listOnHit)
		{
			// Unlike ProcessInstant, this has no delay, no PreProcChance and no hit effect. It
			// uses the skill's base m_attackType and the caller's aura list.
			if (target && m_owner) {
				bool bIsMiss = false;
				if (m_fMissProb > 0.0f && Random.Range (0.0f, 1.0f) <= m_fMissProb) {
					bIsMiss = true;
				}

				if (!bIsMiss) {
					int nDmg = m_nDmg;
					if (m_fCriticalRate > 0.0f && m_fCriticalRate >= Random.Range (0.0f, 1.0f)) {
						nDmg *= 2;
					}
					if (target.GetComponent<CMonster> ().ApplyDmg (nDmg, m_attackType)) {
						ProcessOnHit (target, listOnHit);
						PlayHitSound ();
					}
				}
			}
		}

		// Homing projectile
		IEnumerator ProcessProjectile (GameObject target)
		{
			yield return new WaitForSeconds (fHitDelta);

			// An owner destroyed during the delay fires nothing, as in ProcessInstant.
			if (!m_owner)
				yield break;

			// The bullet gets the unscaled m_nDmg, and no crit roll happens here.
			float fHitRange = m_fHitRadius;
			ATTACK_TYPE attackType = m_attackType;
			PROJ_TYPE projType = m_projType;

			PreProcChance (ref fHitRange, ref attackType, ref projType);

			GameObject temp = (GameObject)GameObject.Instantiate (m_bullet, m_owner.transform.position, m_owner.transform.rotation);
			CBullet bullet = temp.GetComponent<CBullet> ();

			bullet.SetSkill (this);
			bullet.SetupPos (m_owner.transform.position, target);

			// Any positive radius, whether configured or forced to 20 by Explode, makes the hit
			// explosive. Zero or less keeps the configured hit type.
			if (fHitRange > 0.0f) {
				bullet.SetType (projType, PROJ_HIT_TYPE.Explosive, m_projHitEffect, attackType, m_skillType2, fHitRange);
			} else {
				bullet.SetType (projType, m_projHitType, m_projHitEffect, attackType, m_skillType2, fHitRange);
			}
			if (m_listOnHit.Count > 0) {
				bullet.SetOnHit (m_listOnHit);
			}

			// The modifier is a fraction added on top, so 0.5 makes the bullet 1.5 times its
			// prefab speed.
			if (m_fBulletSpeedMod > 0.0f) {
				bullet.m_speed = bullet.m_speed + bullet.m_speed * m_fBulletSpeedMod;
			}

			m_listOnHit.Clear ();
			bullet.m_nDmg = m_nDmg;
		}

		// Cross-lined projectile
		IEnumerator ProcessProjectile (Vector3 vTargetPos)
		{
			yield return new WaitForSeconds (fHitDelta);

			// An owner destroyed during the delay fires nothing, as in ProcessInstant.
			if (!m_owner)
				yield break;

			// Same steps as the homing version, but aimed at a fixed point captured when the skill
			// was used.
			float fHitRange = m_fHitRadius;
			ATTACK_TYPE attackType = m_attackType;
			PROJ_TYPE projType = m_projType;
			PreProcChance (ref fHitRange, ref attackType, ref projType);

			GameObject temp = (GameObject)GameObject.Instantiate (m_bullet, m_owner.transform.position, m_owner.transform.rotation);
			CBullet bullet = temp.GetComponent<CBullet> ();

			bullet.SetSkill (this);
			bullet.SetupPos (m_owner.transform.position, vTargetPos);

			if (fHitRange > 0.0f) {
				bullet.SetType (projType, PROJ_HIT_TYPE.Explosive, m_projHitEffect, attackType, m_skillType2, fHitRange);
			} else {
				bullet.SetType (projType, m_projHitType, m_projHitEffect, attackType, m_skillType2, fHitRange);
			}
			bullet.m_nDmg = m_nDmg;

			if (m_fBulletSpeedMod > 0.0f) {
				bullet.m_speed = bullet.m_speed + bullet.m_speed * m_fBulletSpeedMod;
			}

			if (m_listOnHit.Count > 0) {
				bullet.SetOnHit (m_listOnHit);
			}
			m_listOnHit.Clear ();
		}

		public void ProcessWide (Vector3 vPos)
		{
			// Runs the full UseSkill once for each object found around vPos, so each one gets its
			// own active effect, chance roll, sound and hit coroutine. Friend-targeted skills
			// gather friends, and the others gather monsters filtered by m_skillType2.
			List<GameObject> objs = new List<GameObject> ();
			if (m_targetType == TARGET_TYPE.TYPE_FRIEND) {
				m_gm.GetFriendInRadius (vPos, m_fSkillRange, ref objs);
			} else {
				m_gm.GetMonsterInRadius (vPos, m_fSkillRange, m_skillType2, ref objs);
			}

			foreach (var obj in objs) {
				UseSkill (obj);
			}
		}

		public void ProcessWideBullet (Vector3 vPos, List<CAura> listOnHit, float fRadius)
		{
			List<GameObject> objs = new List<GameObject> ();
			// Every monster within fRadius takes ProcessProjHit with the same list. A friend aura
			// then spreads over m_fSkillRange, and one extra hit sound plays besides those from
			// the individual hits.
			m_gm.GetMonsterInRadius (vPos, fRadius, m_skillType2, ref objs);

			foreach (var obj in objs) {
				ProcessProjHit (obj, listOnHit);
			}

			if (m_onHit.m_targetType == TARGET_TYPE.TYPE_FRIEND) {
				objs.Clear ();
				m_gm.GetFriendInRadius (vPos, m_fSkillRange, ref objs);
				foreach (var obj in objs) {
					obj.GetComponent<CFriend> ().GetAura (m_onHit);
				}
			}

			PlayHitSound ();
		}

		public void PlayHitSound ()
		{
			// Needs the SoundObj itself to be assigned; SoundObj.Play then skips a null clip.
			m_hitSound.Play ();
		}

		public void PlayActiveSound ()
		{
			m_ActiveSound.Play ();
		}
	}
}
