/*
 * Drives an info panel that shows either a character or a pixie, with its level, experience, skill
 * stats and a perk tree that can be trained. ResetInfoChar or ResetInfoPixie fills the panel and
 * sets the shared state that later calls rely on: selected, showPixie, nSelectedID and curPerkSet.
 * Restore undoes either one. Perk buttons call SetPopup with a slot from 1 to 9, which looks the
 * perk up in Defines.MyProfile.perkInfo and stores it in Perk. OnGet then validates that stored
 * perk, trains it, and saves the profile. SetPopup therefore has to succeed before OnGet runs.
 */
using UnityEngine;
using System.Collections.Generic;
using DataModels;

public class UICharInfo : MonoBehaviour
{
    //메인 매니저
    public MainManager manager;

    //경험치바
    public CHealthBar ExpBar;

    //레벨
    public UILabel LvText;

    //이름
    public UILabel Name;

    //캐릭터 보여줄 위치
    public GameObject  CharPos;
    /// <summary>
    /// These hold the character's transform from before ResetInfoChar moves it to CharPos, so
    /// Restore can put it back. They are only used for characters, never for pixies.
    /// </summary>
    private Vector3 vBackupPos;
    private Vector3 vBackupScale;

    //선택된 캐릭터
    GameObject selected;

    //특별기능 ( 탐색형 )
    public UILabel SpecialText;

    //경험치 범위 텍스트
    public UILabel ExpText;

    //스킬 정보
    public UILabel SkillName1;
    public UILabel Dmg1;
    public UILabel DmgType1;
    public UILabel CoolTime1;
    public UILabel Range1;
    public UILabel Targets1;
    public UILabel Type1;

    public UILabel SkillName2;
    public UILabel Dmg2;
    public UILabel DmgType2;
    public UILabel CoolTime2;
    public UILabel Range2;
    public UILabel Targets2;
    public UILabel Type2;

    public UILabel PixieText1;
    public UILabel PixieText2;

    public GameObject SkillButton;
    public GameObject PerkButton;
    public GameObject SetButton;

    /// <summary>
    /// Both colours are captured once in Awake. The tab handlers use them to mark which of the
    /// skill or perk tabs is selected.
    /// </summary>
    Color NormalColor;
    Color PressedColor;

    //사용 가능한 수련 횟수
    public UILabel ATCount;

    //퍼크 정보창
    public GameObject PerkPanel;
    public UILabel PerkName;
    public UILabel PerkDesc;
    public UILabel TrainingCost;
    public UISprite PerkIcon;

    /// <summary>
    /// Holds the perk most recently found by SetPopup. OnGet acts on this value, so it must follow
    /// a successful popup.
    /// </summary>
    PerkData Perk = new PerkData();

    //버튼
    public GameObject Button;

    //공지
    public GameObject Notice;

    public GameObject SkillPage;
    public GameObject PerkPage;

    public GameObject Popup;

    public GameObject Skill1;
    public GameObject Skill2;
    public GameObject Pixie;

    /// <summary>
    /// Each entry is indexed the same way as curPerkSet.perkDatas. The list needs at least as many
    /// entries as perkDatas, or the List indexer throws.
    /// </summary>
    public List<UISprite> PerkList = new List<UISprite>();


	// Use this for initialization
	void Awake ()
    {
        // The panel opens on the skill tab, with the notice and the perk popup hidden.
        Notice.SetActive(false);
        Popup.SetActive(false);
        PerkPage.SetActive(false);

        // The bar starts half full until a Reset call sets the real rate.
        ExpBar.UpdateDisplay(0.5f);

        // PressedColor comes from the button's hover colour, and NormalColor must be read before
        // the label colour is overwritten below.
        PressedColor = SkillButton.GetComponent<UIButton>().hover;
        // NormalColor is read here before the next line overwrites the label colour, so the skill
        // tab starts out marked as selected.
        NormalColor = SkillButton.GetComponentInChildren<UILabel>().color;
        SkillButton.GetComponentInChildren<UILabel>().color = PressedColor;
        SkillButton.GetComponentInChildren<UISprite>().spriteName = "Meun_button_select";

    }

