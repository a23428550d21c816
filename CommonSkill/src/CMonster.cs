/*
 * Drives one enemy along a waypoint path toward a treasure, lets it grab the treasure and walk
 * back out, and handles its damage, death, timed auras, own skill and sprite effects. Setup order
 * matters: SetGM first, then Init, which spawns the animated child and health bar, fires spawn
 * skills and clears the path, then SetPath with the waypoints; Start also reads the child that
 * Init creates. Each Update fades alpha, expires auras and then dispatches on m_state: Moving runs
 * skills, shake and the move routine chosen by m_moveType, Hitting runs skills and shake, and the
 * other live states only shake. Animation-complete callbacks return the state to Moving or advance
 * it to Dead, and Dead tears the object down on the next frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CMonster : MonoBehaviour
{
	/// <summary>
	/// Set by SetGM; SetDest reads its carrier, so it has to be set before SetPath.
	/// </summary>
	private CGameManager 	m_gameManager;
	Defines.MON_STATE		m_state;
	
	public string 	name;
	public int 		sortId;
	/// <summary>
	/// Once true, walking steps go backwards through the waypoints and SetDest stops detouring to
	/// the treasure; reaching index 0 removes the monster.
	/// </summary>
	public bool		m_bEscaping;
	/// <summary>
	/// Set only when HideTreasure accepts this monster; leaving the path with it raises GameLost,
	/// and dying hands it back through ShowTreasure.
	/// </summary>
	bool	m_bCarrying;
	/// <summary>
	/// True while overlapping a trigger tagged treasure; TryTake needs both this and the distance
	/// check.
	/// </summary>
	bool	m_bInTouch;
	public int m_nCurDest;
	/// <summary>
	/// Distance left to the current walk or straight-flight target; each step subtracts from it
	/// until a step would cover what is left.
	/// </summary>
	float		m_fDist;
	public Vector3	m_targetPosition;
	/// <summary>
	/// Set while heading straight for the treasure instead of the next waypoint; m_nCurDest stays
	/// unchanged during the detour.
	/// </summary>
	bool	bGotoTreasure;
	Vector3	m_direction;
	GameObject m_child;
	
	/// <summary>
	/// The shake runs while the accumulated time is below the duration.
	/// </summary>
	float m_fShakeDuration = 0;
	float m_fShakeAccum = 0;
	
	
	public bool	bPause = false;
	[HideInInspector] public GameObject barObj;
	CHealthBar hpBar;
	UISlider slider;
	
	public GameObject		m_animation;
	tk2dSpriteAnimator Anim;	
	
	int m_nID;
	int m_nLv;
	
	public int 	m_nHpIncPerLv;
	public int	m_nHp;
	[HideInInspector] public int	m_nCurHp;
	public bool 					m_bFly;
	public bool						m_bStealth;
	/// <summary>
	/// Multiplier from speed and slow auras, floored at 0.1 by slows and ignored while slow-immune.
	/// </summary>
	float		m_fSpeedMod = 1.0f;
	public float				m_fMoveSpeed;
	public CommonSkill.ARMOR_TYPE		m_armorType;
	public Defines.MOVE_TYPE			m_moveType;
	public float				m_fCunningRate;
	
	public bool	bSpecialUnit;
	public bool	bBoss;
	
	//common value for treasure
	public int		nBaseExp;
	public int		nExpIncPerLv;
	
	public int		nBaseGold;
	public int		nGoldIncPerLv;
	
	public Defines.SoundObj	m_hitSound;
	public Defines.SoundObj	m_dieSound;
	
	/// <summary>
	/// Timed auras; each copy's m_fDuration holds an absolute expiry on the level clock, not a
	/// length.
	/// </summary>
	List<CommonSkill.CAura>		m_liveAura = new List<CommonSkill.CAura>();
	
	public CommonSkill.CMonSkill	m_skill = new CommonSkill.CMonSkill();
	
	/// <summary>
	/// Absorbs damage before HP; a new shield aura replaces it instead of adding to it, and expiry
	/// zeroes it.
	/// </summary>
	int m_nShield = 0;
	
	bool m_bPDmgImmune;
	bool m_bMDmgImmune;
	
	bool m_bSlowImmune;
	
	bool m_bStunImmune;
	
	float m_fEvade;
	
	public bool m_bRevealed;
	
	/// <summary>
	/// Level time at which the next probability roll or the delayed skill is due.
	/// </summary>
	float m_fNextSkillTime = 0f;
	
	float fGrabRange;
	
	public void Awake()
	{
		// Grab distance for TryTake, e.g. a collider radius of 10 gives 24.
		fGrabRange = GetComponent<SphereCollider>().radius + 14;
	}
	
	
	// Use this for initialization
	void Start ()
	{
		sprite = m_child.GetComponent<tk2dSprite>();
		
		if(IsVariation)
		{
			m_child.renderer.material.shader = Shader.Find("FXMaker/Mask Alpha Blended Tint");
			ChangeColor(VariationColor);
		}
		
		// Captured after the variation shader is set, so ProcessFlash restores the tinted shader
		// rather than the prefab's.
		NormalShader = m_child.renderer.material.shader;
		
		// Stealth monsters start faded out with their health bar hidden.
		if(m_bStealth)
		{
			StealthOn(true);
		}
	}
	
	public bool	IsVariation = false;
	public Color VariationColor;
	Shader NormalShader;
	public Shader FlashShader;
	tk2dSprite sprite;
	
	
	public void ChangeColor(Color color)
	{
		sprite.color = color;
	}
	
	public void ReturnColor()
	{
		if(IsVariation)
		{
			sprite.color = VariationColor;
		}
		else
		{
			sprite.color = Color.white;
		}
	}	
	
	/// <summary>
	/// Passing true hides the bar and fades to near zero alpha over one second; false shows the bar and
	/// fades to 0.4 over 0.3 seconds.
	/// </summary>
	public void StealthOn(bool on)
	{
		if(on)
		{
			m_bRevealed = false;
			
			barObj.SetActive(false);
			ChangeAlpha(1f, 0.001f);
		}
		else
		{
			m_bRevealed = true;
			
			barObj.SetActive(true);
			ChangeAlpha(0.3f, 0.4f);			
		}
		
		
	}
	
	public void StealthOff()
	{
		m_bRevealed = true;
		
		barObj.SetActive(true);
		ChangeAlpha(0.3f, 1f);		
	}
	
	float	startTime;
	Color	destColor;
	Color	startColor;
	float	fAlphaDuration;
	
	/// <summary>
	/// Only records the fade; ProcessAlpha performs it each frame. RGB stays as it was at call time
	/// and only alpha moves, e.g. with a 1 second duration, half a second in the alpha sits halfway
	/// between its start and the target.
	/// </summary>
	public void ChangeAlpha(float fDuration, float fTargetAlpha)
	{
		startTime = Time.time;
		startColor = sprite.color;
		destColor.a = fTargetAlpha;
		destColor.r = startColor.r;
		destColor.g = startColor.g;
		destColor.b = startColor.b;
		fAlphaDuration = fDuration;
	}
	
	void	ProcessAlpha()
	{
		// Called from Update before the pause check, so fades keep running while paused;
		// Color.Lerp clamps its factor at 1, so the last frame lands on the target.
		if(fAlphaDuration > 0)
		{
			sprite.color = Color.Lerp(startColor, destColor, (Time.time - startTime) / fAlphaDuration);	
			
			if(Time.time - startTime > fAlphaDuration)
			{
				fAlphaDuration = 0;
			}			
		}
	}
	
	
    /// <summary>
    /// Swaps the child's material to FlashShader for fTime seconds, then back to the shader
    /// captured in Start.
    /// </summary>
    IEnumerator ProcessFlash(float fTime)
    {
		m_child.renderer.material.shader = FlashShader;
		
        yield return new WaitForSeconds(fTime);
		m_child.renderer.material.shader = NormalShader;
    }	
	
	/// <summary>
	/// Returns to the Move clip when a Hit or Skill clip ends. After Hit it does so only with HP
	/// left and no stun, clearing the callback; after Skill it plays Move anyway but keeps a stun,
	/// and clears the callback only when still casting with HP left.
	/// </summary>
	void HitCompleteDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
    {
		if(clip.name == "Hit")
		{
			if(CheckUnable() && m_state != Defines.MON_STATE.Stunning)
			{			
				Anim.Play("Move");
				Anim.AnimationCompleted = null;		
				m_state = Defines.MON_STATE.Moving;								
			}
		}
		else if(clip.name == "Skill")
		{
			if(m_state == Defines.MON_STATE.Casting && CheckUnable())
			{
				Anim.Play("Move");
				Anim.AnimationCompleted = null;		
				m_state = Defines.MON_STATE.Moving;						
			}			
			else
			{
				Anim.Play("Move");
				
				if(m_state != Defines.MON_STATE.Stunning)
				{
					m_state = Defines.MON_STATE.Moving;
				}				
			}
		}
    }
	
	
	/// <summary>
	/// The child and bar are destroyed here only if ProcessRun or ProcessDeath have not already
	/// destroyed and nulled them.
	/// </summary>
	void OnDestroy()
	{
		m_gameManager = null;
		m_waypoints.Clear();

		if(m_child)
		{
			Destroy(m_child);
			m_child = null;
		}
		
		if(barObj)
		{
			Destroy(barObj);	
			barObj = null;			
		}
		
		hpBar = null;
		slider = null;
		m_animation = null;
		Anim = null;
		m_hitSound = null;
		m_dieSound = null;
		
		m_liveAura.Clear();
		m_skill = null;
	}
	
	/// <summary>
	/// Fires when the Die clip ends; the Dead state makes the next Update call ProcessDeath.
	/// </summary>
	void DieCompleteDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
	{
		m_state = Defines.MON_STATE.Dead;
	}	
	
	// Update is called once per frame	
	void Update ()
	{
		ProcessAlpha();
		
		// Paused monsters freeze, but dying or dead ones carry on so their removal is not held up.
		if(bPause && m_state != Defines.MON_STATE.Dead && m_state != Defines.MON_STATE.Dying)return;	
		
		ProcessAura();		
		
		switch(m_state)
		{
			case Defines.MON_STATE.Moving:
				ProcessSkill();
				UpdateShake();
				MoveWP();
				break;
			case Defines.MON_STATE.Hitting:
				ProcessSkill();
				UpdateShake();
				break;
			// A stunned monster does not move or use skills; z is kept at y times 0.001 as in
			// every move step, e.g. y 50 gives z 0.05.
			case Defines.MON_STATE.Stunning:
				UpdateShake();
				transform.position = 
					new Vector3(transform.position.x + 0.0001f, transform.position.y, transform.position.y * 0.001f);
				break;
			case Defines.MON_STATE.Casting:
				UpdateShake();
				break;
			case Defines.MON_STATE.Dying:
				UpdateShake();
				break;			
			case Defines.MON_STATE.Dead:
				ProcessDeath();
				break;
		};
	}
	
	/// <summary>
	/// Must run in the frame the object is created, before Start, which reads the child made here.
	/// Max HP grows by level, e.g. 100 base at level 3 with 20 per level gives 160, and current HP
	/// starts full. Spawn and always skills fire at once; probability and delayed skills get their
	/// first due time.
	/// </summary>
	public void Init(int nID, int nLv, Vector3 treasure)
	{
		m_targetPosition = treasure;
		m_targetPosition.z = 0;
	
		m_nID = nID;
		
		m_child = Object.Instantiate(m_animation, transform.position, transform.rotation) as GameObject;
		m_child.transform.parent = transform;
		// Taken here as well as in Start, as a skill applied on spawn below may tint the sprite.
		sprite = m_child.GetComponent<tk2dSprite>();

		Anim = m_child.GetComponent<tk2dSpriteAnimator>();
		Anim.Play("Move");
		Anim.AnimationCompleted = null;		
		
		// The path is emptied here, so SetPath has to come after Init.
		m_waypoints.Clear();
		
		m_nLv = nLv;
		m_nHp += m_nLv * m_nHpIncPerLv;
		
		//status bar by default
		GameObject panel = GameObject.Find("Panel");
		// The bar prefab comes from Resources and is parented under the object named Panel, with
		// every sprite at depth 0.
		GameObject healthBar = Resources.Load("Prefab/UI/HealthBar", typeof(GameObject)) as GameObject;
		barObj = NGUITools.AddChild(panel, healthBar);
		
		UISprite[] sprites = barObj.GetComponentsInChildren<UISprite>();
		foreach(UISprite sp in sprites)
		{
			sp.depth = 0;
		}
		hpBar = barObj.GetComponent<CHealthBar>();
		hpBar.Init();
		hpBar.SetParentObj(gameObject);
		
		m_fNextSkillTime = 0;
		
		m_nCurHp = m_nHp;
		
		m_fSpeedMod = 1.0f;
		
		m_nShield = 0;
		
		if(m_bStealth)
		{
			m_bRevealed = false;
		}
		else
		{
			m_bRevealed = true;
		}
		
		if(m_skill.m_type == CommonSkill.ACTIVATION_TYPE_MON.ACT_WHEN_SPAWN ||
			m_skill.m_type == CommonSkill.ACTIVATION_TYPE_MON.ACT_ALWAYS)
		{
			ApplySkill();
		}
		else if(m_skill.m_type == CommonSkill.ACTIVATION_TYPE_MON.ACT_BY_CHECK_PROB
			|| m_skill.m_type == CommonSkill.ACTIVATION_TYPE_MON.ACT_AFTER_SEC)
		{
			m_fNextSkillTime = Time.timeSinceLevelLoad + m_skill.m_fTimeValue;
		}
	}
	
	public int GetID()
	{
		return m_nID;
	}
	
	private List<Transform>	m_waypoints = new List<Transform>();
	
	/// <summary>
	/// Step length is speed times modifier times frame time, e.g. 40 × 0.5 × 0.02 = 0.4; slow
	/// immunity drops the modifier entirely, speed-ups included. Escaping flips nForward to -1 so
	/// walkers retrace the path, and nothing moves until SetPath has filled the waypoints.
	/// </summary>
	void			MoveWP()
	{
		if(m_waypoints.Count == 0)return;

		
		int nForward = 1;
		
		if(m_bEscaping)nForward = -1;
		
		float fSpeed;
		
		if(m_bSlowImmune)
		{
			fSpeed = m_fMoveSpeed;
		}
		else
		{
			fSpeed = m_fMoveSpeed * m_fSpeedMod;
		}
		float fDist = fSpeed * Time.deltaTime;
		
		
		
		switch(m_moveType)
		{
			case Defines.MOVE_TYPE.WalkOneWay:
			case Defines.MOVE_TYPE.WalkClever:
			{
				MoveWalk(fDist, nForward);
			}
			break;
			case Defines.MOVE_TYPE.FlyCurve:
			{			
				MoveFlyCurve(fDist, nForward);
			}						
			break;
			case Defines.MOVE_TYPE.FlyDirect:
			{		
				MoveFlyDirect(fDist, nForward);
			}				
			break;
			case Defines.MOVE_TYPE.FlyZigZag:
			{			
				MoveFlyZigZag(fDist, nForward);
			}				
			break;
		};
	}			
	
	
	/// <summary>
	/// When this frame's step would reach the target, it picks a new target instead of moving:
	/// after a treasure detour it resumes toward the next waypoint, at index 0 or below it leaves
	/// through ProcessRun, with a waypoint ahead it heads there, and at the end of the path it
	/// turns to escape. Otherwise it steps along m_direction, ties z to y and tries to grab.
	/// </summary>
	void MoveWalk(float fDist, int nForward)
	{
		if(fDist >= m_fDist)
		{
			if(bGotoTreasure)
			{
				bGotoTreasure = false;
				SetDest(m_nCurDest + nForward);
			}
			else
			{				
				if(m_nCurDest <= 0)
				{
					ProcessRun();
				}
				else if(m_waypoints.Count > m_nCurDest + nForward)
				{
					SetDest(m_nCurDest + nForward);
				}
				else
				{
					m_bEscaping = true;
				}
			}
		}
		else
		{
			m_fDist -= fDist;
			
			Vector3 vAdvance = m_direction * fDist;
			transform.Translate(vAdvance);
			transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y * 0.001f);
			TryTake();
		}		
	}
	
	/// <summary>
	/// Straight flight at the treasure; on arrival the flier switches to walking back from the
	/// waypoint index SetPath gave it.
	/// </summary>
	void MoveFlyDirect(float fDist, int nForward)
	{
		if(fDist >= m_fDist)
		{
			m_bEscaping = true;				
			m_moveType = Defines.MOVE_TYPE.WalkOneWay;
		}
		else
		{
			m_fDist -= fDist;
			
			Vector3 vAdvance = m_direction * fDist;
			transform.Translate(vAdvance);
			transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y * 0.001f);
			TryTake();
		}			
	}
	
	float fTotalTime;
	float fAccumTime;
	float fCurveMaxValue;
	Vector3	vCenter;
	
	/// <summary>
	/// Follows an arc by slerping from the first waypoint to the treasure, both taken relative to
	/// vCenter, by the share of fTotalTime elapsed, which Vector3.Slerp clamps at 1. Progress
	/// scales with the speed modifier, height is clamped to -80..60, and within one unit of the
	/// treasure it turns into a walking escape.
	/// </summary>
	void MoveFlyCurve(float fDist, int nForward)
	{
		if(Vector3.Distance(m_targetPosition, transform.position) < 1f)
		{
			m_bEscaping = true;			
			m_moveType = Defines.MOVE_TYPE.WalkOneWay;
		}
		else
		{
			Vector3		riseRelCenter 	= (m_waypoints[0].position) - vCenter;
			Vector3		fallRelCenter 	= m_targetPosition - vCenter;
			
			fAccumTime += Time.deltaTime * m_fSpeedMod;
			
			
			
			
			var currentPercent = fAccumTime / fTotalTime;
		    transform.position = Vector3.Slerp(riseRelCenter, fallRelCenter, currentPercent);
		    transform.position += vCenter;
			transform.position = new Vector3(transform.position.x, Mathf.Clamp(transform.position.y, -80f, 60f), transform.position.y  * 0.001f);
			TryTake();
		}
	}		

	/// <summary>
	/// Moves horizontally at 0.6 of its step while y swings between minus and plus fCurveMaxValue;
	/// the PingPong phase advances 0.4 per second at full speed, so one sweep takes 2.5 seconds. y
	/// is set outright rather than added, so the path swings about y 0.
	/// </summary>
	void MoveFlyZigZag(float fDist, int nForward)
	{
		if(fDist >= m_fDist)
		{
			m_bEscaping = true;			
			m_moveType = Defines.MOVE_TYPE.WalkOneWay;
		}
		else
		{
			fDist *= 0.6f;
			
			m_fDist -= fDist;
			
			Vector3 vAdvance = m_direction * fDist;
			fAccumTime += Time.deltaTime * m_fSpeedMod * 0.4f;
			vAdvance.y = Mathf.Lerp(-fCurveMaxValue, fCurveMaxValue, Mathf.PingPong(fAccumTime, 1.0f));
			
			transform.position = new Vector3(transform.position.x + vAdvance.x, vAdvance.y, vAdvance.y * 0.001f);
			TryTake();
		}		
	}
	
	/// <summary>
	/// Aims at waypoint nWp, but heads straight for the treasure when it is nearer than that
	/// waypoint, nobody carries it and this monster is not carrying, escaping or already detouring.
	/// Negative indices are ignored, non-special fliers never use it, and the caller has to keep
	/// nWp inside the path.
	/// </summary>
	void SetDest(int nWp)
	{
		if(nWp < 0)
		{
			return;
		}
		
		if(m_moveType != Defines.MOVE_TYPE.WalkOneWay && m_moveType != Defines.MOVE_TYPE.WalkClever && !bSpecialUnit)return;
		
		m_fDist = Vector3.Distance(m_waypoints[nWp].position, transform.position);
		float fTreasureDist = Vector3.Distance(m_targetPosition, transform.position);
		
		
		if(m_fDist > fTreasureDist && !m_bCarrying && !bGotoTreasure &&
			m_gameManager.m_carrier == null &&
			!m_bEscaping)
		{
			bGotoTreasure = true;
			m_fDist = fTreasureDist;
			m_direction = m_targetPosition - transform.position;
		}
		else
		{
			m_nCurDest = nWp;
			m_direction = m_waypoints[nWp].position - transform.position;		
		}
        m_direction.Normalize();
		
		// The sprite is mirrored by turning the child 180 degrees about the up axis when heading
		// right.
		if(m_direction.x >= 0)
		{
	        m_child.transform.rotation = Quaternion.AngleAxis(-180f, Vector3.up); 
		}
		else
		{
			m_child.transform.rotation = Quaternion.identity;
		}
	}	

	/// <summary>
	/// Needs both trigger contact and distance within fGrabRange. If nobody carries the treasure,
	/// the monster turns back on foot, becomes carrier only if HideTreasure accepts it, and re-aims
	/// at its current waypoint; if someone already carries it, walkers escape empty-handed.
	/// </summary>
	public void TryTake()
	{
		if(m_bInTouch && Vector3.Distance(transform.position, m_targetPosition) < fGrabRange)
		{
			if(m_gameManager.m_carrier == null)
			{
				m_bEscaping = true;
				m_moveType = Defines.MOVE_TYPE.WalkOneWay;
				bGotoTreasure = false;
				if(m_gameManager.HideTreasure(gameObject))
				{
					m_bCarrying = true;					
				}
				
				SetDest(m_nCurDest);
			}
			//burster enemy only try to steal and not escape
			else if(m_bFly == false)
			{
				m_bEscaping = true;
				if(bGotoTreasure)bGotoTreasure = false;
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "treasure")
		{
			// Special units never set contact, so they never grab the treasure.
			if(!bSpecialUnit)
			{
				m_bInTouch = true;
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if(other.tag == "treasure")
		{
			m_bInTouch = false;
		}
	}
	
//status & aura	
	void	ProcessAura()
	{
		for(int	i = m_liveAura.Count - 1; i >= 0; --i)
		{
			if(m_liveAura[i].m_fDuration < Time.timeSinceLevelLoad)
			{
				switch(m_liveAura[i].m_type)
				{
					case CommonSkill.AURA_TYPE.AURA_SPEED_UP:
						m_fSpeedMod -= m_liveAura[i].m_fValue1;
						break;
					case CommonSkill.AURA_TYPE.AURA_SLOW:
						m_fSpeedMod += m_liveAura[i].m_fValue1;
						break;
					case CommonSkill.AURA_TYPE.AURA_MDMG_IMMUNE:
						ReturnColor();
						m_bMDmgImmune = false;
						break;
					case CommonSkill.AURA_TYPE.AURA_PDMG_IMMUNE:
						ReturnColor();
						m_bPDmgImmune = false;
						break;	
					case CommonSkill.AURA_TYPE.AURA_ADMG_IMMUNE:
						m_bPDmgImmune = false;
						m_bMDmgImmune = false;
						ReturnColor();
						break;	
					case CommonSkill.AURA_TYPE.AURA_SHIELD:
						m_nShield = 0;
						break;	
					case CommonSkill.AURA_TYPE.AURA_STEALTH:
						m_bStealth = false;
						StealthOff();
						break;
					case CommonSkill.AURA_TYPE.AURA_SLOW_IMMUNE:
						m_bSlowImmune = false;
						break;
					case CommonSkill.AURA_TYPE.AURA_STUN:
						if(CheckUnable())
						{
							m_state = Defines.MON_STATE.Moving;
							Anim.Play("Move");							
						}
						break;
					case CommonSkill.AURA_TYPE.AURA_STUN_IMMUNE:
						m_bStunImmune = false;
						break;						
					case CommonSkill.AURA_TYPE.AURA_EVADE:
						m_fEvade = 0;
						break;							
				};
				
				m_liveAura.Remove(m_liveAura[i]);
			}
		}
	}
	/// <summary>
	/// Returns false whenever current HP is zero or below; callers check it before putting the
	/// monster back to Moving.
	/// </summary>
	public bool CheckUnable()
	{
		if(m_nCurHp > 0)
		{
			if(m_state != Defines.MON_STATE.Dying || m_state != Defines.MON_STATE.Dead)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Only called while Moving or Hitting, so no skill fires while stunned, casting or dying.
	/// Probability skills roll every m_fTimeValue seconds and fire with chance m_fActValue, e.g.
	/// 0.25 fires on about a quarter of rolls; low-health and delayed skills fire once, then set
	/// the type to ACT_NONE so they never repeat.
	/// </summary>
	void		ProcessSkill()
	{
		if(m_skill.m_type == CommonSkill.ACTIVATION_TYPE_MON.ACT_NONE)return;
		
		if(m_skill.m_type == CommonSkill.ACTIVATION_TYPE_MON.ACT_BY_CHECK_PROB)
		{
			if(m_fNextSkillTime <= Time.timeSinceLevelLoad)
			{
				m_fNextSkillTime = Time.timeSinceLevelLoad + m_skill.m_fTimeValue;
				
				if(m_skill.m_fActValue >= Random.Range (0.0f, 1.0f))
				{
					ApplySkill();
				}
			}
		}
		else if(m_skill.m_type == CommonSkill.ACTIVATION_TYPE_MON.ACT_BY_LOW_HEALTH)
		{
			// E.g. 30 of 160 HP is 0.1875, which fires a skill whose threshold is 0.25.
			float	fHpPercent = (float)m_nCurHp / (float)m_nHp;
			
			if(fHpPercent < m_skill.m_fActValue)
			{
				ApplySkill();
				m_skill.m_type = CommonSkill.ACTIVATION_TYPE_MON.ACT_NONE;
			}
		}
		else if(m_skill.m_type == CommonSkill.ACTIVATION_TYPE_MON.ACT_AFTER_SEC)
		{
			if(m_fNextSkillTime <= Time.timeSinceLevelLoad)
			{
				ApplySkill();
				m_skill.m_type = CommonSkill.ACTIVATION_TYPE_MON.ACT_NONE;
			}
		}
	}
	
	/// <summary>
	/// Plays the sound and, if the animator has a Skill clip, enters Casting until
	/// HitCompleteDelegate returns to Move. Effect prefabs spawn raised by the prefab's own y. A
	/// radius of 0 gives the aura to this monster alone; otherwise every friend or monster the game
	/// manager finds within the radius receives it.
	/// </summary>
	void 		ApplySkill()
	{
		m_skill.m_sound.Play();
		if(Anim.GetClipByName("Skill") != null)
		{
			Anim.Play("Skill");
			
			m_state = Defines.MON_STATE.Casting;
			Anim.AnimationCompleted = HitCompleteDelegate;						
		}
		
		if(m_skill.m_activeEffect != null)
        {
            Vector3 position = new Vector3(transform.position.x, transform.position.y + m_skill.m_activeEffect.transform.position.y, transform.position.z);
			GameObject child = Instantiate(m_skill.m_activeEffect, position, transform.rotation) as GameObject;
            child.transform.parent = transform;
        }
		
		if(m_skill.m_skill.m_fEffRadius == 0f)
		{
			GetAura(m_skill.m_skill);
		}
		else
		{
			Vector3	center = transform.position;
			
			List<GameObject>	list = new List<GameObject>();
			
			if(m_skill.m_skill.m_targetType == CommonSkill.TARGET_TYPE.TYPE_FRIEND)
			{
				m_gameManager.GetFriendInRadius(center, m_skill.m_skill.m_fEffRadius, ref list);
			}
			else
			{
				m_gameManager.GetMonsterInRadius(center, m_skill.m_skill.m_fEffRadius, CommonSkill.SKILL_TYPE2.Both, ref list, false);
			}
			
			foreach(GameObject obj in list)
			{
				if(m_skill.m_skill.m_targetType == CommonSkill.TARGET_TYPE.TYPE_FRIEND)
				{
					obj.GetComponent<CFriend>().GetAura(m_skill.m_skill);
				}
				else
				{
					obj.GetComponent<CMonster>().GetAura(m_skill.m_skill);
				}
			}
		}
	}
	
	/// <summary>
	/// Only auras with a positive duration are stored, as copies with an absolute expiry; auras
	/// with no duration act once and leave nothing to undo.
	/// </summary>
	public void GetAura(CommonSkill.CAura aura)
	{
		//add only aura
		if(aura.GetDuration() > 0)
		{
			CommonSkill.CAura newAura = new CommonSkill.CAura();
			newAura.Set(aura);
			newAura.m_fDuration = Time.timeSinceLevelLoad + aura.GetDuration();
			m_liveAura.Add(newAura);			
		}
		
		//apply effect
        if (aura.m_effect)
        {
            Vector3 position = new Vector3(transform.position.x, transform.position.y + aura.m_effect.transform.position.y, transform.position.z);
            GameObject child = Instantiate(aura.m_effect, position, transform.rotation) as GameObject;
            child.transform.parent = transform;
        }
		
		switch(aura.m_type)
		{
			case CommonSkill.AURA_TYPE.AURA_SPEED_UP:
				m_fSpeedMod += aura.m_fValue1;
				break;
			case CommonSkill.AURA_TYPE.AURA_SLOW:
				float fOldSpeedMod = m_fSpeedMod;
				m_fSpeedMod -= aura.m_fValue1;
				// The slow is clamped at 0.1; the stored aura keeps only what was taken, so its
				// expiry gives back that much.
				if(m_fSpeedMod < 0.1f)m_fSpeedMod = 0.1f;
				// E.g. a modifier of 0.5 hit by a 0.6 slow clamps to 0.1, so 0.4 is stored and
				// given back on expiry.
				if(aura.GetDuration() > 0)m_liveAura[m_liveAura.Count - 1].m_fValue1 = fOldSpeedMod - m_fSpeedMod;
				break;
			case CommonSkill.AURA_TYPE.AURA_MDMG_IMMUNE:
				ChangeColor(Color.yellow);
				m_bMDmgImmune = true;
				break;			
			case CommonSkill.AURA_TYPE.AURA_PDMG_IMMUNE:
				ChangeColor(Color.yellow);
				m_bPDmgImmune = true;
				break;
			case CommonSkill.AURA_TYPE.AURA_ADMG_IMMUNE:
				ChangeColor(Color.yellow);
				m_bPDmgImmune = true;
				m_bMDmgImmune = true;
				break;
			case CommonSkill.AURA_TYPE.AURA_HEAL:
			{
				// Dead monsters are not healed; e.g. 30 healing at 90 of 100 HP stops at 100.
				if(m_nCurHp > 0)
				{
					m_nCurHp += (int)aura.m_fValue1;
					
					if(m_nCurHp > m_nHp)
					{
						m_nCurHp = m_nHp;
					}
					
					ProcessHpBar();
				}
			}
				break;
			case CommonSkill.AURA_TYPE.AURA_SHIELD:
				m_nShield = (int)aura.m_fValue1;
				break;
			case CommonSkill.AURA_TYPE.AURA_STEALTH:
				m_bStealth = true;
				StealthOn(true);
				break;
			case CommonSkill.AURA_TYPE.AURA_SLOW_IMMUNE:
				m_bSlowImmune = true;				
				break;
			case CommonSkill.AURA_TYPE.AURA_STUN:
				// The stun is ignored while immune or at zero HP.
				if(!m_bStunImmune && CheckUnable())
				{
					m_state = Defines.MON_STATE.Stunning;
				}
				break;			
			case CommonSkill.AURA_TYPE.AURA_STUN_IMMUNE:
				m_bStunImmune = true;
				
				// Gaining stun immunity ends a current stun at once.
				if(m_state == Defines.MON_STATE.Stunning && CheckUnable())
				{
					m_state = Defines.MON_STATE.Moving;
				}
				break;	
			case CommonSkill.AURA_TYPE.AURA_EVADE:
				m_fEvade = aura.m_fValue1;					
				break;	
			case CommonSkill.AURA_TYPE.AURA_KILL:
				// Bosses ignore kill auras.
				if(!bBoss)
				{
					Die();
				}
				break;					
		};
	}
	
	public void SetGM(CGameManager gm)
	{
		m_gameManager = gm;
	}

	/// <summary>
	/// Experience comes from Defines.MyProfile.GetXpLevel given max HP, which Init has already
	/// raised by level, plus level times nExpIncPerLv.
	/// </summary>
	public int GetExp()
	{
        return Defines.MyProfile.GetXpLevel(m_nHp, m_nHpIncPerLv) + m_nLv * nExpIncPerLv;
	}
	
	/// <summary>
	/// E.g. base 10 at level 3 with 2 per level gives 16.
	/// </summary>
	public int GetGold()
	{
		return(nBaseGold + m_nLv * nGoldIncPerLv);
	}	
	
	/// <summary>
	/// Non-special fliers aim straight at the treasure. For curves it picks a random height offset
	/// for the arc centre, half the vector to the treasure with y clamped to ±50, and sets
	/// fTotalTime to 1.2 times the two-leg length over speed, e.g. a scaled length of 300 at speed
	/// 50 gives 6 seconds. Fliers start the walk back from the second-last waypoint; everyone else
	/// walks toward waypoint 1, which needs at least two waypoints.
	/// </summary>
	public void SetPath()
	{
		//set runner's way to escape
		if(m_bEscaping)return;
		
        if (m_bFly && !bSpecialUnit)
        {
            m_fDist = Vector3.Distance(m_targetPosition, transform.position);
            m_direction = m_targetPosition - transform.position;
			
			if(m_moveType == Defines.MOVE_TYPE.FlyCurve)
			{
				fCurveMaxValue = Random.Range(-50f, 50f);
				
				vCenter = m_direction * 0.5f;
				vCenter.y += fCurveMaxValue;
				vCenter.y = Mathf.Clamp(vCenter.y, -50f, 50f);
				float fCurveDist = vCenter.magnitude + Vector3.Distance(m_targetPosition, vCenter);
				fCurveDist *= 1.2f;
				
				fTotalTime = fCurveDist / m_fMoveSpeed;
				
				m_fDist = 0f;
			}
			else if(m_moveType == Defines.MOVE_TYPE.FlyZigZag)
			{
				fCurveMaxValue = Random.Range(20f, 60f);
			}
			
			
            m_direction.Normalize();

            if (m_direction.x >= 0)
            {
                m_child.transform.rotation = Quaternion.AngleAxis(-180f, Vector3.up);
            }
            else
            {
                m_child.transform.rotation = Quaternion.identity;
            }
			
			m_nCurDest = m_waypoints.Count - 2;
        }
        else
        {
            SetDest(1);
        }
	}
	
	/// <summary>
	/// Appends rather than replaces; Init empties the list beforehand, and SetGM must already be
	/// called because SetDest reads the game manager.
	/// </summary>
	public void SetPath(Transform[] wp)
	{
		//set path to run
		for(int i=0; i<wp.Length; ++i)
		{
			m_waypoints.Add(wp[i]);
		}
		
		SetPath();
	}
	
	public void Shake(float fDuration)
	{
		m_fShakeDuration = fDuration;
		m_fShakeAccum = 0;
	}
	
	/// <summary>
	/// Offsets the child on x by sin(t × 70), damped by 1 − t / 0.4 and scaled by 3; e.g. at t 0.1
	/// that is about 0.657 × 0.75 × 3 ≈ 1.48. When the duration runs out the child snaps back to
	/// its origin.
	/// </summary>
	void UpdateShake()
	{
		if(m_fShakeDuration > m_fShakeAccum)
		{
			m_child.transform.position = Vector3.zero;
			
			m_fShakeAccum += Time.deltaTime;
			
			Vector3 vShake = Vector3.zero;
			
			vShake.x = 1f;
			
			float percentComplete = 1f - m_fShakeAccum / 0.4f;
			float damper = Mathf.Sin (m_fShakeAccum * 70.0f) * percentComplete; 
			
			vShake *= damper * 3f;
			
			m_child.transform.localPosition = vShake;
			
			if(m_fShakeDuration <= m_fShakeAccum)
			{
				m_child.transform.localPosition = Vector3.zero;
			}
		}
	}
	
	/// <summary>
	/// Called when an escaping walker reaches the start of the path. The monster leaves the board,
	/// and if a non-special unit leaves carrying the treasure the game is lost.
	/// </summary>
	void ProcessRun()
	{
		m_gameManager.NotifyRemove(gameObject);
		hpBar.SetParentObj(null);
		hpBar = null;

		Destroy(barObj);
		barObj = null;
		
		Destroy(m_child);
		m_child = null;
		
		Destroy(gameObject);
		
		if(!bSpecialUnit)
		{
			if(m_bCarrying)
			{
				m_gameManager.GameLost();
			}
		}
	}
	
	/// <summary>
	/// Runs on the first Update after the Die clip ends; a death skill fires before the bar, child
	/// and object are destroyed.
	/// </summary>
	void ProcessDeath()
	{
		//apply skill when death
		if(m_skill.m_type == CommonSkill.ACTIVATION_TYPE_MON.ACT_BY_DEATH)
		{
			ApplySkill();
		}
		
		hpBar.SetParentObj(null);
		hpBar = null;
		
		Destroy(barObj);
		barObj = null;
		
		Destroy(m_child);
		m_child = null;
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Matching armor halves magical or physical damage with integer division, e.g. 25 becomes 12,
	/// and immunity to the attack's kind makes it 0. Fixed damage ignores armor and is zeroed only
	/// when both immunities are on.
	/// </summary>
	public int	CalcDmg(int nDmg, CommonSkill.ATTACK_TYPE attackType)
	{
		int	nCalDmg = nDmg;
		
		switch(attackType)
        {
            case CommonSkill.ATTACK_TYPE.Magical:
                if(m_bMDmgImmune)
				{
					nCalDmg = 0;
				}
				else if(m_armorType == CommonSkill.ARMOR_TYPE.Magical)
                {
                    nCalDmg = (nDmg * 5) / 10;
                }
                break;
            case CommonSkill.ATTACK_TYPE.Physical:
				if(m_bPDmgImmune)
				{
					nCalDmg = 0;
				}
				else if(m_armorType == CommonSkill.ARMOR_TYPE.Physical)
				{
                    nCalDmg = (nDmg * 5) / 10;
				}
                break;
            case CommonSkill.ATTACK_TYPE.Fixed:
				{
					if(m_bMDmgImmune && m_bPDmgImmune)
					{
						nCalDmg = 0;
					}
				}
                break;
        };
		
		return nCalDmg;
	}
	
	/// <summary>
	/// Returns false when the hit is evaded, e.g. m_fEvade 0.3 dodges about 30% of hits, or when
	/// the monster is already dying or dead, and true otherwise, even for zero damage. A shield
	/// soaks damage first and passes only the overflow to HP: a shield of 20 against 35 damage
	/// leaves the shield at 0 and HP down 15.
	/// </summary>
	public bool ApplyDmg(int nDmg, CommonSkill.ATTACK_TYPE attackType)
    {
		if(m_fEvade > Random.Range(0f, 1f))
		{
			return false;
		}
		
		if(m_state == Defines.MON_STATE.Dying || m_state == Defines.MON_STATE.Dead)
		{
			return false;
		}
		
		int		nCalDmg = CalcDmg(nDmg, attackType);
		
		if(m_nShield > 0)
		{
			m_nShield -= nCalDmg;
			
			if(m_nShield < 0)
			{
				m_nCurHp += m_nShield;
				m_nShield = 0;
			}
		}
		else
		{
			m_nCurHp -= nCalDmg;
		}
		
		if (m_nCurHp > 0)
        {
            Anim.Play("Hit");
			Anim.AnimationCompleted = HitCompleteDelegate;
			
			// A hit does not end a stun, as in HitCompleteDelegate.
			if(m_state != Defines.MON_STATE.Stunning && m_state != Defines.MON_STATE.Dead && m_state != Defines.MON_STATE.Dying)
			{
            	m_state = Defines.MON_STATE.Hitting;
			}
			
			StartCoroutine(ProcessFlash(0.1f));
			m_hitSound.Play();
			
			Shake(0.3f);
        }
        else
        {
            Die();
        }
		
		ProcessHpBar();
		
		return true;
    }
	
	/// <summary>
	/// Serves both lethal damage and kill auras. Reveals a hidden stealth monster, hands a carried
	/// treasure back, plays the Die clip whose end sets Dead, and tells the game manager the
	/// monster is gone.
	/// </summary>
	void Die()
	{
		if(m_bStealth && !m_bRevealed)
		{
			StealthOn(false);
		}
		
		m_nCurHp = 0;
        // A monster already dying (a killing hit that also carries a kill chance) dies only once.
        if (m_state != Defines.MON_STATE.Dying && m_state != Defines.MON_STATE.Dead)
        {
            if (m_bCarrying)
            {
                m_gameManager.ShowTreasure(gameObject);
            }

            Anim.Play("Die");
			StartCoroutine(ProcessFlash(0.1f));
			Anim.AnimationCompleted = DieCompleteDelegate;
            m_state = Defines.MON_STATE.Dying;
            m_gameManager.NotifyRemove(gameObject);
            m_dieSound.Play();
			
			Shake(0.2f);
        }
	}
	
	/// <summary>
	/// Shows current HP as a fraction of max, e.g. 40 of 160 shows 0.25.
	/// </summary>
	void	ProcessHpBar()
	{
		float fHpPercent = (float)m_nCurHp / (float)m_nHp;
		
		hpBar.UpdateDisplay(fHpPercent);
	}
}
