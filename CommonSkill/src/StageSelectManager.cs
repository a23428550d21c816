using UnityEngine;
using System.Collections.Generic;
using System.IO;
using DataModels;

/// <summary>
/// Stage select: reads the pages of stages (one "Stage/{map}" file a page), shows the last played
/// page with stars and locks from the profile, and starts the clicked stage's battle.
/// </summary>
public class StageSelectManager : MonoBehaviour
{
	public CStageButton[] stageButtons;
	public UILabel PageText;
	public NoticePopup Notice;

	List<Defines.PageInfo> pages = new List<Defines.PageInfo>();

	void Awake ()
	{
		MySerializer serializer = new MySerializer();
		// Pages are read from map 0 until a map has no stage file.
		TextAsset asset;
		while((asset = Resources.Load("Stage/" + pages.Count.ToString()) as TextAsset) != null)
		{
			Defines.PageInfo page = new Defines.PageInfo();
			page.PageName = "Map " + (pages.Count + 1).ToString();
			using(Stream stream = new MemoryStream(asset.bytes))
			{
				while(stream.Position < stream.Length)
				{
					page.stageList.Add((StageInfo)serializer.DeserializeWithLengthPrefix(stream, null, typeof(StageInfo), ProtoBuf.PrefixStyle.Base128, 0));
				}
			}
			pages.Add(page);
		}
		ShowPage();
	}

	void Start ()
	{
		// The menu's music, as the main menu starts it, so the next battle plays its own track.
		Defines.MyProfile.BgmMgr.Init();
		Defines.MyProfile.BgmMgr.Play(0);

		if(Defines.MyProfile.bFirstLevelup)
		{
			Defines.MyProfile.bFirstLevelup = false;
			Notice.PopLevelGuide();
		}

		List<StageInfo> last = pages[pages.Count - 1].stageList;
		if(Defines.MyProfile.nLastClearedStage == last[last.Count - 1].nID)
		{
			Notice.ClearAll();
		}
	}

	/// <summary>
	/// Cleared stages and the first stage not yet cleared (over all pages in order) are open; the
	/// ones after it are locked.
	/// </summary>
	void ShowPage ()
	{
		int nPage = Defines.MyProfile.user.nLastPlayedPage;
		PageText.text = pages[nPage].PageName;
		bool bOpen = true;
		for(int p = 0; p <= nPage; ++p)
		{
			for(int i = 0; i < pages[p].stageList.Count; ++i)
			{
				int nID = pages[p].stageList[i].nID;
				StageInfoS cleared = null;
				foreach(StageInfoS each in Defines.MyProfile.user.ClearedStage)
				{
					if(each.nID == nID)
					{
						cleared = each;
						break;
					}
				}
				CLEAR_TYPE type = (cleared != null || bOpen) ? CLEAR_TYPE.TYPE_AVAILABLE : CLEAR_TYPE.TYPE_LOCKED;
				if(cleared == null)
					bOpen = false;

				if(p == nPage && i < stageButtons.Length)
				{
					int nStar = cleared == null ? 0 : (cleared.Quest1Cleared ? 1 : 0) + (cleared.Quest2Cleared ? 1 : 0) + (cleared.Quest3Cleared ? 1 : 0);
					stageButtons[i].gameObject.SetActive(true);
					stageButtons[i].GetComponent<UIButtonMessage>().enabled = true;
					stageButtons[i].Init(nID, nStar, type);
				}
			}
		}

		for(int i = pages[nPage].stageList.Count; i < stageButtons.Length; ++i)
		{
			stageButtons[i].gameObject.SetActive(false);
		}
	}

	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack();
		}
	}

	public void OnStage (GameObject button)
	{
		int nID = button.GetComponent<CStageButton>().m_nID;
		foreach(Defines.PageInfo page in pages)
		{
			foreach(StageInfo info in page.stageList)
			{
				if(info.nID == nID)
				{
					Defines.MyProfile.nCurStage = nID;
					Defines.MyProfile.stageInfo = info;
					Defines.MyProfile.nAvailableCount = info.nRequiredSupplies;
					Defines.MyProfile.Save();
					// The battle scene's build index.
					Application.LoadLevel(4);
				}
			}
		}
	}

	public void OnPrevPage ()
	{
		if(Defines.MyProfile.user.nLastPlayedPage > 0)
		{
			--Defines.MyProfile.user.nLastPlayedPage;
			ShowPage();
		}
	}

	public void OnNextPage ()
	{
		if(Defines.MyProfile.user.nLastPlayedPage < pages.Count - 1)
		{
			++Defines.MyProfile.user.nLastPlayedPage;
			ShowPage();
		}
	}

	public void OnBack ()
	{
		Application.LoadLevel(1);
	}
}