    /// <summary>
    /// These references are cleared without destroying the objects. A spawned pixie is not
    /// destroyed here either.
    /// </summary>
    void OnDestroy()
    {
        manager = null;
        ExpBar = null;
        LvText = null;
        Name   = null;

        selected = null;

        SkillName1  = null;
        Dmg1        = null;
        DmgType1    = null;
        CoolTime1   = null;
        Range1      = null;
        Targets1    = null;
        Type1       = null;

        SkillName2  = null;
        Dmg2        = null;
        DmgType2    = null;
        CoolTime2   = null;
        Range2      = null;
        Targets2    = null;
        Type2       = null;
    }

    /// <summary>
    /// Records which Reset call ran last, so Restore knows whether to destroy a copy or restore a
    /// moved character.
    /// </summary>
    bool showPixie;
    public int nSelectedID;
    GameObject pixieData;
    /// <summary>
    /// Shows a pixie. The level, experience and special-ability texts are hidden, as are the skill
    /// and perk tabs, and the two effect name and text pairs come from the CPixie data. nSelectedID
    /// is not changed here.
    /// </summary>
    public void ResetInfoPixie(int nCharID)
    {
        showPixie = true;

        SetButton.SetActive(true);
        manager.ActivatePixieButton( false );

        SkillPage.SetActive(true);
        Skill1.SetActive(false);
        Skill2.SetActive(false);
        Pixie.SetActive(true);

        SkillButton.SetActive(false);
        PerkButton.SetActive(false);

        PerkPage.SetActive(false);

        // 주변에서 필요한 정보 가져옴
        selected = (GameObject)Instantiate(manager.m_pixieManager.GetComponent<PixieManager>().Spawn(nCharID), CharPos.transform.position, CharPos.transform.rotation);
        selected.transform.parent = CharPos.transform;
        // Translate defaults to local space, so this moves the clone one unit along its own
        // negative z before it is scaled up to 3×3.
        selected.transform.Translate(0, 0, -1);
        selected.transform.localScale = new Vector3(3, 3, 1);


        SpecialText.gameObject.SetActive(false);
        ExpText.gameObject.SetActive(false);

        CPixie info = selected.GetComponent<CPixie>();
        Name.text = info.data.name;

        ExpBar.gameObject.SetActive(false);
        LvText.text = string.Empty;

        SkillName1.text = info.data.effectName1;
        PixieText1.text = info.data.effectText1;

        SkillName2.text = info.data.effectName2;
        PixieText2.text = info.data.effectText2;
    }

    /// <summary>
    /// Unlike the pixie path, this uses the existing charObj rather than a copy. Its transform is
    /// backed up and then changed in place.
    /// </summary>
    public void ResetInfoChar(int nCharID, GameObject charObj)
    {
        showPixie = false;

        PerkPage.SetActive(false);
        SkillPage.SetActive(true);
        manager.ActivateCharButton( false );

        SetButton.SetActive(false);
        Skill1.SetActive(true);
        Skill2.SetActive(true);
        Pixie.SetActive(false);

        SkillButton.SetActive(true);
        PerkButton.SetActive(true);

        // IDs outside 0–7 leave the previous name on the label.
        switch(nCharID)
        {
            case 0:
                Name.text = "Tify";
                break;
            case 1:
                Name.text = "Bardo";
                break;
            case 2:
                Name.text = "Grumbo";
                break;

            case 3:
                Name.text = "Blufi";
                break;

            case 4:
                Name.text = "Pawl";
                break;

            case 5:
                Name.text = "Bella";
                break;

            case 6:
                Name.text = "Popo";
                break;

            case 7:
                Name.text = "Farkas";
                break;
        }

        nSelectedID = nCharID;

        selected = charObj;

        ExpText.gameObject.SetActive(true);

        int nLv = Defines.MyProfile.user.charData[nCharID].nLv;

        ExpBar.gameObject.SetActive(true);

        // Level 12 or above shows "Max" with a full bar. Below that, level 5 for example shows
        // "Lv.\n5" and the bar takes GetExpRate.
        if( nLv >= 12 )
        {
            LvText.text = "Lv.\nMax";
            ExpBar.UpdateDisplay(1.0f);
        }
        else
        {
            LvText.text = "Lv.\n" + nLv.ToString();
            ExpBar.UpdateDisplay(Defines.MyProfile.user.charData[nCharID].GetExpRate());
        }


        vBackupPos = charObj.transform.position;
        vBackupScale = charObj.transform.localScale;

        // The z value is fixed at -4.5 rather than taken from CharPos.
        charObj.transform.position = new Vector3(CharPos.transform.position.x, CharPos.transform.position.y, -4.5f);
        charObj.transform.localScale = new Vector3(2, 2, 1);

        // This call depends on nSelectedID and selected, which are both set above.
        UpdateSkillInfo();

        ATCount.text = Defines.MyProfile.user.charData[nSelectedID].nAvailableTraining.ToString();

        SetPerkData(nCharID);
    }

