/*
 * Plays the end-of-stage result sequence for stars, gold, exp and character levels. Init loads the
 * card prefab, SetBeforeCharData builds one card per slot with pre-battle values, SetQuest counts
 * the steps, SetCharData and SetResources store the results, and Go records the start time. Update
 * then runs the steps in a timed order: newly cleared quest stars, then the gold and exp counters
 * through ResourcePanel.Add, then the new levels and exp on each card. The steps share nStep as a
 * countdown, and each one fires once its delay after Go has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using Defines;
using DataModels;



public class ResultPopup : MonoBehaviour {

	/// <summary>
	/// One record per character card; nIndex is the slot in both CharStatus and lvUpList.
	/// </summary>
	public class chData
	{
		public GameObject Obj;
		public int nIndex;
		public int nID;
		public int nLv;
		public float fExpRate;
		public bool isLvUp;
	}
	List<chData> data = new List<chData>();
	int nCharCount;
	/// <summary>
	/// Indices 0–2 of the quests cleared in this run, in quest order; CheckStar reads them in
	/// reveal order.
	/// </summary>
	List<int> ClearedQuest = new List<int>();
	
	public GameObject[] CharStatus;
	public GameObject TotalExp;
	public GameObject TotalGold;
	public ResourcePanel ExpObj;
	public ResourcePanel GoldObj;
	
	int nTotalGold;
	int nTotalExp;
	
	public GameObject[] star;
	public UILabel QuestText1;
	public UILabel QuestText2;
	public UILabel QuestText3;
	public GameObject[] ClearText;
	
	
	GameObject CharStatusPrefab;

	public GameObject[] lvUpList;
	public SoundObj LvUpSound;
	public SoundObj QuestClearSound;
	public SoundObj ResourceSound;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void OnDestroy()
	{
		CharStatus = null;
		TotalExp = null;
		TotalGold = null;
		ExpObj = null;
		GoldObj = null;
		star = null;
		QuestText1 = null;
		QuestText2 = null;
		QuestText3 = null;
		ClearText = null;
		if(CharStatusPrefab)
		{
			CharStatusPrefab = null;
		}
		lvUpList = null;
		QuestClearSound = null;
		Resources.UnloadUnusedAssets();
	}
	
	
	public void Init()
	{
		star[0].SetActive(false);
		star[1].SetActive(false);
		star[2].SetActive(false);
		ClearText[0].SetActive(false);
		ClearText[1].SetActive(false);
		ClearText[2].SetActive(false);
		
		foreach(GameObject obj in lvUpList)
		{
			obj.SetActive(false);
		}
		
		foreach(GameObject obj in CharStatus)
		{
			if(obj)
			{
				obj.SetActive(false);
			}
		}
		
		// SetBeforeCharData clones this prefab, so Init must run first; a missing prefab is only
		// logged here.
		CharStatusPrefab = Resources.Load("Prefab/UI/CharStatus",typeof(GameObject)) as GameObject;
		if( CharStatusPrefab == null )
		{
			Debug.LogError("cant find prefab!");
		}
		
	}


	float StartTime;
	public void Go()
	{
		StartTime = Time.timeSinceLevelLoad;
	}


	int nStep;
	int nStepLv;
	
	public void SetQuest(StageInfoS info, bool bCleared1, bool bCleared2, bool bCleared3, bool bClearNow1, bool bClearNow2, bool bClearNow3)
	{
		// Two base steps, resources then exp, plus one per newly cleared quest. Example: quests 1
		// and 3 cleared now give nStepLv 4 and ClearedQuest {0, 2}.
		nStepLv = 2;
		QuestText1.text = Defines.MyProfile.stageInfo.quest1.GetQeustString();
		QuestText2.text = Defines.MyProfile.stageInfo.quest2.GetQeustString();
		QuestText3.text = Defines.MyProfile.stageInfo.quest3.GetQeustString();

		// bCleared flags light their stars at once; bClearNow flags queue a delayed reveal with
		// text and sound.
		if(bCleared1)
			star[0].SetActive(true);
		
		if(bCleared2)
			star[1].SetActive(true);
		
		if(bCleared3)
			star[2].SetActive(true);
		
		if(bClearNow1)
		{
			nStepLv++;
			ClearedQuest.Add(0);
		}
		
		if(bClearNow2)
		{
			nStepLv++;
			ClearedQuest.Add(1);
		}
		
		if(bClearNow3)
		{
			nStepLv++;
			ClearedQuest.Add(2);
		}
		
		nStep = nStepLv;
	}
	
	public void SetBeforeCharData(int nID, int nLv, float fExpRate)
	{
		// The slot counter advances even when a slot is empty, so the nth call always maps to slot
		// n.
		if(CharStatus[nCharCount])
		{
			CharStatus[nCharCount].SetActive(true);
			chData data = new chData();
			data.nID = nID;
			data.nIndex = nCharCount;
			data.Obj = NGUITools.AddChild(CharStatus[nCharCount], CharStatusPrefab);
			data.Obj.GetComponent<ResultCharInfo>().SetData(nID, nLv, fExpRate, false);
			this.data.Add(data);
		}
		nCharCount++;
	}
	
	public void SetCharData(int nID, int nLv, float fExpRate, bool isLvUp)
	{
		// Updates every card with a matching ID; an ID with no card changes nothing.
		foreach(chData d in data)
		{
			if(d.nID == nID)
			{
				d.nLv = nLv;
				d.fExpRate = fExpRate;
				d.isLvUp = isLvUp;
			}
		}
	}
	
	
	public void SetResources(int gold, int exp)
	{
		nTotalGold = gold;
		nTotalExp = exp;
	}

	
	void CheckStar(int nIdx)
	{
		// nIdx is the reveal order, so with ClearedQuest {0, 2} the second reveal lights star 2.
		int starIndex = ClearedQuest[nIdx];
		star[starIndex].SetActive(true);
		ClearText[starIndex].SetActive(true);
		
		QuestClearSound.Play();

		nStep--;
	}
	
	void ProcessResource()
	{
		// The sound started here is stopped when ProcessGetExp begins.
		ResourceSound.Play(true);
		GoldObj.Add(nTotalGold);
		ExpObj.Add(nTotalExp);
		nStep--;
	}
	
	void ProcessGetExp()
	{
		ResourceSound.Stop();
		
		foreach(chData d in data)
		{
			if(d.isLvUp)
			{
				//lvUp anim.
				lvUpList[d.nIndex].SetActive(true);
				lvUpList[d.nIndex].GetComponent<tk2dSpriteAnimator>().Play();
				LvUpSound.Play();
			}
			
			d.Obj.GetComponent<ResultCharInfo>().SetData(d.nID, d.nLv, d.fExpRate, d.isLvUp);
		}
		
		nStep--;
	}


	// Update is called once per frame
	void Update () {
		
		// nStepLv
		//==================================================
		// 3 cleared quests, resource, exp.
		// 5 step
		//==================================================
		// 2 cleared quests, resource, exp.
		// 4 step
		//==================================================
		// 1 cleared quest, resource, exp.
		// 3 step
		//==================================================
		// resource, exp.
		// 2 step
		//==================================================
		if(nStepLv == 5)
		{
			// Each step decrements nStep, so at most one step runs per frame and each later step
			// waits for its own offset, 0.5 s apart. With nStepLv 4: stars at 0.5 and 1.0 s,
			// resources at 1.5 s, exp at 2.0 s; then nStep is 0 and nothing matches.
			if(nStep == 5 && (StartTime + 0.5) <= Time.timeSinceLevelLoad)
			{
				CheckStar(0);
			}
			else if(nStep == 4 && (StartTime + 1.0f) <= Time.timeSinceLevelLoad)
			{
				CheckStar(1);
			}
			else if(nStep == 3 && (StartTime + 1.5f) <= Time.timeSinceLevelLoad)
			{
				CheckStar(2);
			}
			else if(nStep == 2 && (StartTime + 2.0f) <= Time.timeSinceLevelLoad)
			{
				ProcessResource();
			}
			else if(nStep == 1 && (StartTime + 2.5f) <= Time.timeSinceLevelLoad)
			{
				ProcessGetExp();
			}
		}
		
		if(nStepLv == 4)
		{
			if(nStep == 4 && (StartTime + 0.5) <= Time.timeSinceLevelLoad)
			{
				CheckStar(0);
			}
			else if(nStep == 3 && (StartTime + 1.0f) <= Time.timeSinceLevelLoad)
			{
				CheckStar(1);
			}
			else if(nStep == 2 && (StartTime + 1.5f) <= Time.timeSinceLevelLoad)
			{
				ProcessResource();
			}
			else if(nStep == 1 && (StartTime + 2.0f) <= Time.timeSinceLevelLoad)
			{
				ProcessGetExp();
			}
		}
		
		if(nStepLv == 3)
		{
			if(nStep == 3 && (StartTime + 0.5) <= Time.timeSinceLevelLoad)
			{
				CheckStar(0);
			}
			else if(nStep == 2 && (StartTime + 1.0f) <= Time.timeSinceLevelLoad)
			{
				ProcessResource();
			}
			else if(nStep == 1 && (StartTime + 1.5f) <= Time.timeSinceLevelLoad)
			{
				ProcessGetExp();
			}
		}
		
		if(nStepLv == 2)
		{
			if(nStep == 2 && (StartTime + 0.5) <= Time.timeSinceLevelLoad)
			{
				ProcessResource();
			}
			else if(nStep == 1 && (StartTime + 1.0f) <= Time.timeSinceLevelLoad)
			{
				ProcessGetExp();
			}
		}
	}
}
