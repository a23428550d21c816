/*
 * A projectile component that moves every frame in one of three ways: homing on a target object,
 * flying straight, or a curved shot that swells then shrinks and explodes at a destination.
 * SetType picks the mode and blast radius, SetupPos gives the start plus a target or destination,
 * SetSkill links the owning skill, and SetOnHit supplies the auras. The owning skill applies hits,
 * area damage, sounds and hit effects. Contact with objects tagged "monster" arrives through
 * trigger events, filtered by whether the monster flies.
 */
using UnityEngine;
using System.Collections.Generic;

public class CBullet : MonoBehaviour
{
	public float m_speed;
	Vector3 m_direction;
	Vector3 m_dest;

	Vector3 m_vStart;
	float m_fHalf;
	float m_fBoomTime;
	float m_fHitRadius;

	CommonSkill.CSkill m_owner;
	public int         m_nDmg;
	public GameObject  m_effect;
	public GameObject  m_child;
	GameObject m_target;
	List<CommonSkill.CAura> m_listOnHit;

	CommonSkill.SKILL_TYPE2 m_skillType; 
	CommonSkill.PROJ_TYPE m_projType;
	CommonSkill.PROJ_HIT_TYPE m_projHitType;
	CommonSkill.PROJ_HIT_EFFECT m_projHitEffect;
	public CommonSkill.ATTACK_TYPE m_attackType;

	void OnDestroy()
	{
		m_owner = null;
		m_effect = null;
		m_child = null;
		m_target = null;
	}


	public void SetSkill(CommonSkill.CSkill skill)
	{
		m_owner = skill;
		
		if ( m_owner.m_projType != CommonSkill.PROJ_TYPE.PROJ_CURVED ) 
		{
			// Lifetime is range over speed, so range 10 at speed 5 calls Out after 2 seconds; the
			// choice reads the skill's projectile type, not this bullet's.
			float fDuration = skill.m_fSkillRange / m_speed;
			Invoke( "Out", fDuration );
		}
	}

	void Out()
	{
		Destroy( gameObject );
	}

	void Update()
	{
		if ( m_projType == CommonSkill.PROJ_TYPE.PROJ_HOMING ) 
		{
			// Unity's bool test on a destroyed GameObject is false, so a shot whose target died
			// removes itself instead of chasing nothing.
			if ( !m_target )
			{
				Destroy( gameObject );
				return;
			}
			
			Vector3 pos = m_target.transform.position;
			// The direction is measured from the current position each frame, so the shot follows
			// a moving target.
			m_direction = pos - transform.position;
			m_direction.Normalize();
			
			Vector3 v = m_direction * ( m_speed * Time.deltaTime );

			if ( m_child ) 
			{
				// Vector3.Angle is unsigned, 0 to 180, so the side of x picks the rotation axis
				// sign to tilt the child sprite left or right.
				if ( m_direction.x < 0f )
				{
					m_child.transform.rotation = Quaternion.AngleAxis( Vector3.Angle( m_direction, Vector3.up ), Vector3.forward );
				}
				else
				{
					m_child.transform.rotation = Quaternion.AngleAxis( Vector3.Angle( m_direction, Vector3.up ), -Vector3.forward );
				}
			}

			transform.Translate( v );
		}
		else
		{
			Vector3 v = m_direction * ( m_speed * Time.deltaTime );

			if ( m_projType == CommonSkill.PROJ_TYPE.PROJ_CURVED )
			{
				float fRemain = Vector3.Distance( gameObject.transform.position + v, m_dest );

				// Curved shots explode by time rather than by reaching m_dest, since SetType turns
				// off their collider.
				if ( m_fBoomTime <= Time.timeSinceLevelLoad )
				{
					ProcessBoom();
					return;
				}

				Vector3 vMaxScale = Vector3.one * 2f;

				// Scale goes from 1 to 2 over the first half of the path and back to 1 over the
				// second; with m_fHalf 5, after 2.5 units travelled the scale is 1.5.
				if ( m_fHalf < fRemain )
				{
					float fDist = Vector3.Distance( m_vStart, transform.position );
					transform.localScale = Vector3.Lerp( Vector3.one, vMaxScale, fDist / m_fHalf );
				}
				else
				{
					float fDist = Vector3.Distance( m_vStart, transform.position ) - m_fHalf;
					transform.localScale = Vector3.Lerp( vMaxScale, Vector3.one, fDist / m_fHalf );
				}
			}

			transform.Translate( v );
		}
	}