    /// <summary>
    /// Rebuilds both skill columns from the CFriend on selected. Damage is the base plus the level
    /// times the per-level increase: base 10, increase 2 and level 5 give 20. Cooldown is the fire
    /// rate times one minus the bonus: a rate of 2 with a bonus of 0.25 gives "1.5 sec". OnGet
    /// calls this again after GainPerk so the labels are rebuilt.
    /// </summary>
    void UpdateSkillInfo()
    {
        int nLv = Defines.MyProfile.user.charData[nSelectedID].nLv;

        CFriend info = selected.GetComponent<CFriend>();

        if ( info.m_bStealthFinder )
        {
            SpecialText.gameObject.SetActive(true);
        }
        else
        {
            SpecialText.gameObject.SetActive(false);
        }

        CommonSkill.CSkill normalSkill = info.m_normalSkill;
        CommonSkill.CSkill activeSkill = info.m_activeSkill;

        SkillName1.text = normalSkill.skillName;
        Dmg1.text = (normalSkill.m_nDmg + nLv * normalSkill.m_nDmgIncPerLv).ToString();
        DmgType1.text = normalSkill.m_attackType.ToString();

        float CoolTime =  normalSkill.m_fFireRate - normalSkill.m_fFireRate * normalSkill.m_fBonusFireRate;

        CoolTime1.text = CoolTime.ToString() + " sec";
        Range1.text = normalSkill.m_fSkillRange.ToString() + " m";
        Targets1.text = normalSkill.m_skillType2.ToString();
        Type1.text = GetOnHitText( normalSkill );

        string type;

        // Any activation type other than switch is labelled as active type.
        if(  info.m_aType == Defines.ACTIVATION_TYPE.ATYPE_SWITCH )
        {
            type = " (Switch type)";
        }
        else
        {
            type = " (Active type)";
        }

        SkillName2.text = activeSkill.skillName + type;
        Dmg2.text = (activeSkill.m_nDmg + nLv * activeSkill.m_nDmgIncPerLv).ToString();
        DmgType2.text = activeSkill.m_attackType.ToString();

         CoolTime = activeSkill.m_fFireRate - activeSkill.m_fFireRate * activeSkill.m_fBonusFireRate;

        CoolTime2.text = CoolTime.ToString() + " sec";
        Range2.text = activeSkill.m_fSkillRange.ToString() + " m";
        Targets2.text = activeSkill.m_skillType2.ToString();
        Type2.text = GetOnHitText(activeSkill);
    }

    /// <summary>
    /// The on-hit aura is checked first, for slow and then stun. Otherwise only the first chance
    /// entry decides the text, unknown chance types give "Variety", and an empty chance list gives
    /// "None".
    /// </summary>
    public string GetOnHitText(CommonSkill.CSkill skill)
    {
        if( skill.m_onHit.m_type == CommonSkill.AURA_TYPE.AURA_SLOW )
        {
            return "Slow";
        }
        else if( skill.m_onHit.m_type == CommonSkill.AURA_TYPE.AURA_STUN )
        {
            return "Stun";
        }
        else
        {
            if (skill.m_listChance.Count > 0)
            {
                switch (skill.m_listChance[0].type)
                {


                    case CommonSkill.CHANCE_TYPE.Aura_FireRate:
                    case CommonSkill.CHANCE_TYPE.Aura_DmgNRate:
                        return "Buff";

                    case CommonSkill.CHANCE_TYPE.Chance_Explode:
                        return "Explosion";

                    case CommonSkill.CHANCE_TYPE.Chance_Kill:
                        return "InstaKill";

                    case CommonSkill.CHANCE_TYPE.Chance_Pierce:
                        return "Piercing";

                    case CommonSkill.CHANCE_TYPE.Chance_Slow:
                        return "Slow";

                    case CommonSkill.CHANCE_TYPE.Chance_Stun:
                        return "Stun";

                    default:
                        return "Variety";
                }
            }
        }

        return "None";
    }

