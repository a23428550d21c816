/*
 * Runs one stage of a defence battle. Awake loads the stage, the map, the player, an optional
 * pixie and the wave list. Update then drives a four-second countdown, taps and drags, tutorials,
 * the treasure carrier and wave spawning each frame. Monsters made by Spawn sit in a ground list
 * or a flying list and leave it through NotifyRemove, which decides victory together with Update;
 * GameLost ends the stage from outside. Pause and Resume share fPauseStart, and Resume shifts
 * friends and the running wave by the paused span. A friend is placed through OnSpawnFriend,
 * DeployChar and a drag, then OnConfirmDeploy or OnCancelDeploy, and CalcResult turns kills and
 * quests into saved gold and experience.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DataModels;
using CommonSkill;
using UnityEngine;

public class CGameManager : MonoBehaviour
{
	/// <summary>
	/// -1 means nothing is being placed, a character ID means that friend is being dragged into
	/// place, and 100 means a sprite will be dropped on the next drag. The value is set through the
	/// SetDeployMode coroutine, so it changes 0.2s after the request.
	/// </summary>
	int m_nDeployMode = -1;
	Vector3 m_ClickedPos;
    public GameObject m_carrier;
    GameObject m_player;
    GameObject m_pDeploying;
    /// <summary>
    /// Every friend on the field, with the player added first at index 0. It is used for pausing,
    /// reward sharing, touch lookup and quest counts, so the player always counts as one character.
    /// </summary>
    List<GameObject> m_friends = new List<GameObject>();
    List<GameObject> m_groundMonsters = new List<GameObject>();
    List<GameObject> m_flyMonsters = new List<GameObject>();
    /// <summary>
    /// The subset of deployed friends with m_bStealthFinder set, checked each frame by
    /// CheckStealth.
    /// </summary>
    List<GameObject> m_StealthFinder = new List<GameObject>();
    /// <summary>
    /// Counts down 3, 2, 1, 0 and then -1 as Update shows Ready, 2, 1 and Go!. Resume refuses to
    /// run while it is above -1.
    /// </summary>
    public int nCountdown = 3;
    bool m_bTestMode;
    /// <summary>
    /// The time the current pause began. A nested pause keeps the earlier value, so the measured
    /// span covers the whole stop.
    /// </summary>
    float fPauseStart;
    bool bPause;
    /// <summary>
    /// The time of the current mouse press, or 0 when no press is pending, which is why Update also
    /// checks that it is above 0.01.
    /// </summary>
    float fDragStart;
    bool bDrag;
    bool bTutorialPause;
    /// <summary>
    /// True while the player's active skill is being aimed by a drag that started on the player.
    /// </summary>
    bool bDragBomb;
    bool isPushed;
    /// <summary>
    /// Cleared on the first treasure grab and never set again. The PERFECT_DEFENCE quest reads it.
    /// </summary>
    bool bPerfectDefence = true;
	
	public Defines.SoundObj SoundReadyGo;
	
	public GameObject PhysicEffect;
	public GameObject MagicEffect;
	public Material MatPhysic;
	public Material MatMasic;

	public Camera m_cam;
    public Camera uiCam;
    public CPath[] m_path1;
    GameObject m_monManager;
    GameObject m_friendManager;
    GameObject m_PixieManager;
    
    public GameObject m_Sprite;
    private int nSpriteCount = 0;
    
    CPixie Pixie;

    public GameObject PlayerPos;
    public GameObject m_treasure;
    float SpriteHeight;
    
    /// <summary>
    /// Filled by ReadWave and walked in list order by Update, so one wave finishes before the next
    /// starts.
    /// </summary>
    List<Wave> m_Wave = new List<Wave>();

    /// <summary>
    /// The sum of GetMaxMob over every loaded wave, computed in ReadWave.
    /// </summary>
    int maxMob = 0;
    int mobDeadCount = 0;
    bool bWaveDone;

    int nTotalExp;
    int nTotalGold;

    /// <summary>
    /// Kills of bSpecialUnit monsters. Other kills go to mobDeadCount.
    /// </summary>
    int specialKillCount = 0;
    int skillCount = 0;
    int touchCount = 0;

    bool gameOver = false;

    /// <summary>
    /// The time the running wave entered WAVE_GOING, moved forward by each pause. Sub-wave start
    /// times and the after-wave wait are measured from it.
    /// </summary>
    float CurWaveStartTime;

    GameObject fpsLabel;
    float fpsCheckTime;
    int m_fps;
	
    public TutorialManager tutorial;

    public UIButton MenuButton;
    
    public Defines.SoundObj WinSound;
    public Defines.SoundObj LostSound;
    
    public Defines.SoundObj UseSound;
    public Defines.SoundObj CoolSound;
    
    public UISprite ResultSprite;
    
    public TouchMark BombMarker;
    public GameObject RangeMarker;

    /// <summary>
    /// A ring of tap markers. markerCounter steps 0, 1, 2 and back to 0 over the array length, so
    /// each tap replays the oldest marker.
    /// </summary>
    public TouchMark[] marker = new TouchMark[3];
    int markerCounter;

    public UISlider BgmSlider;
    public UISlider SfxSlider;
    
    bool firstBgmSet = false;
    bool firstSfxSet = false;

    private void ReadWave(string str)
    {
        // The asset at Wave/<stage> holds a length-prefixed protobuf list (Base128 prefix) that is
        // merged into m_Wave.
        TextAsset asset = Resources.Load("Wave/" + str) as TextAsset;

        using (Stream stream = new MemoryStream(asset.bytes))
        {
            MySerializer serializer = new MySerializer();
            serializer.DeserializeWithLengthPrefix(stream, m_Wave, typeof(List<Wave>), ProtoBuf.PrefixStyle.Base128, 0);
        }

        // maxMob adds to its current value, so Awake zeroes it before LoadWaveData runs.
        foreach (Wave wave in m_Wave)
        {
            maxMob += wave.GetMaxMob();
        }
    }

    private void LoadWaveData(int nStageNum)
    {
        // Stage 0 loads no waves and turns on test mode. Awake then shows TestPanel and Update
        // shows the frame rate.
        if (nStageNum == 0)
        {
            m_bTestMode = true;
            return;
        }

        string str = nStageNum.ToString();
        ReadWave(str);
    }

    public GameObject DeployMenu;
    public GameObject ResultMenu;
    public GameObject TestPanel;
    public GameObject MenuPanel;
    public GameObject DeployPanel;
    public GameObject NoticeText;
    public GameObject WarningSign;
    public UIButton FriendButton;

    void ResumeWave(Wave wave, float pauseDuration)
    {
        // Only the running wave is timed from CurWaveStartTime, so only WAVE_GOING and WAVE_AFTER
        // are shifted. Example: a 3.5s pause moves a start of 20.0 to 23.5, so sub-wave timers
        // resume where they stopped. Update processes one non-done wave at a time, so at most one
        // wave is shifted.
        switch (wave.m_status)
        {
            case WAVE_STATUS.WAVE_GOING:
            case WAVE_STATUS.WAVE_AFTER:
                CurWaveStartTime += pauseDuration;
                break;
            case WAVE_STATUS.WAVE_WAITING:
            case WAVE_STATUS.WAVE_DONE:
            default:
                break;
        }
    }

    /// <summary>
    /// Returns -1 for a finished wave, 0 while paused and 1 otherwise. Update stops at the first
    /// wave that is not WAVE_DONE, so waves run one after another in list order.
    /// </summary>
    int ProcessWave(Wave wave)
    {
        // A finished wave reports -1 even while paused, so Update can skip past it. Waves that are
        // paused but not finished report 0 and still block the later waves.
        if (wave.m_status == WAVE_STATUS.WAVE_DONE)
            return -1;

        if (bPause || bTutorialPause)
            return 0;

        switch (wave.m_status)
        {
            case WAVE_STATUS.WAVE_GOING:
                if (ProcessSubWave(wave))
                {
                    wave.m_status = WAVE_STATUS.WAVE_AFTER;
                }
                break;
            case WAVE_STATUS.WAVE_AFTER:
                // The wait is counted from the wave's start, not from its last spawn. If the
                // spawns outlast m_fPreWatingTime, the wave becomes done on the next frame.
                if (CurWaveStartTime + wave.m_fPreWatingTime <= Time.timeSinceLevelLoad)
                {
                    wave.m_status = WAVE_STATUS.WAVE_DONE;
                }
                break;
            case WAVE_STATUS.WAVE_WAITING:
                // A waiting wave only starts its clock here. Spawning begins on the next frame
                // through WAVE_GOING.
                wave.m_status = WAVE_STATUS.WAVE_GOING;
                CurWaveStartTime = Time.timeSinceLevelLoad;
                break;
        }
        return 1;
    }

    bool ProcessSubWave(Wave wave)
    {
        // The result stays true only if every sub-wave has started and reached its m_nMaxMobCount.
        // A sub-wave that is still due to start or still spawning sets it to false.
        bool eof = true;
        float curTime = Time.timeSinceLevelLoad - CurWaveStartTime;

        for (int i = 0; i < wave.m_subWave.Count; ++i)
        {
            SubWave subWave = wave.m_subWave[i];

            if (curTime >= subWave.m_fStartTime && subWave.m_nCurMobCount < subWave.m_nMaxMobCount)
            {
                eof = false;
                float fElapsed = curTime - subWave.m_fStartTime;

                // A zero or tiny interval is replaced by 1.0s and written back into the sub-wave,
                // so later frames use it too.
                if (subWave.m_fSpawnInterval <= 0.001f)
                    subWave.m_fSpawnInterval = 1.0f;

                // Example: start 2.0 and interval 1.5. At curTime 2.5 the elapsed time is 0.5,
                // nCount is 0 and the count is 0, so the first branch spawns one. At 3.5 nCount is
                // 1, equal to the count, so a second spawns, and at 5.0 a third. At most one
                // monster spawns per sub-wave per frame.
                int nCount = (int)(fElapsed / subWave.m_fSpawnInterval);

                if (subWave.m_nCurMobCount == 0 && nCount == 0 && fElapsed > 0.001f)
                {
                    Spawn(subWave.m_nMobID, subWave.m_nMobLv, subWave.m_nPathID, subWave.m_nAltPathID);
                    ++subWave.m_nCurMobCount;
                }

                if (nCount == subWave.m_nCurMobCount)
                {
                    Spawn(subWave.m_nMobID, subWave.m_nMobLv, subWave.m_nPathID, subWave.m_nAltPathID);
                    ++subWave.m_nCurMobCount;
                }
            }
            else if (curTime < subWave.m_fStartTime)
                eof = false;
        }

        return eof;
    }

    public void Spawn(int nMobID, int nLv, int nPathID, int nAltPathID)
    {
        // The manager prefab is not instantiated. Only its MonsterManager is asked for the prefab
        // matching the ID.
        GameObject mon = m_monManager.GetComponent<MonsterManager>().SpawnMonster(nMobID);
        if (nAltPathID == 0)
        {
            nAltPathID = 1;
        }


        // A path ID of 0 or past the map's paths falls back to the first path, and so does
        // alternate path ID 0.
        if (nPathID == 0 || m_path1.GetLength(0) < nPathID)
        {
            nPathID = 1;
        }

        GameObject spawn;
        // One roll decides both the start point and the route. A monster with m_fCunningRate 0.3
        // and a roll of 0.2 takes the alternate path.
        float rand = UnityEngine.Random.Range(0f, 1f);
        spawn = (GameObject)GameObject.Instantiate(mon, m_path1[nPathID - 1].waypoints[0].position, this.transform.rotation);
        CMonster spawnCMon = spawn.GetComponent<CMonster>();
        
        if (spawnCMon.m_fCunningRate > rand)
        {
            spawn.transform.position = m_path1[nAltPathID - 1].waypoints[0].position;
        }
        spawnCMon.Init(nMobID, nLv, m_treasure.transform.position);
        spawnCMon.SetGM(this);

        // A flyer may start at the alternate start point, but it follows path nPathID if it is a
        // special unit and the first path otherwise.
        if (spawnCMon.m_bFly)
        {
            if (spawnCMon.bSpecialUnit)
            {
                spawnCMon.SetPath(m_path1[nPathID - 1].waypoints);
            }
            else
            {
                spawnCMon.SetPath(m_path1[0].waypoints);
            }

            // The lists are how the manager knows what is alive. Pause, targeting, stealth checks
            // and victory all walk them.
            m_flyMonsters.Add(spawn);
        }
        else
        {
            if (spawnCMon.m_fCunningRate > rand)
            {
                spawnCMon.SetPath(m_path1[nAltPathID - 1].waypoints);
            }
            else
            {
                spawnCMon.SetPath(m_path1[nPathID - 1].waypoints);
            }

            m_groundMonsters.Add(spawn);
        }


    }

    GameObject tileMap;
    /*! Awake & GamePlay 초기화
	*/
    void Awake()
    {
        // Stops the menu music. The stage track starts only at Go! in Update.
        Defines.MyProfile.BgmMgr.Stop();
        
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        // With no user loaded, a fresh profile is built with pixie 1 selected, so the scene can
        // also start without passing through earlier scenes.
        if (Defines.MyProfile.user == null)
        {
            Defines.MyProfile.user = new UserData();
            Defines.MyProfile.Init();
            Defines.MyProfile.user.SelectedPixieID = 1;
        }

        if (Defines.MyProfile.stageInfo == null)
        {
            // Stage data is read from Stage/<map ID> only when the profile holds none. The stage's
            // nRequiredSupplies sets how many friends DeployChar may place.
            TextAsset asset = Resources.Load("Stage/" + Defines.MyProfile.GetMapID().ToString()) as TextAsset;
            using (Stream stream  = new MemoryStream(asset.bytes))
            {
                MySerializer serializer = new MySerializer();
                Defines.MyProfile.stageInfo = (StageInfo)serializer.DeserializeWithLengthPrefix(stream, Defines.MyProfile.stageInfo, typeof(StageInfo), ProtoBuf.PrefixStyle.Base128, 0);
            }
            Defines.MyProfile.nAvailableCount = Defines.MyProfile.stageInfo.nRequiredSupplies;
        }
        
        // Volumes never saved are full, as in the main menu.
        Defines.MyProfile.BgmMgr.bgmVolume = PlayerPrefs.GetFloat("BgmVolume", 1.0f);
        Defines.MyProfile.BgmMgr.soundVolume = PlayerPrefs.GetFloat("SfxVolume", 1.0f);
        
        BgmSlider.sliderValue = Defines.MyProfile.BgmMgr.bgmVolume;
        SfxSlider.sliderValue = Defines.MyProfile.BgmMgr.soundVolume;

        // The map prefab must exist before anything reads PlayerPos, m_treasure or m_path1, which
        // are taken from its TileMap.
        GameObject tileMapPre = (GameObject)Resources.Load("Prefab/TileMap/" + Defines.MyProfile.GetMapID().ToString(), typeof(GameObject));
        tileMap = (GameObject) GameObject.Instantiate(tileMapPre);

        TileMap tileMapScript = tileMap.GetComponent<TileMap>();
        PlayerPos = tileMapScript.PlayerPos;
        m_treasure = tileMapScript.m_treasure;
        m_path1 = tileMapScript.m_path1;

        // The battle starts paused, with no units to freeze yet. This sets fPauseStart, which the
        // Resume at Go! measures from.
        Pause(false);
        
        m_monManager = Resources.Load("Prefab/Manager/MonManager") as GameObject;
        m_friendManager = Resources.Load("Prefab/Manager/FriendManager") as GameObject;
        m_PixieManager = Resources.Load("Prefab/Manager/PixieManager") as GameObject;

        maxMob = 0;
        m_carrier = null;
        gameOver = false;
        fpsLabel = GameObject.Find("Fps");

        // Perks must load before the player is built from FriendManager, since Init follows.
        Defines.MyProfile.LoadPerk(m_friendManager.GetComponent<FriendManager>().PerkDatas);

        m_player = (GameObject)GameObject.Instantiate
		(
			m_friendManager.GetComponent<FriendManager>().Spawn(0), 
			PlayerPos.transform.position, 
			PlayerPos.transform.rotation
		);
        // The player uses the level of charData[0].
        m_player.GetComponent<CFriend>().Init(this, Defines.MyProfile.user.charData[0].nLv );
        m_player.GetComponent<CFriend>().SetDeployMode(PLAY_MODE.GAME_MODE);
        m_friends.Add(m_player);

        // The marker's scale is a diameter, twice the active skill's hit radius: a radius of 50
        // gives a scale of 100.
        float fRadius = m_player.GetComponent<CFriend>().m_activeSkill.m_fHitRadius * 2.0f;

        RangeMarker.transform.localScale = new Vector3(fRadius, fRadius, 1.0f);
        RangeMarker.SetActive(false);
        if (Defines.MyProfile.user.SelectedPixieID > 0)
        {
            // The pixie sits 14 right of and 33 above the player, at z -2.
            Vector3 vPos = new Vector3(PlayerPos.transform.position.x + 14.0f, PlayerPos.transform.position.y + 33.0f, -2.0f);
            GameObject spawn = (GameObject)GameObject.Instantiate(m_PixieManager.GetComponent<PixieManager>().Spawn(Defines.MyProfile.user.SelectedPixieID), vPos, this.transform.rotation);
            Pixie = spawn.GetComponent<CPixie>();

            // One PerkEffect object carries the pixie's first effect and is then refilled for the
            // optional second effect. Each is applied to the player with GetPerkAbility(...,
            // true).
            PerkEffect perkEffect = new PerkEffect();
            perkEffect.effect = Pixie.data.effect1;
            perkEffect.effectValue = Pixie.data.effectValue1;
            perkEffect.duration = Pixie.data.effectDuration1;
            perkEffect.target = Pixie.data.target1;

            m_player.GetComponent<CFriend>().GetPerkAbility(perkEffect, true);

            if (Pixie.data.effect2 != ABILITY_TYPE.None)
            {
                perkEffect.effect = Pixie.data.effect2;
                perkEffect.effectValue = Pixie.data.effectValue2;
                perkEffect.duration = Pixie.data.effectDuration2;
                perkEffect.target = Pixie.data.target2;

                m_player.GetComponent<CFriend>().GetPerkAbility(perkEffect, true);
            }
        }

        // This must run before the m_bTestMode check below, because stage 0 sets that flag here.
        LoadWaveData(Defines.MyProfile.nCurStage);

        ResultSprite.gameObject.SetActive(false);
        
        TestPanel.SetActive(false);
        MenuPanel.SetActive(false);
        
        // Alpha is reset to 1 on panels that are hidden, so they are fully visible when shown
        // later.
        MenuPanel.GetComponent<UIPanel>().alpha = 1.0f;
        
        DeployPanel.SetActive(false);
        DeployPanel.GetComponent<UIPanel>().alpha = 1.0f;
        DeployMenu.GetComponent<DeployMenu>().Init();
        DeployMenu.SetActive(false);
        DeployMenu.GetComponent<UIPanel>().alpha = 1.0f;

        ResultMenu.SetActive(false);
        ResultMenu.GetComponent<UIPanel>().alpha = 1.0f;

        WarningSign.SetActive(false);

        NoticeText.SetActive(false);

        if (m_bTestMode)
        {
            TestPanel.SetActive(true);

            GameObject fCount = GameObject.Find("FCount");
            fCount.GetComponent<UILabel>().text = m_friends.Count.ToString();
        }

        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;

        // ChangeAspect sets the viewport rectangles and the two lines after fix both cameras at
        // 1.8:1, so every screen shows the same playfield with bars at the sides.
        ChangeAspect();
        

        uiCam.aspect = 1.8f;
        m_cam.aspect = 1.8f;
        
        // ROAD ignores every layer named here, including itself. MONSTER and BULLET ignore their
        // own kind, and Default ignores the unit layers.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("ROAD"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("ROAD"), LayerMask.NameToLayer("ROAD"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("MONSTER"), LayerMask.NameToLayer("ROAD"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("MONSTER"), LayerMask.NameToLayer("MONSTER"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("BULLET"), LayerMask.NameToLayer("ROAD"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("BULLET"), LayerMask.NameToLayer("BULLET"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("FRIEND"), LayerMask.NameToLayer("BULLET"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("FRIEND"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("BULLET"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("MONSTER"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("ROAD"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("TREASURE"), LayerMask.NameToLayer("ROAD"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("TREASURE"), LayerMask.NameToLayer("BULLET"), true);

        Input.multiTouchEnabled = false;
    }

    void OnDestroy()
    {
        // The perk list lives on the shared profile, so it is emptied when the battle scene goes.
        Defines.MyProfile.perkInfo.Clear();
        
        m_carrier = null;
        m_friends.Clear();
        m_groundMonsters.Clear();
        m_flyMonsters.Clear();
        m_player = null;
        m_pDeploying = null;
		SoundReadyGo = null;
        this.m_cam = null;
        uiCam = null;
        m_path1 = null;
        m_monManager = null;
        m_friendManager = null;
        m_Sprite = null;
        PlayerPos = null;
        m_treasure = null;
        // Each wave gets its own OnDestroy before the list is cleared.
        foreach( Wave w in m_Wave )
        {
            w.OnDestroy();
        }
        m_Wave.Clear();
        fpsLabel = null;
        DeployMenu = null;
        ResultMenu = null;
        TestPanel = null;
        MenuPanel = null;
        DeployPanel = null;
        NoticeText = null;
        WarningSign = null;
        FriendButton = null;
        MenuButton = null;
        WinSound = null;
        LostSound = null;
    }

    public void UsePixieSkill()
    {
        if (Pixie)
        {
            Pixie.UseSkill();
        }
    }

    private void ChangeAspect()
	{
        // Example: 1920x1080 gives a screen rate of 1.777 and a kept rate of 0.987, so the height
        // is 0.987 and y is 0.0065, a thin band above and below. A 2.0 screen gives 1.111, a width
        // of 0.9 and x 0.05, bars on the sides.
        float fWidthRate = 1.8f;
        float fScreenRate = (float)Screen.width / (float)Screen.height;
		
		float fRetainRate = fScreenRate / fWidthRate;
		
		// A screen narrower than 1.8 keeps full width and shrinks the height, centred vertically.
		// A wider one keeps full height and shrinks the width, centred horizontally.
		if( fRetainRate < 1 )
		{
			Rect rect = m_cam.camera.rect;
			rect.width  = 1.0f;
			rect.height = fRetainRate;
			rect.x      = 0;
			rect.y      = (1 - fRetainRate ) / 2.0f;
            m_cam.camera.rect = rect;

            rect = uiCam.camera.rect;
            rect.width = 1.0f;
            rect.height = fRetainRate;
            rect.x = 0;
            rect.y = (1 - fRetainRate) / 2.0f;
            uiCam.camera.rect = rect;
		}
		else
		{
            float fScaleRate = 1f / fRetainRate;

            Rect rect = m_cam.camera.rect;
            rect.width = fScaleRate;
            rect.height = 1.0f;
            rect.x = (1 - fScaleRate) / 2.0f;
            rect.y = 0;
            m_cam.camera.rect = rect;

            rect = uiCam.camera.rect;
            rect.width = fScaleRate;
            rect.height = 1.0f;
            rect.x = (1 - fScaleRate) / 2.0f;
            rect.y = 0;
            uiCam.camera.rect = rect;
		}
	}
		
    IEnumerator SetDeployMode(int nFriendID)
    {
        // The 0.2s delay means Update and OnDrag keep treating deployment as inactive for a few
        // frames after the request.
        yield return new WaitForSeconds(0.2f);
        m_nDeployMode = nFriendID;
    }

    IEnumerator SetResume(float fTime)
    {
        // Resume(false) still gives up if a menu or panel is active when the delay ends, so
        // callers wait until their panel's hide has run.
        yield return new WaitForSeconds(fTime);
        Resume(false);
    }
	
    private void CheckStealth( )
    {
        // Every finder checks every stealth monster. A monster within m_fSenseRange, with equality
        // counting as inside, gets StealthOn(false) if not yet revealed; one outside gets
        // StealthOn(true) if revealed. The m_bRevealed checks keep the calls from repeating each
        // frame.
        foreach (GameObject finder in m_StealthFinder)
        {
            foreach( GameObject go in m_flyMonsters )
            {
                CMonster mon = go.GetComponent<CMonster>();
                if( mon.m_bStealth )
                {
                    if (finder.GetComponent<CFriend>().m_fSenseRange < Vector3.Distance(finder.transform.position, go.transform.position)) 
                    {
                        if (mon.m_bRevealed)
                            mon.StealthOn(true);
                    }
                    else
                    {
                        if (!mon.m_bRevealed)
                            mon.StealthOn(false);
                    }
                }
            }
            foreach (GameObject go in m_groundMonsters)
            {
                CMonster mon = go.GetComponent<CMonster>();
                if (mon.m_bStealth)
                {
                    if (finder.GetComponent<CFriend>().m_fSenseRange < Vector3.Distance(finder.transform.position, go.transform.position))
                    {
                        if (mon.m_bRevealed)
                            mon.StealthOn(true);
                    }
                    else
                    {
                        if (!mon.m_bRevealed)
                            mon.StealthOn(false);
                    }
                }
            }
        }
    }
    
    private void Update()
    {
        
        CheckStealth();

        // Once per second in test mode, this shows 1/deltaTime for that single frame, e.g. 0.02s
        // gives 50. The label is written only when the value changes.
        if (m_bTestMode && fpsCheckTime <= Time.timeSinceLevelLoad)
        {
            fpsCheckTime = Time.timeSinceLevelLoad + 1;
            int fps = (int)(1 / Time.deltaTime);
            if (m_fps != fps)
            {
                fpsLabel.GetComponent<UILabel>().text = "Fps: " + fps.ToString();
            }
            m_fps = fps;
        }

        // The else-if chain moves at most one step per frame, at 1, 2, 3 and 4 seconds after load.
        // The early returns in Resume keep the game frozen until nCountdown is -1, so it must be
        // set before Resume(false).
        if (nCountdown >= 0)
        {
        	if( nCountdown == 3 && Time.timeSinceLevelLoad >= 1 )
			{
				SoundReadyGo.Play();
				Notice("Ready");
				nCountdown = 2;
			}
            else if (nCountdown == 2 && Time.timeSinceLevelLoad >= 2)
            {
                Notice(nCountdown.ToString());
                nCountdown = 1;
            }
            else if (nCountdown == 1 && Time.timeSinceLevelLoad >= 3)
            {
                Notice(nCountdown.ToString());
                nCountdown = 0;
            }
            else if (nCountdown == 0 && Time.timeSinceLevelLoad >= 4)
            {
                Notice("Go!");
                nCountdown = -1;
                Resume(false);
                
                Defines.MyProfile.BgmMgr.Init();
                // Listed stages pick music track 3 or 2, and every other stage plays track 1.
                switch(Defines.MyProfile.nCurStage)
                {
                    default:
                        Defines.MyProfile.BgmMgr.Play(1);
                        break;
                    case 13:
                    case 21:
                    case 25:
                    case 29:
                    case 33:
                    case 37:
                    case 40:
                    case 41:
                        Defines.MyProfile.BgmMgr.Play(3);
                        break;
                    case 30:
                    case 31:
                    case 32:
                    case 34:
                    case 35:
                    case 36:
                    case 38:
                    case 39:
                        Defines.MyProfile.BgmMgr.Play(2);
                        break;
                }
            }
        }


        // After a win or loss, input, tutorials, carrier tracking and waves stop, but the
        // countdown and stealth checks above still run.
        if (gameOver)
            return;

        // A press held at least 0.1s becomes a drag: a press at 5.0s starts dragging on the first
        // frame at or after 5.1s. DragOver on release sets fDragStart back to 0.
        if (fDragStart + 0.1f <= Time.timeSinceLevelLoad && fDragStart > 0.01f && !bDrag)
        {
            DragStart();
        }

        if (Input.GetMouseButtonUp(0) && isPushed)
        {
            isPushed = false;
            // A release can close a tutorial step and then, in the same frame, act as a normal tap
            // if nothing else is paused.
            if (bTutorialPause && tutorial.CanEnd() )
            {
                tutorial.EndTutorial();
                Resume(true);
            }
            if (!bPause && !bTutorialPause)
            {
				m_ClickedPos = m_cam.ScreenToWorldPoint( Input.mousePosition );
								
                marker[markerCounter].Play(m_ClickedPos);
                markerCounter++;
                if (markerCounter >= marker.GetLength(0))
                {
                    markerCounter = 0;
                }
                m_ClickedPos.z = -10;
                // Taps act on units only when no placement is pending and the deploy menu is
                // closed. They use z -3 for touch lookup.
                if (m_nDeployMode == -1 && !DeployMenu.activeInHierarchy)
                {
                    GameObject target = null;
                    m_ClickedPos.z = -3;
                    // butMe = true skips the player, so a tap near the player goes to
                    // UseNormalSkill instead.
                    target = GetTouchedFriend(m_ClickedPos, true);
                    if (target)
                    {
                        if (target.GetComponent<CFriend>().OnTouchMe())
                        {
                            UseSound.Play();
                            ++skillCount;
                        }
                        else
                        {
                            CoolSound.Play();
                        }
                    }
                    else if (!bDragBomb)
                    {
                        if (m_player.GetComponent<CFriend>().UseNormalSkill(m_ClickedPos))
                            ++skillCount;
                    }

                    // Releasing a bomb drag fires the active skill at the release point and hides
                    // the range marker. The normal-skill branch above was skipped for it.
                    if (bDrag)
                    {
                        if (bDragBomb)
                        {
                            if (m_player.GetComponent<CFriend>().UseActiveSkill(m_ClickedPos))
                                ++skillCount;
                            bDragBomb = false;

                            BombMarker.Play(m_ClickedPos);

                            RangeMarker.transform.position = m_ClickedPos;
                            RangeMarker.SetActive(false);
                        }
                    }
                }
            }
            // Every release ends any drag and clears the press time, whether or not the tap was
            // used.
            DragOver();
        }
        else if (Input.GetMouseButtonDown(0) && !isPushed && !DeployMenu.activeInHierarchy)
		{
            isPushed = true;
			fDragStart = Time.timeSinceLevelLoad;
		}
		
        ProcessTutorial();
		
        if (bDrag)
        {
            OnDrag();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnMenu();
        }

        // While a monster carries the treasure, the treasure moves with it each frame and the
        // warning sign floats SpriteHeight above it.
        if (m_carrier)
        {
            WarningSign.transform.position = new Vector3(m_carrier.transform.position.x, m_carrier.transform.position.y + SpriteHeight, WarningSign.transform.position.z);
            m_treasure.transform.position = m_carrier.transform.position;
        }

        // bWaveDone becomes true only when every wave reports WAVE_DONE. NotifyRemove needs that
        // together with zero live monsters to declare a win.
        bool bWaveRemaining = false;
        // The loop breaks at the first wave that is not done, so later waves wait and only one
        // wave advances per frame.
        for (int i = 0; i < m_Wave.Count; ++i)
        {
            Wave wave = m_Wave[i];
            if (ProcessWave(wave) >= 0)
            {
                bWaveRemaining = true;
                break;
            }
        }
        if (!bWaveRemaining)
        {
            // The last wave ending with no monster left wins here, as no death is left to check it.
            if (!bWaveDone && m_Wave.Count > 0 && m_flyMonsters.Count + m_groundMonsters.Count == 0 && m_carrier == null)
            {
                GameWin();
            }
            bWaveDone = true;
        }
        else
            bWaveDone = false;
    }

    void DragStart()
    {
        bDrag = true;
        m_ClickedPos = m_cam.ScreenToWorldPoint(Input.mousePosition);
        m_ClickedPos.z = -3;
        // The bomb aim starts only if the press began within the player's pick radius and the
        // player's OnTouchMe succeeds. Otherwise the drag just moves the pointer.
        if (GetTouchMe(m_ClickedPos) && m_player.GetComponent<CFriend>().OnTouchMe())
        {
            BombMarker.InitBomb(m_ClickedPos);

            RangeMarker.transform.position = m_ClickedPos;
            RangeMarker.SetActive(true);

            bDragBomb = true;
        }
    }

    void DragOver()
    {
        fDragStart = 0;
        bDrag = false;
    }

    void OnDrag()
    {
        m_ClickedPos = m_cam.ScreenToWorldPoint(Input.mousePosition);
        m_ClickedPos.z = -3;
        // In placement mode, mode 100 drops one sprite at the pointer and ends placement. Any
        // other mode moves the friend being placed to the pointer at z 0.
        if (m_nDeployMode >= 0)
        {
            if (m_ClickedPos.y > Screen.height)
            {
                m_ClickedPos.y = Screen.height;
            }

            if (m_ClickedPos.x > Screen.width)
            {
                m_ClickedPos.x = Screen.width;
            }
            
            m_ClickedPos.z = 0;
            if (m_nDeployMode == 100)
            {
                GameObject spawn = (GameObject)GameObject.Instantiate(m_Sprite, GetClickedPos(), m_player.transform.rotation);
                spawn.GetComponent<tk2dSpriteAnimator>().playAutomatically = true;
                nSpriteCount++;
                GameObject sCount = GameObject.Find("SCount");
                sCount.GetComponent<UILabel>().text = nSpriteCount.ToString();

                m_nDeployMode = -1;
            }
            else
            {
                m_pDeploying.transform.position = new Vector3(m_ClickedPos.x, m_ClickedPos.y, 0);
            }
        }
        else if (bDragBomb)
        {
            BombMarker.Keep(m_ClickedPos);
            RangeMarker.transform.position = m_ClickedPos;
        }
    }

    public Vector3 GetClickedPos()
    {
        return m_ClickedPos;
    }

    public bool HideTreasure(GameObject caller)
    {
        // Only one monster can carry the treasure. Later callers get false until ShowTreasure
        // frees it. Each grab counts toward touchCount and spoils a perfect defence.
        if (m_carrier == null)
        {
            ++touchCount;

			WarningSign.SetActive(true);
            bPerfectDefence = false;
            m_carrier = caller;
            Bounds bounds = m_carrier.GetComponent<CMonster>().m_animation.GetComponent<tk2dSprite>().GetBounds();
            float fSc = m_carrier.GetComponent<CMonster>().m_animation.transform.localScale.y;

            // The sprite's bounds height times its local y scale, e.g. 40 * 1.5 = 60, places the
            // warning sign just above the carrier.
            SpriteHeight = bounds.size.y * fSc;

            m_treasure.renderer.enabled = false;
            return true;
        }
        return false;
    }

    public bool ShowTreasure(GameObject caller)
    {
        // Only the current carrier can drop the treasure. It is left wherever Update last moved
        // it, and every monster is then sent toward that spot.
        if (m_carrier == caller)
        {
            WarningSign.SetActive(false);
            m_carrier = null;
            m_treasure.renderer.enabled = true;

            ResetTreasurePosition(caller);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Every monster's target becomes the treasure's position with z set to 0. Only flyers also
    /// rebuild their path with SetPath.
    /// </summary>
    public void ResetTreasurePosition(GameObject caller)
    {
        foreach (GameObject go in m_groundMonsters)
        {
            go.GetComponent<CMonster>().m_targetPosition = m_treasure.transform.position;
            go.GetComponent<CMonster>().m_targetPosition.z = 0;
        }

        foreach (GameObject go in m_flyMonsters)
        {
            go.GetComponent<CMonster>().m_targetPosition = m_treasure.transform.position;
            go.GetComponent<CMonster>().m_targetPosition.z = 0;
            go.GetComponent<CMonster>().SetPath();
        }
    }

    public void NotifyRemove(GameObject dead)
    {
        // The list is chosen by m_bFly, matching the list Spawn added the monster to.
        if (dead.GetComponent<CMonster>().m_bFly)
        {
            m_flyMonsters.Remove(dead);
        }
        else
        {
            m_groundMonsters.Remove(dead);
        }

        // Every friend drops the dead monster from its own tracking.
        foreach (GameObject go in m_friends)
        {
            go.GetComponent<CFriend>().RemoveDead(dead);
        }
        
        if (dead.GetComponent<CMonster>().bSpecialUnit)
        {
            ++specialKillCount;
        }
        else
        {
            ++mobDeadCount;
        }
        // Experience and gold are summed raw here. CalcResult applies the quest and bonus rates at
        // the end.
        nTotalExp += dead.GetComponent<CMonster>().GetExp();
        nTotalGold += dead.GetComponent<CMonster>().GetGold();

        int nRemain = m_flyMonsters.Count + m_groundMonsters.Count;
        
        // Victory needs every wave finished and no monster left alive, and not the carrier's escape.
        if (bWaveDone && nRemain == 0 && m_carrier == null)
        {
            GameWin();
        }
    }
    
    /// <summary>
    /// This appends to tmpList without clearing it. A monster counts if the distance to its
    /// collider centre is at most fRadius plus the collider radius: with a radius of 30 and a
    /// collider of 10, one 35 away is included. With IsForTargeting, stealthed monsters are left
    /// out unless revealed.
    /// </summary>
    public void GetMonsterInRadius(Vector3 vPos, float fRadius, SKILL_TYPE2 type, ref List<GameObject> tmpList, bool IsForTargeting = false)
    {
        if ((type == SKILL_TYPE2.Ground) || (type == SKILL_TYPE2.Both))
        {
            foreach (GameObject go in m_groundMonsters)
            {
                SphereCollider col = go.GetComponent<SphereCollider>();
                if( Vector3.Distance(vPos, go.transform.position + col.center) <= fRadius + col.radius )
                {
                	if( IsForTargeting )
                	{
                		CMonster mon = go.GetComponent<CMonster>();
                		if( !mon.m_bStealth || mon.m_bRevealed )
                			tmpList.Add(go);
                	}
                	else
	                    tmpList.Add(go);
                }
            }
        }

        if ((type == SKILL_TYPE2.Air) || (type == SKILL_TYPE2.Both))
        {
            foreach (GameObject go in m_flyMonsters)
            {
                SphereCollider col = go.GetComponent<SphereCollider>();
                if( Vector3.Distance(vPos, go.transform.position + col.center) <= fRadius + col.radius )
                {
                 	if( IsForTargeting )
                	{
                		CMonster mon = go.GetComponent<CMonster>();
                		if( !mon.m_bStealth || mon.m_bRevealed )
                			tmpList.Add(go);
                	}
                	else
	                    tmpList.Add(go);
                }
            }
        }
    }

	public void GetFriendInRadius(Vector3 vPos, float fRadius, ref List<GameObject> tmpList )
	{
		foreach (GameObject go in m_friends)
		{
			// The same overlap test as for monsters, using each friend's m_fPickRadius in place of
			// a collider.
			if( Vector3.Distance(vPos, go.transform.position) <= fRadius + go.GetComponent<CFriend>().m_fPickRadius )
			{
				tmpList.Add(go);
			}
		}
	}
	
    public bool GetTouchMe(Vector3 vTouched)
    {
        float dis = Vector3.Distance(vTouched, m_player.GetComponent<CFriend>().GetCenter());
        if (dis <= m_player.GetComponent<CFriend>().m_fPickRadius)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the friend whose centre is nearest the touch, among those within their own pick
    /// radius. The strict comparison keeps the earlier friend in the list on a tie. Returns null
    /// when none is in reach.
    /// </summary>
    public GameObject GetTouchedFriend(Vector3 vTouched, bool butMe)
    {
        GameObject target = null;
        float minDis = 0;
        foreach (GameObject go in m_friends)
        {
            if (butMe && go == m_player)
                continue;

            float dis = Vector3.Distance(vTouched, go.GetComponent<CFriend>().GetCenter());
            if (dis <= go.GetComponent<CFriend>().m_fPickRadius)
            {
                if (target == null)
                {
                    target = go;
                    minDis = dis;
                }
                else if (dis < minDis)
                {
                    target = go;
                    minDis = dis;
                }
            }
        }
        return target;
    }
 
    public void PlaySound( AudioClip clip )
    {
        // Plays through NGUI at half volume and normal pitch.
        NGUITools.PlaySound( clip, 0.5f, 1.0f );
    }

    private void CalcResult(bool IsCleared)
    {
        ResultPopup resultPopup = ResultMenu.GetComponent<ResultPopup>();
        resultPopup.Init();

        bool bCleared1 = false;
        bool bCleared2 = false;
        bool bCleared3 = false;

        if( IsCleared )
        {
            StageInfoS clearedStage = null;
            bool bQ1 = false;
            bool bQ2 = false;
            bool bQ3 = false;

            // The stage's saved record is looked up by ID. Quests already cleared there set bQ
            // flags and are not checked again, so only new clears set bCleared flags.
            foreach( StageInfoS s in Defines.MyProfile.user.ClearedStage )
            {
                if(s.nID == Defines.MyProfile.stageInfo.nID)
                {
                    clearedStage = s;
                    break;
                }
            }

            if( clearedStage != null )
            {
                if( !clearedStage.Quest1Cleared )
                {
                    if( CheckQuest(Defines.MyProfile.stageInfo.quest1) )
                        bCleared1 = clearedStage.Quest1Cleared = true;
                }
                else
                    bQ1 = true ;

                if( !clearedStage.Quest2Cleared ) 
                {
                    if( CheckQuest(Defines.MyProfile.stageInfo.quest2) )
                        bCleared2 = clearedStage.Quest2Cleared = true;
                }
                else
                    bQ2 = true ;

                if( !clearedStage.Quest3Cleared )
                {
                    if( CheckQuest(Defines.MyProfile.stageInfo.quest3) )
                        bCleared3 = clearedStage.Quest3Cleared = true;
                }
                else
                    bQ3 =true ;
            }
            else
            {
                // The first clear of a stage creates its record with whatever quests pass now.
                clearedStage = new StageInfoS();
                clearedStage.nID = Defines.MyProfile.stageInfo.nID;

                if( CheckQuest(Defines.MyProfile.stageInfo.quest1) )
                {
                    bCleared1 = true;
                    clearedStage.Quest1Cleared = true;
                }

                if( CheckQuest(Defines.MyProfile.stageInfo.quest2) )
                {
                    bCleared2 = true;
                    clearedStage.Quest2Cleared = true;
                }

                if( CheckQuest(Defines.MyProfile.stageInfo.quest3) )
                {
                    bCleared3 = true;
                    clearedStage.Quest3Cleared = true;
                }

                Defines.MyProfile.user.ClearedStage.Add( clearedStage );
            }
            resultPopup.SetQuest(clearedStage, bQ1, bQ2, bQ3, bCleared1, bCleared2, bCleared3);	
        }

        // Each newly cleared quest adds 0.2. Example: exp 1000, gold 300, two new quests give a
        // rate of 1.4 and exp 1400. Gold becomes 300 + 1400/20 = 370, and with a 0.1 supply bonus
        // 370 * 1.5 = 555. On a loss the rate stays 1.0 and quests are skipped, but rewards still
        // apply.
        float fRate = 1.0f;
		if( bCleared1 ) fRate = fRate + 0.2f;
		if( bCleared2 ) fRate = fRate + 0.2f;
		if( bCleared3 ) fRate = fRate + 0.2f;

		float fSupplyRate = 0f;
		foreach (GameObject go in m_friends)
        {
        	if( go.GetComponent<CFriend>().m_fBonusGoldRate > 0 )			
				fSupplyRate = fSupplyRate + go.GetComponent<CFriend>().m_fBonusGoldRate;
        }

        nTotalExp = (int)((float)nTotalExp * fRate);
        nTotalGold += nTotalExp / 20;
        nTotalGold = (int)((float)nTotalGold * (fRate + fSupplyRate ) );
		resultPopup.SetResources( nTotalGold, nTotalExp );
        Defines.MyProfile.user.nMoney += nTotalGold;
        // Experience is split evenly, using integer division, over every friend including the
        // player: 1400 over 2 friends is 700 each.
        int nPiece = nTotalExp / m_friends.Count;

        // The pre-reward levels and bars are sent first, so the popup gets the values from before
        // AddExp changes them below. Level 12 and above shows a full bar.
        foreach (GameObject go in m_friends)
        {
            int id = go.GetComponent<CFriend>().m_nID;
            foreach (CharInfo charinfo in Defines.MyProfile.user.charData)
            {
                if (charinfo.nID == id)
                {
                    if (charinfo.nLv >= 12)
                    {
                        resultPopup.SetBeforeCharData(charinfo.nID, charinfo.nLv, 1.0f);
                    }
                    else
                    {
                        resultPopup.SetBeforeCharData(charinfo.nID, charinfo.nLv, charinfo.GetExpRate());
                    }
                }
            }
        }
        
        foreach (GameObject go in m_friends)
        {
            int id = go.GetComponent<CFriend>().m_nID;
            int nExp = 0;
            foreach (CharInfo charinfo in Defines.MyProfile.user.charData)
            {
                if (charinfo.nID == id)
                {
                    if (go.GetComponent<CFriend>().m_fBonusExpRate > 0)
                    {
                        // A friend's bonus raises its share: 700 with a 0.2 bonus gives 840.
                        nExp = (int)((float)nPiece * (1.0f + go.GetComponent<CFriend>().m_fBonusExpRate));
                    }
                    else
                        nExp = nPiece;

                    bool isLevelUp = false;
					int nLv = charinfo.nLv;
                    // Characters at level 12 or above gain no experience.
                    if (nLv < 12)
                    {
                        if (charinfo.AddExp(nExp) > 0)
                        {
                            isLevelUp = true;
                        }
                        
                        // Training points are added only when the new level is even: level 3 to 4
                        // adds 1, but 3 to 5 adds none.
                        int gap = charinfo.nLv - nLv;
                        if (gap > 0 && charinfo.nLv % 2 == 0)
                            charinfo.nAvailableTraining += gap;

                        if (gap > 0 && charinfo.nID == 0 && charinfo.nLv == 2)
                            Defines.MyProfile.bFirstLevelup = true;

                        resultPopup.SetCharData(charinfo.nID, charinfo.nLv, charinfo.GetExpRate(), isLevelUp);
                    }
                    else
                    {
                        resultPopup.SetCharData(charinfo.nID, charinfo.nLv, 1.0f, isLevelUp);
                    }
                }
            }
        }
        
        resultPopup.Go();
        // Saves the profile changed above: quest flags, money and character data.
        Defines.MyProfile.Save();
    }

    private bool CheckQuest(Quest quest)
    {
        bool ret = false;
        switch (quest.type)
        {
            case QUEST_TYPE.SPECIAL_KILL:
                if (specialKillCount >= quest.nValue)
                {
                    ret = true;
                }
                break;
            case QUEST_TYPE.PERFECT_DEFENCE:
                // nValue above 0 requires that the treasure was never grabbed, and nValue 0
                // requires that it was grabbed at least once.
                if ( (bPerfectDefence && quest.nValue > 0) || (!bPerfectDefence && quest.nValue == 0) )
                {
                    ret = true;
                }
                break;
            case QUEST_TYPE.USE_SKILL_OVER:
                // OVER and UNDER use strict comparisons, so an nValue equal to the count fails.
                // TREASURE_TOUCH_COUNT is the only type that passes on equality.
                if( skillCount > quest.nValue )
                    ret = true;
                break;
            case QUEST_TYPE.USE_SKILL_UNDER:
                if( skillCount < quest.nValue )
                    ret = true;
                break;
            case QUEST_TYPE.USE_CHARACTER_OVER:
                // m_friends includes the player, so a count of one deployed friend is 2 here.
                if( m_friends.Count > quest.nValue )
                    ret = true;
                break;
            case QUEST_TYPE.USE_CHARACTER_UNDER:
                if( m_friends.Count < quest.nValue )
                    ret = true;
                break;
            case QUEST_TYPE.TREASURE_TOUCH_COUNT:
                if (touchCount <= quest.nValue)
                    ret = true;
                break;

        }
        // Quest types not listed fail.
        return ret;
    }

    public void GameLost()
    {
        // The gameOver check means only the first GameLost or GameWin call takes effect. A loss
        // sets nLastClearedStage to 0.
        if (!gameOver)
        {
            Defines.MyProfile.nLastClearedStage = 0;

            gameOver = true;
            // Pause freezes all units. The gameOver flag then keeps Update from handling input or
            // waves again.
            Pause(false);

            LostSound.Play();
            ResultSprite.gameObject.SetActive(true);
            ResultSprite.spriteName = "lose";
            ResultSprite.alpha = 0.0f;

            TweenAlpha.Begin( ResultSprite.gameObject, 0.3f, 1.0f  );

            StartCoroutine(ProcessResult(false));
        }
    }

    public void GameWin()
    {
        if (!gameOver)
        {
            // A win stores the current stage as the last one cleared.
            Defines.MyProfile.nLastClearedStage = Defines.MyProfile.nCurStage;

            gameOver = true;
            Pause(false);

            WinSound.Play();

            ResultSprite.gameObject.SetActive(true);
            ResultSprite.spriteName = "victory";
            ResultSprite.alpha = 0.0f;

            TweenAlpha.Begin(ResultSprite.gameObject, 0.3f, 1.0f);

            StartCoroutine(ProcessResult(true));
        }
    }

	IEnumerator ProcessResult(bool bWin)
	{
		// The victory or loss sprite has 2s on screen before the result menu opens and rewards are
		// computed.
		yield return new WaitForSeconds(2.0f);
		
		ResultMenu.SetActive(true);
		CalcResult(bWin);
	}
	
    private void Pause(bool forTutorial)
    {
        // A pause while already paused only adds its flag, so fPauseStart and the unit freeze stay
        // from the first pause.
        if (bPause || bTutorialPause)
        {
            if (!forTutorial)
                bPause = true;
            else
                bTutorialPause = true;
            return;
        }

        if (!forTutorial)
            bPause = true;
        else
            bTutorialPause = true;

        fPauseStart = Time.timeSinceLevelLoad;

        foreach (GameObject go in m_friends)
        {
            go.GetComponent<CFriend>().Pause();
        }

        foreach (GameObject go in m_groundMonsters)
        {
            go.GetComponent<CMonster>().bPause = true;
        }

        
        foreach (GameObject go in m_flyMonsters)
        {
            go.GetComponent<CMonster>().bPause = true;
        }
    }

    private void Resume(bool forTutorial)
    {
        // The tutorial flag is cleared even while a menu is open. The normal flag stays set until
        // no menu or panel is active.
        if (forTutorial)
            bTutorialPause = false;

        if (DeployMenu.activeInHierarchy || DeployPanel.activeInHierarchy || MenuPanel.activeInHierarchy)
            return;

        if (!forTutorial)
            bPause = false;

        // Units stay frozen during the countdown, while either flag is set, or while a friend with
        // a positive ID is being placed.
        if (nCountdown > -1 || bPause || bTutorialPause || m_nDeployMode > 0)
            return;

        // The pause span is passed to friends and the running wave so their timers skip it: a
        // pause from 12.0 to 15.5 shifts them by 3.5s.
        float pauseDuration = Time.timeSinceLevelLoad - fPauseStart;

        foreach (GameObject go in m_friends)
        {
            go.GetComponent<CFriend>().Resume(pauseDuration);
        }

        foreach (GameObject go in m_groundMonsters)
        {
            go.GetComponent<CMonster>().bPause = false;
        }

        foreach (GameObject go in m_flyMonsters)
        {
            go.GetComponent<CMonster>().bPause = false;
        }

        for (int i = 0; i < m_Wave.Count; ++i)
        {
            Wave wave = m_Wave[i];
            ResumeWave(wave, pauseDuration);
        }

        fPauseStart = 0;
    }

    /// <summary>
    /// The deploy menu's off-screen and shown positions for the slide tween.
    /// </summary>
    Vector3 vBeforeDeploy = new Vector3(40000, 0, 0);
    Vector3 vAfterDeploy = new Vector3(3912, 0, 0);

    public void AnimateMenu(bool bIn)
    {
        TweenPosition tween = DeployMenu.GetComponent<TweenPosition>();
        tween.Reset();
        // Sliding in starts at the off-screen position, bounces for 0.8s and refreshes the menu
        // text. Sliding out eases back and hides the menu through CancelMenu when the 0.8s tween
        // ends.
        if (bIn)
        {
            DeployMenu.transform.position = vBeforeDeploy;
            tween.duration = 0.8f;
            tween.method = UITweener.Method.BounceIn;
            tween.from = vBeforeDeploy;
            tween.to = vAfterDeploy;
            DeployMenu.GetComponent<DeployMenu>().UpdateText();
        }
        else
        {
            DeployMenu.transform.position = vAfterDeploy;
            tween.position = vAfterDeploy;
            tween.duration = 0.8f;
            tween.method = UITweener.Method.EaseInOut;
            tween.from = vAfterDeploy;
            tween.to = vBeforeDeploy;
            Invoke("CancelMenu", 0.8f);
        }

        tween.Play(true);
    }

    public void OnSpawnFriend()
    {
        // The menu opens only when nothing is being placed, and the game pauses while it is open.
        if (m_nDeployMode == -1)
        {
            DeployMenu.SetActive(true);
            AnimateMenu(true);
            FriendButton.gameObject.SetActive(false);
            MenuButton.gameObject.SetActive(false);
            Pause(false);
        }
    }

    public void OnCancelMenu()
    {
        AnimateMenu(false);
        // The 0.81s delay lets CancelMenu hide the menu at 0.8s first, since Resume does nothing
        // while the menu is active.
        StartCoroutine(SetResume(0.81f));
        FriendButton.gameObject.SetActive(true);
        MenuButton.gameObject.SetActive(true);
    }
    public void CancelMenu()
    {
        DeployMenu.SetActive(false);
    }

    public void OnCancelDeploy()
    {
        FriendButton.gameObject.SetActive(true);
        MenuButton.gameObject.SetActive(true);
        DeployPanel.SetActive(false);

        // The unplaced friend is destroyed and placement ends. Resume waits 0.3s.
        Destroy(m_pDeploying);
        m_pDeploying = null;

        m_nDeployMode = -1;

        StartCoroutine(SetResume(0.3f));
    }

    public void OnConfirmDeploy()
    {
        // The friend is looked up in charData by its ID. A friend over a road is refused with a
        // notice, and the panel stays open for another try.
        foreach (CharInfo charInfo in Defines.MyProfile.user.charData)
        {
            if (m_pDeploying.GetComponent<CFriend>().m_nID == charInfo.nID)
            {

                if (m_pDeploying.GetComponent<CFriend>().IsCollide())
                {
                    Notice("Can't Deploy on roads!");
                    return;
                }

                // The z value follows the y value (y 300 gives z 0.3), so depth tracks height on
                // the map.
                m_pDeploying.transform.position = new Vector3(m_pDeploying.transform.position.x, m_pDeploying.transform.position.y, m_pDeploying.transform.position.y * 0.001f);
                m_pDeploying.GetComponent<CFriend>().SetDeployMode(PLAY_MODE.GAME_MODE);
                m_friends.Add(m_pDeploying);
                if (m_pDeploying.GetComponent<CFriend>().m_bStealthFinder)
                {
                    m_StealthFinder.Add(m_pDeploying);
                }
                m_pDeploying.GetComponent<CFriend>().bPause = false;
                m_pDeploying = null;

                if (m_bTestMode)
                {
                    GameObject fCount = GameObject.Find("FCount");
                    fCount.GetComponent<UILabel>().text = m_friends.Count.ToString();
                }

                break;
            }
        }

        DeployPanel.SetActive(false);
        FriendButton.gameObject.SetActive(true);
        MenuButton.gameObject.SetActive(true);

        // Each confirm uses one supply. DeployChar refuses when the count reaches 0.
        --Defines.MyProfile.nAvailableCount;
        m_nDeployMode = -1;

        if (bTutorialPause && tutorial.CanEnd())
        {
            tutorial.EndTutorial();
            Resume(true);
        }

        StartCoroutine(SetResume(0.3f));
    }

    public void OnSpawnSprite()
    {
        // Mode 100 makes the next drag in OnDrag drop one m_Sprite.
        StartCoroutine(SetDeployMode(100));
    }
    
    public void OnEscape()
    {
        Application.LoadLevel(1);
    }

    public void OnPushDeploy1()
    {
        // Each button uses its number both as the charData index and as the friend ID given to
        // DeployChar. It acts only for a character in STAT_WAITING.
        if (Defines.MyProfile.user.charData[1].status == CHAR_STATUS.STAT_WAITING)
        {
            DeployChar(1);
        }
    }
    public void OnPushDeploy2()
    {
        if (Defines.MyProfile.user.charData[2].status == CHAR_STATUS.STAT_WAITING)
        {
            DeployChar(2);
        }
    }
    public void OnPushDeploy3()
    {
        if (Defines.MyProfile.user.charData[3].status == CHAR_STATUS.STAT_WAITING)
        {
            DeployChar(3);
        }
    }
    public void OnPushDeploy4()
    {
        if (Defines.MyProfile.user.charData[4].status == CHAR_STATUS.STAT_WAITING)
        {
            DeployChar(4);
        }
    }
    public void OnPushDeploy5()
    {
        if (Defines.MyProfile.user.charData[5].status == CHAR_STATUS.STAT_WAITING)
        {
            DeployChar(5);
        }
    }
    public void OnPushDeploy6()
    {
        if (Defines.MyProfile.user.charData[6].status == CHAR_STATUS.STAT_WAITING)
        {
            DeployChar(6);
        }
    }
    public void OnPushDeploy7()
    {
        if (Defines.MyProfile.user.charData[7].status == CHAR_STATUS.STAT_WAITING)
        {
            DeployChar(7);
        }
    }

    void DeployChar(int nID)
    {
        // Placement is refused when no supplies are left or the same ID is already on the field.
        if (Defines.MyProfile.nAvailableCount == 0)
        {
            Notice("Using max character!");
            return;
        }

        foreach (GameObject go in m_friends)
        {
            if (go.GetComponent<CFriend>().m_nID == nID)
            {
                Notice("Already deployed!");
                return;
            }
        }

        // Sliding the menu out also schedules CancelMenu. The deploy panel shown below keeps
        // Resume blocked while the friend is placed.
        AnimateMenu(false);
        StartCoroutine(SetDeployMode(nID));

        // The new friend appears at the manager's own position, paused and in DEPLOY_MODE, until
        // OnDrag moves it and OnConfirmDeploy places it.
        m_pDeploying = (GameObject)GameObject.Instantiate(m_friendManager.GetComponent<FriendManager>().Spawn(nID), this.transform.position, this.transform.rotation);

        foreach (CharInfo charInfo in Defines.MyProfile.user.charData)
        {
            if (m_pDeploying.GetComponent<CFriend>().m_nID == charInfo.nID)
            {
                m_pDeploying.GetComponent<CFriend>().SetDeployMode(PLAY_MODE.DEPLOY_MODE);
                m_pDeploying.GetComponent<CFriend>().Init(this, charInfo.nLv);
                m_pDeploying.GetComponent<CFriend>().bPause = true;
                break;
            }
        }

        DeployPanel.SetActive(true);
    }
    public void OnStageDone()
    {
        Application.LoadLevel(2);
    }
    private Vector3 offScale = new Vector3(0.1f, 0.1f, 0.1f);
    public void OnMenu()
    {
        // Closing shrinks the panel over 0.2s, hides it at 0.2s and resumes at 0.3s, after it is
        // hidden. Opening grows it from a tenth of its size and pauses the game.
        if (MenuPanel.activeInHierarchy)
        {
            TweenScale.Begin(MenuPanel, 0.2f, offScale);
            Invoke("ExitOption", 0.2f);
            StartCoroutine(SetResume(0.3f));
        }
        else
        {
            MenuPanel.SetActive(true);
            MenuPanel.transform.localScale = offScale;
            TweenScale.Begin(MenuPanel, 0.2f, Vector3.one);
            Pause(false);
        }
    }
    public void Notice(string text)
    {
        // Alpha is reset to 1 before the fade, so a new notice replaces one that is still fading.
        // It fades out over 2s.
        NoticeText.GetComponent<UILabel>().alpha = 1.0f;
        NoticeText.SetActive(true);
        NoticeText.GetComponent<UILabel>().text = text;
        TweenAlpha.Begin(NoticeText, 2.0f, 0);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Time.timeSinceLevelLoad follows timeScale, so the countdown, waves and tutorials stop
        // while the app is in the background.
        if (pauseStatus)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }
    }

    void ProcessTutorial()
    {
        // Each tutorial runs once: its IsTutorialPlayed flag is set before it starts. Stage 1
        // tutorials are skipped once any stage is cleared, stage 2 once more than one is cleared,
        // and stage 3 once more than two are cleared.
        if (Defines.MyProfile.nCurStage == 1)
        {
            if (Defines.MyProfile.user.ClearedStage.Count > 0)
                return;

            if (Time.timeSinceLevelLoad > 6.0f && !Defines.MyProfile.IsTutorialPlayed[0])
            {
                Defines.MyProfile.IsTutorialPlayed[0] = true; 
                Pause(true);
                tutorial.StartTutorial1(m_treasure.transform.position);
            }

            // The second step waits until after 8s, for a ground monster to exist and for the
            // first step to be closed.
            if (Time.timeSinceLevelLoad > 8.0f && !Defines.MyProfile.IsTutorialPlayed[1] && !bTutorialPause && m_groundMonsters.Count > 0)
            {
                Defines.MyProfile.IsTutorialPlayed[1] = true;
                Pause(true);
                tutorial.StartTutorial2(m_groundMonsters[0].transform.position);
            }
        }
        else if (Defines.MyProfile.nCurStage == 2)
        {
            if (Defines.MyProfile.user.ClearedStage.Count > 1)
                return;

            if (Time.timeSinceLevelLoad > 7.5f && !Defines.MyProfile.IsTutorialPlayed[2] && m_groundMonsters.Count > 1 )
            {
                Defines.MyProfile.IsTutorialPlayed[2] = true;
                Pause(true);
                tutorial.StartTutorial3(m_player.transform.position, m_groundMonsters[0].transform.position);
            }
        }
        else if (Defines.MyProfile.nCurStage == 3)
        {
            if (Defines.MyProfile.user.ClearedStage.Count > 2)
                return;

			if (Time.timeSinceLevelLoad > 6.5f && !Defines.MyProfile.IsTutorialPlayed[3])
            {
                Defines.MyProfile.IsTutorialPlayed[3] = true;
                Pause(true);
                tutorial.StartTutorial4_1(FriendButton.gameObject.transform.position);
            }

            // This step needs no Pause call because opening the deploy menu already paused the
            // game. It points at the object named CharB1.
            if (Time.timeSinceLevelLoad > 6.6f && DeployMenu.activeInHierarchy && !Defines.MyProfile.IsTutorialPlayed[4] && !bTutorialPause)
            {
                Defines.MyProfile.IsTutorialPlayed[4] = true;

                GameObject targetChar = GameObject.Find("CharB1");
                tutorial.StartTutorial4_2(targetChar.transform.position);
            }

            // Once character 1 is being placed, the placement hint shows. After the friend is
            // confirmed, with two friends on the field, the next step points at it.
            if (m_nDeployMode == 1 && !DeployMenu.activeInHierarchy && !Defines.MyProfile.IsTutorialPlayed[5] && !bTutorialPause)
            {
                Defines.MyProfile.IsTutorialPlayed[5] = true;
                Pause(true);
                tutorial.StartTutorial4_3();
            }
            else if (m_friends.Count == 2 && !DeployMenu.activeInHierarchy && Defines.MyProfile.IsTutorialPlayed[5] && !Defines.MyProfile.IsTutorialPlayed[6] && !bTutorialPause)
            {
                Defines.MyProfile.IsTutorialPlayed[6] = true;
                Pause(true);
                tutorial.StartTutorial4_4(m_friends[1].transform.position);
            }
        }
    }

    public void OnBgmSliderChange(float fValue)
    {
        // The first notification is skipped, so the volume Awake loaded is not written back or
        // reapplied. Later moves are saved to PlayerPrefs and applied at once.
        if (firstBgmSet)
        {
            PlayerPrefs.SetFloat("BgmVolume", fValue);
            Defines.MyProfile.BgmMgr.ChangeBGMVolume(fValue);
        }
        else
        {
            firstBgmSet = true;
        }
    }

    public void OnSoundSliderChange(float fValue)
    {
        if (firstSfxSet)
        {
            PlayerPrefs.SetFloat("SfxVolume", fValue);
            Defines.MyProfile.BgmMgr.ChangeSFXVolume(fValue);
        }
        else
        {
            firstSfxSet = true;
        }
    }

    public void OnExitOption()
    {
        // Resume waits 0.3s so that it runs after ExitOption has hidden the panel at 0.21s.
        StartCoroutine(SetResume(0.3f));
        TweenScale.Begin(MenuPanel, 0.2f, offScale);
        Invoke("ExitOption", 0.21f);
    }

    void ExitOption()
    {
        MenuPanel.SetActive(false);
    }
}