	public void SetType(CommonSkill.PROJ_TYPE projType, CommonSkill.PROJ_HIT_TYPE projHitType, CommonSkill.PROJ_HIT_EFFECT projHitEffect, CommonSkill.ATTACK_TYPE atType, CommonSkill.SKILL_TYPE2 skillType, float fRadius)
	{
		m_projType = projType;
		m_projHitType = projHitType;
		m_projHitEffect = projHitEffect;
		m_attackType = atType;
		m_skillType = skillType;
		m_fHitRadius = fRadius;

		if ( m_projType == CommonSkill.PROJ_TYPE.PROJ_CURVED )
		{
			GetComponent<SphereCollider>().enabled = false;
		}
	}

	public void SetOnHit(List<CommonSkill.CAura> listOnHit)
	{
		// The copy keeps later changes to the caller's list from affecting this shot.
		m_listOnHit = new List<CommonSkill.CAura>( listOnHit );
	}

	public void SetupPos(Vector3 vStart, GameObject target)
	{
		m_target = target;
		m_vStart = vStart;
	}

	public void SetupPos(Vector3 vStart, Vector3 vDest)
	{
		m_dest = vDest;
		m_vStart = vStart;
		m_direction = vDest - vStart;
		m_direction.Normalize();

		float fDist = Vector3.Distance( vDest, vStart );
		// Boom time is absolute level time: 8 units at speed 4, set up at time 30, explodes at 32.
		m_fBoomTime = fDist / m_speed;
		m_fBoomTime += Time.timeSinceLevelLoad;
		m_fHalf = fDist * 0.5f;

		if ( m_child )
		{
			if ( m_direction.x < 0f )
			{
				m_child.transform.rotation = Quaternion.AngleAxis( Vector3.Angle( m_direction, Vector3.up ), Vector3.forward );
			}
			else
			{
				m_child.transform.rotation = Quaternion.AngleAxis( Vector3.Angle( m_direction, Vector3.up ), -Vector3.forward );
			}
		}
	}

	void ProcessBoom()
	{
		m_owner.PlayHitSound();
		// Area damage is centred on where the shot is now, using the radius from SetType.
		m_owner.ProcessWideBullet( transform.position, m_listOnHit, m_fHitRadius );

		if ( m_effect != null )
		{
			Instantiate( m_effect, transform.position, transform.rotation );
		}

		Destroy( gameObject );
	}

	void OnTriggerEnter(Collider other)
	{
		if ( other.tag == "monster" )
		{
			bool bFly = other.gameObject.GetComponent<CMonster>().m_bFly;

			// Ground-only skills ignore flying monsters and air-only skills ignore grounded ones.
			if ( ( bFly && m_skillType == CommonSkill.SKILL_TYPE2.Ground ) || ( !bFly && m_skillType == CommonSkill.SKILL_TYPE2.Air ) )
			{
				return;
			}

			m_owner.ShowHitEffect( other.gameObject );

			if ( m_projHitType == CommonSkill.PROJ_HIT_TYPE.Explosive )
			{
				ProcessBoom();
			}
			else
			{
				m_owner.ProcessProjHit( other.gameObject, m_listOnHit );

				// Piercing shots outlive each hit and fly on until Out removes them.
				if ( m_projType != CommonSkill.PROJ_TYPE.PROJ_PIERCE )
				{
					Destroy( gameObject );
				}
			}
		}
	}
}