    PerkSet curPerkSet;

    public void SetPerkData( int nCharId )
    {
        // Loads the asset from Prefab/PerkSet/<id>. If it is missing, an error is logged and the
        // icons are left unchanged.
        curPerkSet = Resources.Load("Prefab/PerkSet/" + nCharId.ToString(), typeof(PerkSet)) as PerkSet;

        if (curPerkSet == null)
        {
            Debug.LogError("Perkset not exist!");
            return;
        }


        for( int i = 0; i < curPerkSet.perkDatas.Count; i++)
        {
            PerkList[i].spriteName = SetPerkIcon(curPerkSet.perkDatas[i].effect.effect);
        }

        RefreshPerkIcon(nCharId);
    }

    /// <summary>
    /// Maps an ability type to a sprite name. Several types share one sprite, and any type not
    /// listed gets "Style change".
    /// </summary>
    string SetPerkIcon( ABILITY_TYPE type )
    {
        switch (type)
        {
            case ABILITY_TYPE.None:
                {
                    return "Perk_icon";
                }

            case ABILITY_TYPE.Cooldown:
                {
                    return "Attack speed up";
                }

            case ABILITY_TYPE.AddRange:
                {
                    return "Range up";
                }
            case ABILITY_TYPE.ShowStealth:
                {
                    return "Find";
                }

            case ABILITY_TYPE.AddExplosion:
            case ABILITY_TYPE.AddExpRange:
            case ABILITY_TYPE.AddChanceExplosion:
                {
                    return "Bomb range";
                }
            case ABILITY_TYPE.FDmgUpAdd:
            case ABILITY_TYPE.FDmgConvrt:
                {
                    return "True damage";
                }


            case ABILITY_TYPE.AddStun:
            case ABILITY_TYPE.AddSlow:
            case ABILITY_TYPE.AddChanceStun:
            case ABILITY_TYPE.AddChanceSlow:
                {
                    return "CC";
                }

            case ABILITY_TYPE.AddCCTime:
                {
                    return "CC time up";
                }

            case ABILITY_TYPE.PDmgAdd:
            case ABILITY_TYPE.MDmgUpAdd:
            case ABILITY_TYPE.AddChanceCritical:
                {
                    return "Damage up";
                }
                    
            default:
                {
                    return "Style change";
                }
        }
    }

    //퍼크 시 아이콘 갱신
    public void RefreshPerkIcon(int nCharId)
    {
        // Owned perks use originalColor. An unowned perk at index 1, 2, 4 or 5 turns red if the
        // perk at the index before it is not owned, and green if it is. Other unowned perks are
        // green. For example, index 2 is red while index 1 is unowned. This needs curPerkSet from
        // SetPerkData.
        for ( int i = 0; i < curPerkSet.perkDatas.Count; i++)
        {
            //획득을 했을 때
            if(Defines.MyProfile.user.charData[nCharId].obtainPerkList.Contains(curPerkSet.perkDatas[i].nID))
            {
                PerkList[i].color = originalColor;
            }

            //획득하지 않았을 때
            else
            {
                //1, 2, 4, 5번째는 이전 단계 퍼크가 필요하다.
                if( i == 1 || i == 2 || i == 4 || i == 5 )
                {
                    //전단계 퍼크를 배우지 않았다면 빨간색으로 표시한다.
                    if (!Defines.MyProfile.user.charData[nCharId].obtainPerkList.Contains(curPerkSet.perkDatas[i - 1].nID))
                    {
                        PerkList[i].color = redColor;
                    }
                    else
                    {
                        PerkList[i].color = greenColor;
                    }
                }
                //이전 단계가 필요 없으므로 녹색으로 표시한다
                else
                {                    
                    PerkList[i].color = greenColor;
                }
            }
        }
    }


