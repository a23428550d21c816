/*
 * Runs one placed friendly unit: it spawns its animated body and a cooldown widget, applies the
 * owner's perks to its normal and active skills, then fires automatically at monsters within range
 * each frame. Init must run after Awake and before the first Update, because it links the skills
 * to the game manager and selects the current skill. SetDeployMode switches between placement,
 * standing and combat; placement counts trigger overlaps so IsCollide can report an invalid spot.
 * Timed auras from other units raise the normal skill's stats in GetAura, and ProcessAura takes
 * the same amounts back when each aura expires.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CommonSkill;
using DataModels;
using SmoothMoves;

public class CFriend : MonoBehaviour
{
	/// <summary>
	/// Animation component on the spawned child body; m_state drives it and PlayAnim forwards clip
	/// names to it.
	/// </summary>
	BoneAnimation m_boneAnimation;

	GameObject m_child;
	GameObject m_target;
	CGameManager m_gm;
	Defines.CState m_state;
	/// <summary>
	/// Center of the child's SphereCollider, taken in Awake; GetCenter adds it to the root
	/// position.
	/// </summary>
	Vector3 m_vOffset;
	public bool bPause = false;
	public GameObject Range;
	public tk2dSprite ReadyAura;

	public GameObject m_animation;
  
	/// <summary>
	/// 버프 혹은 스킬 같은 액션 타입(스킬 사용 대기등)
	/// </summary>
	public Defines.ACTIVATION_TYPE m_aType;

	public Defines.AIM_MODE m_aimMode;

	public Defines.TARGETTING_TYPE m_targetingType;
	public float m_fPickRadius;
	public bool m_bShowRadius = true;
	public float m_fSenseRange = 50;
	public bool m_bStealthFinder;
    
	public float m_fBonusExpRate = 0;
	public float m_fBonusGoldRate = 0;
	bool m_bStunImmune;
    
	/// <summary>
	/// 현제 친구의 레벨
	/// </summary>
	public int m_nLv;
	public int m_nID;
    
	/// <summary>
	/// Candidate list refilled by UpdateTarget on every retarget; RemoveDead also takes dead
	/// monsters out of it.
	/// </summary>
	List<GameObject> m_targets = new List<GameObject>();
    
	// ---------- skill information -----------
	public CommonSkill.CSkill m_normalSkill;
	public CommonSkill.CSkill m_activeSkill;
	/// <summary>
	/// Skill used by automatic firing and targeting. Init sets it to the normal skill, and
	/// ATYPE_SWITCH flips it between the two.
	/// </summary>
	public CommonSkill.CSkill m_curSkill;

	/// <summary>
	/// Copies of received auras, each holding an absolute end time in m_fDuration rather than a
	/// length.
	/// </summary>
	List<CAura> m_liveAura= new List<CAura>();
	
	private float m_fASpeedMod = 1;

	GameObject cooldownObj;
	CooldownObj Cooldown;

	public PLAY_MODE mode = PLAY_MODE.DEPLOY_MODE;

	/// <summary>
	/// Number of ROAD or FRIEND triggers overlapping this unit during placement; IsCollide is true
	/// while it is above zero.
	/// </summary>
	int nColCount;
	BoxCollider collider;
	Color red = new Color(0.9f, 0, 0, 0.8f);
	public CFriend()
	{
	}
	
	void Awake()
	{
		m_state = new Defines.CState();

		// The body is a separate instance parented to this object, so flipping or rescaling it
		// leaves the root transform and its colliders untouched.
		m_child = (GameObject)Instantiate(m_animation, transform.position, transform.rotation);
		m_child.transform.parent = transform;
		m_child.transform.localScale = new Vector3(1, 1, 1);
		m_boneAnimation = m_child.GetComponent<BoneAnimation>();
		m_state.Init(m_boneAnimation);
		m_state.SetState(Defines.STATE.Standing);

		Transform pBody = m_child.GetComponent<BoneAnimation>().GetBoneTransform("Body");
		// Pick radius and center offset come from the child's SphereCollider, so the animation
		// prefab must carry one.
		m_vOffset = m_child.GetComponent<SphereCollider>().center;
		m_fPickRadius = m_child.GetComponent<SphereCollider>().radius;
		collider = GetComponent<BoxCollider>();

		GameObject panel = GameObject.Find("Panel");
		GameObject pre = (GameObject)Resources.Load("Prefab/UI/cooldownObj", typeof(GameObject));
		// The cooldown widget is a child of the scene object named "Panel" and stays hidden until
		// the active skill is cooling down.
		cooldownObj = NGUITools.AddChild(panel, pre);
		Cooldown = cooldownObj.GetComponent<CooldownObj>();
		Cooldown.Init();
		cooldownObj.transform.position = new Vector3(transform.position.x, transform.position.y + 10, transform.position.z);
		cooldownObj.SetActive(false);
	}

	public void GainPerk()
	{
		// Applies each perk this character has obtained, as listed in the profile under m_nID.
		// bPixie is false, so no chance effect added here is marked as coming from a pixie.
		foreach(int id in Defines.MyProfile.user.charData[m_nID].obtainPerkList)
		{
			PerkData pd = new PerkData();
			Defines.MyProfile.perkInfo.TryGetValue(id, out pd);
			GetPerkAbility(pd.effect, false);
		}
	}
	public void GainPerk(int nPerkID)
	{
		PerkData pd = new PerkData();
		Defines.MyProfile.perkInfo.TryGetValue(nPerkID, out pd);
		GetPerkAbility(pd.effect, false);
	}
	/// <summary>
	/// Order matters here: both skills get the manager first, perks then change the skills' fields,
	/// and only after that is each skill initialised with this unit and level.
	/// </summary>
	public void Init(CGameManager mng,int nLv)
	{
		m_nLv = nLv;
		m_activeSkill.SetGM(mng);
		m_normalSkill.SetGM(mng);
		m_gm = mng;
		GainPerk();
		m_normalSkill.Init(this, nLv);
		m_activeSkill.Init(this, nLv);
		m_curSkill = m_normalSkill;
		if (Range)
		{
			// The range marker is scaled to the diameter, so a skill range of 3 gives a local
			// scale of (6, 6, 1). It reads the range after perks and Init, so AddRange perks are
			// included.
			Range.transform.localScale = new Vector3(m_normalSkill.m_fSkillRange * 2, m_normalSkill.m_fSkillRange * 2, 1);
		}
	}
	public void Pause()
	{
		bPause = true;
	}
	public void Resume(float duration)
	{
		// The cooldown widget is shown only while the active skill cannot be used, so the pause
		// length is handed to ResetCoolTime only when a cooldown was running.
		bPause = false;
		if (cooldownObj.activeInHierarchy)
			m_activeSkill.ResetCoolTime(duration);
	}
	/// <summary>
	/// Applies one perk effect to the skill or skills named by effect.target, or to this unit's own
	/// fields. Damage, range, radius and rate effects add up, so the same perk applied twice
	/// doubles its value. Type conversions and projectile changes overwrite the old value, so the
	/// last one applied wins.
	/// </summary>
	public void GetPerkAbility(DataModels.PerkEffect effect, bool bPixie)
	{
		CommonSkill.CSkill pSkill = null;
		// For Both, pSkill is the normal skill, and each case adds the active skill itself where
		// it supports Both.
		if (effect.target == ABILITY_TARGET.ActiveSkill)
		{
			pSkill = m_activeSkill;
		}
		else if (effect.target == ABILITY_TARGET.NormalSkill)
		{
			pSkill = m_normalSkill;
		}
		else if (effect.target == ABILITY_TARGET.Both)
		{
			pSkill = m_normalSkill;
		}

		switch (effect.effect)
		{
		case ABILITY_TYPE.AddCCTime:
			// A duration modifier, separate from AddSlow, which adds to m_fDuration
			// directly.
			pSkill.m_onHit.AddDurationMod(effect.effectValue);
			if (effect.target == ABILITY_TARGET.Both)
			{
				m_activeSkill.m_onHit.AddDurationMod(effect.effectValue);
			}
			break;
		case ABILITY_TYPE.AddExplosion:
			// Only projectile skills become explosive; for any other skill type this perk has no
			// effect.
			if (pSkill.m_skillType == SKILL_TYPE.SKILL_PROJ)
			{
				pSkill.m_projHitType = PROJ_HIT_TYPE.Explosive;
				pSkill.m_fHitRadius += effect.effectValue;
			}
			break;
		case ABILITY_TYPE.AddExpRange:
			{
				// Adds to the same m_fHitRadius that AddExplosion enlarges.
				pSkill.m_fHitRadius += effect.effectValue;
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_fHitRadius += effect.effectValue;
				}
				break;
			}
		case ABILITY_TYPE.AddMiss:
            {
				pSkill.SetMiss(effect.effectValue);
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.SetMiss(effect.effectValue);
				}
				break;
			}
		case ABILITY_TYPE.AddRange:
            {
	            pSkill.m_fSkillRange += effect.effectValue;
				if (effect.target == ABILITY_TARGET.Both)
                {
	                m_activeSkill.m_fSkillRange += effect.effectValue;
                }
                break;
            }
		case ABILITY_TYPE.AddSlow:
            {
	            pSkill.m_onHit.m_targetType = TARGET_TYPE.TYPE_MONSTER;
	            pSkill.m_onHit.m_type = AURA_TYPE.AURA_SLOW;
				pSkill.m_onHit.m_fValue1 += effect.effectValue;  // decrease speed
				pSkill.m_onHit.m_fDuration += effect.duration;  //slow duration seoncd
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_onHit.m_targetType = TARGET_TYPE.TYPE_MONSTER;
					m_activeSkill.m_onHit.m_type =AURA_TYPE.AURA_SLOW;
					m_activeSkill.m_onHit.m_fValue1 += effect.effectValue;  // decrease speed
					m_activeSkill.m_onHit.m_fDuration += effect.duration;  //slow duration seoncd
				}
				break;
			}
		case ABILITY_TYPE.AddStun:
            {
	            pSkill.m_onHit.m_targetType = TARGET_TYPE.TYPE_MONSTER;
                pSkill.m_onHit.m_type = AURA_TYPE.AURA_STUN;
				pSkill.m_onHit.m_fDuration += effect.duration;  //stun seconds
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_onHit.m_targetType = TARGET_TYPE.TYPE_MONSTER;
					m_activeSkill.m_onHit.m_type = AURA_TYPE.AURA_STUN;
					m_activeSkill.m_onHit.m_fDuration += effect.duration;  //stun seconds
				}
                break;
            }
		case ABILITY_TYPE.ExpUp:
            {
				// Bonus rates belong to the unit, not to a skill, so effect.target plays no part
				// here or in GoldUp.
				m_fBonusExpRate += effect.effectValue;
                break;
			}
		case ABILITY_TYPE.FDmgConvrt:
			{
				pSkill.m_attackType = ATTACK_TYPE.Fixed;
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_attackType = ATTACK_TYPE.Fixed;
				}
				break;
			}
		case ABILITY_TYPE.FDmgUpAdd:
			{
				// FDmgUpAdd, PDmgAdd and MDmgUpAdd all add the value, truncated to an int, to the
				// same m_nDmg; for example, 7.9 adds 7.
				pSkill.m_nDmg += (int)effect.effectValue;
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_nDmg += (int)effect.effectValue;
				}
				break;
			}
		case ABILITY_TYPE.GoldUp:
			{
				m_fBonusGoldRate += effect.effectValue;
				break;
			}
		case ABILITY_TYPE.MDmgConvrt:
			{
				pSkill.m_attackType = ATTACK_TYPE.Magical;
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_attackType = ATTACK_TYPE.Magical;
				}
				break;
			}
		case ABILITY_TYPE.PDmgAdd:
			{
				pSkill.m_nDmg += (int)effect.effectValue;
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_nDmg += (int)effect.effectValue;
				}
				break;
			}
		case ABILITY_TYPE.Cooldown:
			{
				pSkill.m_fBonusFireRate += effect.effectValue;
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_fBonusFireRate += effect.effectValue;
				}
				break;
			}
		case ABILITY_TYPE.MDmgUpAdd:
			{
				pSkill.m_nDmg += (int)effect.effectValue;
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_nDmg += (int)effect.effectValue;
				}
				break;
			}
		case ABILITY_TYPE.PDmgConvrt:
			{
				pSkill.m_attackType = ATTACK_TYPE.Physical;
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_attackType = ATTACK_TYPE.Physical;
				}
				break;
			}
        case ABILITY_TYPE.ShowStealth :
                {
					// A value above 0.01 widens the sense range, so 10 raises the default of 50 to
					// 60. A value of 0.01 or less turns on stealth detection instead.
					if(effect.effectValue > 0.01f)
						m_fSenseRange += effect.effectValue;
					else
						m_bStealthFinder = true;
                    break;
                }

		case ABILITY_TYPE.ChangeToPierce:
			{
				pSkill.m_projType = PROJ_TYPE.PROJ_PIERCE;
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_projType = PROJ_TYPE.PROJ_PIERCE;
				}
				break;
			}
		case ABILITY_TYPE.ChangeToHoming:
			{
				pSkill.m_projType = PROJ_TYPE.PROJ_HOMING;
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_projType = PROJ_TYPE.PROJ_HOMING;
				}
				break;
			}
		case ABILITY_TYPE.ChangeToCurved:
			{
				pSkill.m_projType = PROJ_TYPE.PROJ_CURVED;
				if (effect.target == ABILITY_TARGET.Both)
				{
					m_activeSkill.m_projType = PROJ_TYPE.PROJ_CURVED;
				}
				break;
			}
		case ABILITY_TYPE.ChangeBulletSpeed:
			{
				// This case and those below it change only pSkill, so Both affects only the normal
				// skill here.
				pSkill.m_fBulletSpeedMod += effect.effectValue;
				break;
			}
		case ABILITY_TYPE.AddChanceCritical:
			{
				pSkill.m_fCriticalRate += effect.effectValue;
               
				break;
			}
		case ABILITY_TYPE.AddChanceExplosion:
			{
				// Each chance perk appends a new entry, so the same perk applied twice gives two
				// separate 20% rolls instead of one 40% roll.
				CommonSkill.CChanceEffect pEffect = new CommonSkill.CChanceEffect();
				pEffect.type = CHANCE_TYPE.Chance_Explode;
				pEffect.fChance = effect.effectValue;
				pEffect.byPixie = bPixie;
				pSkill.m_listChance.Add(pEffect);
				break;
			}
		case ABILITY_TYPE.AddChanceChgProjType:
			{
				CommonSkill.CChanceEffect pEffect = new CommonSkill.CChanceEffect();
				pEffect.type = CHANCE_TYPE.Chance_Pierce;
				pEffect.fChance = effect.effectValue;
				pEffect.byPixie = bPixie;
				pSkill.m_listChance.Add(pEffect);
				break;
			}
		case ABILITY_TYPE.AddChanceStun:
			{
				CommonSkill.CChanceEffect pEffect = new CommonSkill.CChanceEffect();
				pEffect.type = CHANCE_TYPE.Chance_Stun;
				pEffect.fChance = effect.effectValue;
				pEffect.byPixie = bPixie;
				pSkill.m_listChance.Add(pEffect);
				break;
			}
		case ABILITY_TYPE.AddChanceSlow:
			{
				CommonSkill.CChanceEffect pEffect = new CommonSkill.CChanceEffect();
				pEffect.type = CHANCE_TYPE.Chance_Slow;
				pEffect.fChance = effect.effectValue;
				pEffect.byPixie = bPixie;
				pSkill.m_listChance.Add(pEffect);
				break;
			}
		case ABILITY_TYPE.AddChanceKill:
			{
				CommonSkill.CChanceEffect pEffect = new CommonSkill.CChanceEffect();
				pEffect.type = CHANCE_TYPE.Chance_Kill;
				pEffect.fChance = effect.effectValue;
				pEffect.byPixie = bPixie;
				pSkill.m_listChance.Add(pEffect);
				break;
			}
		case ABILITY_TYPE.AddFireRateAura:
			{
				CommonSkill.CChanceEffect pEffect = new CommonSkill.CChanceEffect();
				// Aura perks are stored as chance effects with fChance fixed at 1, and the
				// strength goes in fValue.
				pEffect.type = CommonSkill.CHANCE_TYPE.Aura_FireRate;
				pEffect.fValue = effect.effectValue;
				pEffect.fChance = 1;
				pEffect.byPixie = bPixie;
				pSkill.m_listChance.Add(pEffect);
				break;
			}
        case ABILITY_TYPE.AddAtkAura:
            {
                CommonSkill.CChanceEffect pEffect = new CommonSkill.CChanceEffect();
                pEffect.type =  CommonSkill.CHANCE_TYPE.Aura_DmgNRate;
                pEffect.fValue = effect.effectValue;
                pEffect.fChance = 1;
                pEffect.byPixie = bPixie;
		        pSkill.m_listChance.Add(pEffect);
                break;
            }
        case ABILITY_TYPE.ChangeFirstTarget:
		{
			// Targeting perks replace the unit's targeting mode. If several apply, the last one
			// wins.
			m_targetingType = Defines.TARGETTING_TYPE.FIRST_TARGET;
			break;
		}
        case ABILITY_TYPE.ChangeWeakTarget:
		{
			m_targetingType = Defines.TARGETTING_TYPE.WEAKEST_TARGET;
			break;
		}
        case ABILITY_TYPE.ChangeStrongTarget:
		{
			m_targetingType = Defines.TARGETTING_TYPE.STRONGEST_TARGET;
			break;
		}
        case ABILITY_TYPE.ChangeRandomTarget:
		{
			m_targetingType = Defines.TARGETTING_TYPE.RANDOM_TARGET;
			break;
		}
        default:
			break;
		} 
		pSkill = null;
	}
	void OnDestroy()
	{
		// Cleanup of the child body, the cooldown widget, both skills and the aura list. The
		// skills' OnDestroy runs before their references are cleared.
		m_targets.Clear();
		m_boneAnimation = null;
		Destroy(m_child);
		Cooldown = null;
		Destroy(cooldownObj);
		Destroy(gameObject);
		m_child = null;
		m_target = null;
		m_gm = null;
		m_state = null;
		Range = null;
		m_animation = null;
		m_normalSkill.OnDestroy();
		m_activeSkill.OnDestroy();
		m_normalSkill = null;
		m_activeSkill = null;
		m_curSkill = null;
        m_liveAura.Clear();
	}
	public void SetDeployMode(PLAY_MODE newMode)
	{
		mode = newMode;

		switch (mode)
		{
			case PLAY_MODE.DEPLOY_MODE:
				// Placement freezes the animation and shows the range marker so the player can see
				// coverage before confirming.
				m_boneAnimation.Stop();
				// The placement collider is turned on in DEPLOY_MODE so overlap with roads and other
				// units can be detected.
				if (collider)
					collider.enabled = true;
				if (Range != null)
				{
					this.Range.SetActive(true);
				}
				break;
			case PLAY_MODE.STAND_MODE:
				// The ready glow is hidden in STAND_MODE, since Update stops refreshing it there.
				this.ReadyAura.gameObject.SetActive(false);
				if (Range != null)
				{
					Range.SetActive(false);
				}
				m_boneAnimation.Play();
				break;
			case PLAY_MODE.GAME_MODE:
				m_boneAnimation.Play();
				if (Range != null)
				{
					Range.SetActive(false);
				}
				break;
		}
	}
	/// <summary>
	/// Read during placement to decide whether the current spot overlaps a road or another friend.
	/// </summary>
	public bool IsCollide()
	{
		if (nColCount > 0)
			return true;
		return false;
	}
	public void ResetChildScale(Vector3 scale)
	{
		if (m_child)
		{
			// Scales only the animated body, leaving the root and its colliders unchanged.
			m_child.transform.localScale = scale;	
			
		}
		else
		{
			Debug.LogError("dont have child!");
		}
	}
	// Update is called once per frame
	void Update()
	{
		// In STAND_MODE no cooldown display, state update or firing runs.
		if (mode == PLAY_MODE.STAND_MODE) return;
		if (bPause)
		{
			cooldownObj.transform.position = new Vector3(transform.position.x, transform.position.y + 10, transform.position.z);
			return;
		}

		if (!m_activeSkill.CanUse())
		{
			if (this.ReadyAura.gameObject.activeSelf)
			{
				this.ReadyAura.gameObject.SetActive(false);	
			}
			if (cooldownObj.activeSelf == false)
				cooldownObj.SetActive(true);
			Cooldown.UpdateDisplay(m_activeSkill.GetCoolRate());
		}
		else
		{
			if (this.ReadyAura.gameObject.activeSelf == false)
			{
				this.ReadyAura.gameObject.SetActive(true);	
			}

			Color color = Color.white;
			// PingPong(Time.time, 0.5) swings between 0 and 0.5, so alpha pulses between 0.5 and
			// 1.0; at t = 0.7 it is 0.5 + 0.3 = 0.8.
			color.a = 0.5f + Mathf.PingPong(Time.time, 0.5f);
			ReadyAura.color = color;
			if (cooldownObj.activeSelf)
				cooldownObj.SetActive(false);
		}
		// State and aura updates also run in DEPLOY_MODE; only firing is limited to GAME_MODE.
		m_state.Update();
		ProcessAura();
		// Automatic firing only happens in GAME_MODE.
		if (mode != PLAY_MODE.GAME_MODE)
		{
			return;
		}

		if (m_aimMode == Defines.AIM_MODE.AIM_AUTO)
		{
			UpdateShoot();
		}
	}


	public void MovePos(Vector3 pos)
	{
		gameObject.transform.position = pos;
	}
	public Vector3 GetCenter()
	{
		return transform.position + m_vOffset;
	}
	public void PlayAnim(string str)
	{
		m_boneAnimation.Play(str);
	}
	void UpdateShoot()
	{
		if (m_curSkill.CanUse())
		{
			// Distance is measured from the root position to the target's position. A new target
			// is picked on this frame and fired at no earlier than the next frame.
			if(m_target == null || (m_target.transform.position - transform.position).magnitude > m_curSkill.m_fSkillRange)
			{
				UpdateTarget();
			}
			//찾았다면 공격 
			else if(m_state.GetState() != Defines.STATE.SAttaking)
			{
				UseNormalSkill();
			}
		}
	}
	public void RemoveDead(GameObject dead)
	{
		if (dead == m_target)
		{
			m_target = null;
		}
		m_targets.Remove(dead);
	}
	void UpdateTarget()
	{
		Vector3 vPos = transform.position;
		m_targets.Clear();
		// Candidates are gathered within the current skill's range, so switching skills changes
		// how far the unit looks.
		m_gm.GetMonsterInRadius(vPos, m_curSkill.m_fSkillRange, m_curSkill.m_skillType2, ref m_targets, true);

		switch (m_targetingType)
		{
			case Defines.TARGETTING_TYPE.FIRST_TARGET:
				// The first entry becomes the target when it is alive; a destroyed first entry is
				// removed and the loop ends, leaving the target unset until the next retarget.
				foreach (GameObject v in m_targets)
				{
					if (v)
					{
						m_target = v;
						break;
                        
					}
					else
					{
						m_targets.Remove(v);
						break;
					}
				}
				break;

			case Defines.TARGETTING_TYPE.RANDOM_TARGET:
				// With no candidates, the method returns early and m_target keeps its previous
				// value.
				if (m_targets.Count == 0)
					return;
				while (true)
				{
					int nIndex = UnityEngine.Random.Range(0, m_targets.Count);
					m_target = m_targets[nIndex];
					break;
				}
				break;
			case Defines.TARGETTING_TYPE.STRONGEST_TARGET:
				if (m_targets.Count == 0)
					return;
				GameObject strongest = m_targets[0];
				// The comparison is strict, so ties keep the earliest entry: current HPs of 30, 50
				// and 50 select the second monster.
				int nMaxHp = m_targets[0].GetComponent<CMonster>().m_nCurHp;
				foreach (GameObject v in m_targets)
				{
					if (strongest && nMaxHp < v.GetComponent<CMonster>().m_nCurHp)
					{
						strongest = v;
						nMaxHp = v.GetComponent<CMonster>().m_nCurHp;
					}
				}
				m_target = strongest;
				break;
			case Defines.TARGETTING_TYPE.WEAKEST_TARGET:
				if (m_targets.Count == 0)
					return;
				GameObject weakest = m_targets[0];
				// This is the mirror of STRONGEST_TARGET with a strict less-than, so the earliest
				// of equally weak monsters is chosen.
				int nMinHp = m_targets[0].GetComponent<CMonster>().m_nCurHp;
				foreach (GameObject v in m_targets)
				{
					if (weakest && nMinHp > v.GetComponent<CMonster>().m_nCurHp)
					{
						weakest = v;
						nMinHp = v.GetComponent<CMonster>().m_nCurHp;
					}
				}
				m_target = weakest;
				break;
		}
	}

	/// <summary>
	/// Handles a tap on the unit. The return value tells the caller whether the tap did something
	/// or, for ATYPE_USE_TARGET, whether the active skill is ready for the caller to aim.
	/// </summary>
	public bool OnTouchMe()
	{
		bool success = false;
		switch (m_aType)
		{
			case Defines.ACTIVATION_TYPE.ATYPE_USE:
				success = UseActiveSkill();
				break;
			case Defines.ACTIVATION_TYPE.ATYPE_USE_TARGET:
				if (m_activeSkill.CanUse())
				{
					return true;
				}

				return false;
			case Defines.ACTIVATION_TYPE.ATYPE_SWITCH:
				// The target is cleared before switching, so UpdateTarget searches again with the
				// new skill's range and type.
				m_target = null;
				if (m_curSkill == m_normalSkill)
				{
					m_curSkill = m_activeSkill;
				}
				else
				{
					m_curSkill = m_normalSkill;
				}
				UpdateTarget();
				return true;
			case Defines.ACTIVATION_TYPE.ATYPE_TOGGLE:
				// A toggle tap does nothing and returns false.
				break;
		}

		return success;
	}

	/// <summary>
	/// Fires the active skill at a given position, for active skills that are aimed by touch.
	/// </summary>
	public bool UseActiveSkill(Vector3 vTargetPos)
	{
		if (m_activeSkill.CanUse())
		{
			m_activeSkill.UseSkill(vTargetPos);
			m_activeSkill.PostProcess();
			m_state.SetState(Defines.STATE.SAttaking);
			return true;
		}
		return false;
	}

	public bool UseActiveSkill()
	{
		if (m_activeSkill.CanUse())
		{
			// Explosive skills hit the area around the unit itself and need no target. A usable
			// skill is marked as used and returns true even when no target exists.
			if (m_activeSkill.m_skillAffectType == CommonSkill.SKILL_AFFECT_TYPE.Explosive)
			{
				m_activeSkill.ProcessWide(transform.position);
			}
			else if (m_target)
			{
				m_activeSkill.UseSkill(m_target);
                m_activeSkill.PostProcess();
				m_state.SetState(Defines.STATE.SAttaking);

				return true;
			}
            m_activeSkill.PostProcess();
			m_state.SetState(Defines.STATE.SAttaking);
			return true;
		}
		return false;
	}

	public void UseNormalSkill()
	{
		if (m_curSkill.CanUse() && m_target)
		{
			//피격방향 조절
			if ((m_target.transform.position - transform.position).x > 0)
			{
				m_child.transform.rotation = Quaternion.AngleAxis(-180, Vector3.up);
			}
			else
			{
				m_child.transform.rotation = Quaternion.identity;
			}
			if (m_curSkill.m_skillAffectType == CommonSkill.SKILL_AFFECT_TYPE.Explosive)
			{
				m_curSkill.ProcessWide(transform.position);	
			}
			else
			{
				m_curSkill.UseSkill(m_target);
			}

            m_curSkill.PostProcess();
			// idle 만 끝나면 바로 자동 스킬로 진행하도록.
			if (m_aType == Defines.ACTIVATION_TYPE.ATYPE_USE_TARGET
					&& m_curSkill == m_activeSkill)
			{
				m_state.SetState(Defines.STATE.SAttaking);	
				m_curSkill = m_normalSkill;
			}
			else if(m_aType == Defines.ACTIVATION_TYPE.ATYPE_SWITCH
					&& m_curSkill == m_activeSkill)
			{
				m_state.SetState(Defines.STATE.SAttaking);	

			}
			else
			{
				m_state.SetState(Defines.STATE.Attaking);	
			}
		}
        
	}

	/// <summary>
	/// Version of UseNormalSkill aimed at a position. It needs no target and fires even for
	/// explosive skills, always through UseSkill(vTargetPos).
	/// </summary>
	public bool UseNormalSkill(Vector3 vTargetPos)
	{
		if (m_curSkill.CanUse())
		{
			//피격방향 조절
			if ((vTargetPos - transform.position).x > 0)
			{
				m_child.transform.rotation = Quaternion.AngleAxis(-180, Vector3.up);
			}
			else
			{
				m_child.transform.rotation = Quaternion.identity;
			}
			m_curSkill.UseSkill(vTargetPos);
			
			m_curSkill.PostProcess();
			// idle 만 끝나면 바로 자동 스킬로 진행하도록.
			if (m_aType == Defines.ACTIVATION_TYPE.ATYPE_USE_TARGET
				&& m_curSkill == m_activeSkill)
			{
				m_state.SetState(Defines.STATE.SAttaking);
				m_curSkill = m_normalSkill;
			}
			else if (m_aType == Defines.ACTIVATION_TYPE.ATYPE_SWITCH
					&& m_curSkill == m_activeSkill)
			{
				m_state.SetState(Defines.STATE.SAttaking);

			}
			else
			{
				m_state.SetState(Defines.STATE.Attaking);
			}
			return true;
		}
		return false;
	}
    
	void OnDrawGizmos()
	{
		if (m_bShowRadius)
		{
			// Draws the pick radius in the editor so touch areas can be checked.
			Gizmos.DrawSphere(transform.position, m_fPickRadius);	
		}
	}
    
	public void GetAura(CAura aura)
	{
		// A copy of the aura is stored, so changing the source aura later does not alter this
		// unit's timer.
		CAura liveAura = new CAura();
		liveAura.Set(aura);
		liveAura.m_fDuration = Time.timeSinceLevelLoad + aura.GetDuration();	// set end time.
		m_liveAura.Add(liveAura);
        
		switch (liveAura.m_type)
		{
			case AURA_TYPE.AURA_ATK_DMGNRATE:
	            {
		            // The bonus is a fixed 0.2 fire rate and 12 damage, whatever the aura's own
		            // values. Two overlapping AURA_ATK_RATE auras give +0.4, and each is removed
		            // on its own.
		            m_normalSkill.m_fBonusFireRate += 0.2f;	// value ++;
		            m_normalSkill.m_nDmg += 12;				// value ++;
		            break;
	            }
			case AURA_TYPE.AURA_ATK_RATE:
            {
	            m_normalSkill.m_fBonusFireRate += 0.2f;	// value ++;
	            break;
            }
		}
	}
	void ProcessAura()
	{
		// The loop runs backwards so removing an expired aura does not shift entries that have not
		// been checked yet.
		for (int i = m_liveAura.Count - 1; i >= 0; --i)
		{
			// An aura has expired once GetDuration() is below the time since the level loaded;
			// GetAura stored an absolute end time in m_fDuration.
			if (m_liveAura[i].GetDuration() < Time.timeSinceLevelLoad)
			{
				switch (m_liveAura[i].m_type)
				{
					case AURA_TYPE.AURA_ATK_DMGNRATE:
                    {
                        // These amounts must match the ones GetAura added, or the normal skill's
                        // stats drift with each expiry.
                        m_normalSkill.m_fBonusFireRate -= 0.2f;
                        m_normalSkill.m_nDmg -= 12;
                        break;
                    }
					case AURA_TYPE.AURA_ATK_RATE:
                    {
                        m_normalSkill.m_fBonusFireRate -= 0.2f;
                        break;
                    }
				}
				m_liveAura.Remove(m_liveAura[i]);
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Overlaps are counted only during placement. Entering a road and a friend makes the count
		// 2; leaving one keeps the tint red, and leaving both resets it to 0 and grey.
		if (mode == PLAY_MODE.DEPLOY_MODE)
		{
			if (other.gameObject.layer == LayerMask.NameToLayer("ROAD")
				|| other.gameObject.layer == LayerMask.NameToLayer("FRIEND"))
			{
				nColCount++;
				m_child.renderer.material.SetColor("_TintColor", Color.red);
			}
		}
	}
	void OnTriggerExit(Collider other)
	{
		if (mode == PLAY_MODE.DEPLOY_MODE)
		{
			if (other.gameObject.layer == LayerMask.NameToLayer("ROAD")
				|| other.gameObject.layer == LayerMask.NameToLayer("FRIEND"))
			{
				nColCount--;
				if (nColCount <= 0)
				{
					// The count is clamped at zero, so an exit that had no matching counted enter
					// cannot make it negative.
					nColCount = 0;
					m_child.renderer.material.SetColor("_TintColor", Color.grey);
				}
			}
		}
	}
}