    /// <summary>
    /// These tint colours are assigned from outside this class and read by RefreshPerkIcon.
    /// </summary>
    public Color originalColor;
    public Color redColor;
    public Color greenColor;

    /// <summary>
    /// A pixie copy is destroyed, while a character goes back to its backed-up position and scale.
    /// This must follow one of the Reset calls, because selected is dereferenced on the character
    /// path.
    /// </summary>
    public void Restore()
    {
        if (showPixie)
        {
            Destroy(selected);
            selected = null;

            manager.ActivatePixieButton(true);
        }
        else
        {
            manager.ActivateCharButton(true);

            selected.transform.position = vBackupPos;
            selected.transform.localScale = vBackupScale;

            selected = null;
        }
    }


    // Update is called once per frame
    void Update ()
    {
	
	}


    /// <summary>
    /// Marks the skill tab as selected and hides the perk panel and perk page.
    /// </summary>
    public void OnSkillButton()
    {
        PerkPanel.SetActive(false);
        SkillButton.GetComponentInChildren<UISprite>().spriteName = "Meun_button_select";
        SkillButton.GetComponentInChildren<UILabel>().color = PressedColor;

        PerkButton.GetComponentInChildren<UISprite>().spriteName = "Meun_button";
        PerkButton.GetComponentInChildren<UILabel>().color = NormalColor;

        PerkPage.SetActive(false);
        SkillPage.SetActive(true);
    }


    /// <summary>
    /// Marks the perk tab as selected and shows the perk page and panel in place of the skills.
    /// </summary>
    public void OnPerkButton()
    {
        SkillButton.GetComponentInChildren<UILabel>().color = NormalColor;
        SkillButton.GetComponentInChildren<UISprite>().spriteName = "Meun_button";

        PerkButton.GetComponentInChildren<UILabel>().color = PressedColor;
        PerkButton.GetComponentInChildren<UISprite>().spriteName = "Meun_button_select";

        PerkPage.SetActive(true);
        PerkPanel.SetActive(true);
        SkillPage.SetActive(false);
    }


    /// <summary>
    /// The lookup key is nSelectedID times 10 plus the slot: character 3 with slot 2 gives 32. If
    /// no perk is found, Perk keeps its old value and a notice is shown.
    /// </summary>
    bool SetPopup( int perkID )
    {
        int nID = nSelectedID * 10 + perkID;

        if(Defines.MyProfile.perkInfo.ContainsKey(nID))
        {
            SkillButton.SetActive(false);
            PerkButton.SetActive(false);

            // TryGetValue replaces Perk with the found entry.
            Defines.MyProfile.perkInfo.TryGetValue(nID, out Perk);
            PerkName.text = Perk.name;
            PerkDesc.text = Perk.description;
            PerkIcon.spriteName = SetPerkIcon(Perk.effect.effect);
            TrainingCost.text = "cost : " + Perk.trainingCost.ToString() + " gold";

            PerkPage.SetActive(false);

            RefreshPerkIcon(nSelectedID);

            Popup.SetActive(true);
            // The popup starts at offScale and grows to full size over 0.1 seconds.
            Popup.transform.localScale = offScale;

            TweenScale.Begin(Popup, 0.1f , Vector3.one);

            return true;
        }
        else
        {
            SetNotice("Perk is not available!");
            return false;
        }
    }

    /// <summary>
    /// The two-argument constructor leaves z at 0.
    /// </summary>
    Vector3 offScale = new Vector3(0.1f , 0.1f);

    void OffPerkPopup()
    {
        Popup.SetActive(false);
    }

    /// <summary>
    /// The notice is shown at full alpha and fades to 0 over 4 seconds. It stays active afterwards.
    /// </summary>
    void SetNotice( string text )
    {
        Notice.SetActive(true);
        Notice.GetComponent<UILabel>().alpha = 1.0f;
        Notice.GetComponent<UILabel>().text = text;

        TweenAlpha.Begin(Notice, 4.0f, 0.0f);
    }

    /// <summary>
    /// Shrinks the popup over 0.1 seconds, then deactivates it through Invoke after the same delay.
    /// </summary>
    public void OnBack()
    {
        SkillButton.SetActive(true);
        PerkButton.SetActive(true);

        PerkPage.SetActive(true);
        Popup.transform.localScale = Vector3.one;

        TweenScale.Begin(Popup, 0.1f, offScale);
        Invoke("OffPerkPopup", 0.1f);
    }

    /// <summary>
    /// The popup is closed first, so every outcome below closes it. The checks run in order:
    /// already owned, no training left, not enough gold, then prerequisites. Only if all pass is
    /// anything spent.
    /// </summary>
    public void OnGet()
    {
        SkillButton.SetActive(true);
        PerkButton.SetActive(true);

        PerkPage.SetActive(true);
        Popup.transform.localScale = Vector3.one;

        TweenScale.Begin(Popup, 0.1f, offScale);
        Invoke("OffPerkPopup", 0.1f);

        if (Defines.MyProfile.user.charData[nSelectedID].obtainPerkList.Contains(Perk.nID))
        {
            SetNotice("Already having this perk!");
            return;
        }

        if ( Defines.MyProfile.user.charData[nSelectedID].nAvailableTraining <= 0 )
        {
            SetNotice("No available training!");
            return;
        }

        if ( Defines.MyProfile.user.nMoney < Perk.trainingCost)
        { 
            SetNotice("Not enough gold!");
            return;
        }

        // The last digit is the slot: perk 32 is slot 2, which requires 31.
        int id = Perk.nID % 10;

        if ( id == 2 || id == 3 || id == 5 || id == 6)
        {
            if (!Defines.MyProfile.user.charData[nSelectedID].obtainPerkList.Contains( Perk.nID - 1 ))
            {
                SetNotice("Can't train yet!");
                return;
            }
        }

        //3, 6번을 배울 때는 1,2번을 둘다 배워야 가능하다.
        if (id == 3 || id == 6)
        {
            if (!Defines.MyProfile.user.charData[nSelectedID].obtainPerkList.Contains( Perk.nID - 1 ) ||
                !Defines.MyProfile.user.charData[nSelectedID].obtainPerkList.Contains( Perk.nID - 2 ) )
            {
                SetNotice("Can't train yet!");
                return;
            }
        }          

        // Gold is deducted both in the profile and through manager.Gold, so the two stay in step.
        Defines.MyProfile.user.nMoney -= Perk.trainingCost;
        manager.Gold.Add(-Perk.trainingCost);

        Defines.MyProfile.user.charData[nSelectedID].nAvailableTraining -= 1;
        ATCount.text = Defines.MyProfile.user.charData[nSelectedID].nAvailableTraining.ToString();

        Defines.MyProfile.user.charData[nSelectedID].obtainPerkList.Add( Perk.nID );

        RefreshPerkIcon(nSelectedID);

        // The perk is applied to the live CFriend before the skill labels are rebuilt and the
        // profile is saved.
        selected.GetComponent<CFriend>().GainPerk(Perk.nID);

        UpdateSkillInfo();
        Defines.MyProfile.Save();
        SetNotice("Perk gained.");
    }

    /// <summary>
    /// Stores the shown pixie's ID as the selected one and saves. This relies on selected carrying
    /// a CPixie, which holds after ResetInfoPixie.
    /// </summary>
    public void OnSet()
    {
        Defines.MyProfile.user.SelectedPixieID = selected.GetComponent<CPixie>().data.nID;

        SetNotice(selected.GetComponent<CPixie>().data.name + " with you!");

        manager.SetSelectMark();
        Defines.MyProfile.Save();
    }

    /// <summary>
    /// Buttons map to slots: row 1 uses 1–3, row 2 uses 4–6, and the last three use 7–9.
    /// </summary>
    public void OnPerk1_1()
    {
        SetPopup(1);
    }

    public void OnPerk1_2()
    {
        SetPopup(2);
    }

    public void OnPerk1_3()
    {
        SetPopup(3);
    }

    public void OnPerk2_1()
    {
        SetPopup(4);
    }

    public void OnPerk2_2()
    {
        SetPopup(5);
    }

    public void OnPerk2_3()
    {
        SetPopup(6);
    }

    public void OnPerk3()
    {
        SetPopup(7);
    }

    public void OnPerk4()
    {
        SetPopup(8);
    }

    public void OnPerk5()
    {
        SetPopup(9);
    }
}
