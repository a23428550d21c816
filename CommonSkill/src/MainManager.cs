/*
 * Drives the main menu scene. Awake loads or creates the saved profile, restores volume from
 * PlayerPrefs, spawns a model for each known character at its anchor, fits the camera to a 1.8
 * aspect viewport and limits rotation to landscape. The button handlers move between the main
 * buttons, the info menu with its character and pixie tabs, the detail popup and the options
 * panel, or load other scenes. CTaskManager calls RefreshResource to update the gold label.
 */
using UnityEngine;
using DataModels;

public class MainManager : MonoBehaviour
{
	public GameObject InfoMenu;
	public GameObject ShopMenu;
	public GameObject CharInfoPup;
	public GameObject PopupPanel;
	public GameObject OptionPanel = null;
	public UILabel MessageText;
	public UILabel GoldText;
	
	public ResourcePanel Gold;
	
	public GameObject camera;
	public GameObject m_friendManager;
	public GameObject m_pixieManager;
	public GameObject PlayButton;
	public GameObject InfoButton;
	public GameObject ExitButton;
	public GameObject OptionButtion;
	
	public GameObject[] charPos = new GameObject[8];
	public GameObject[] charObj = new GameObject[8];
	public GameObject[] charInfoButton = new GameObject[8];
	public GameObject[] PixieInfoButton = new GameObject[5];
	
	public GameObject CharPanel;
	public GameObject PixiePanel;
	public GameObject CharTab;
	public GameObject PixieTab;
	public GameObject TabObj;
	private Color NormalColor;
	private Color PressedColor;
	private Color NormalOutColor;
	private Color PressedOutColor;
	public UILabel CharTabText;
	public UILabel PixieTabText;
	public GameObject SelectPixie;
	
	public UISlider BgmSlider = null;
	public UISlider SfxSlider = null;
	private bool firstBgmSet = false;
	private bool firstSfxSet = false;
	
	// Use this for initialization
	void Awake ()
	{
		// A profile already in memory is reused; when none is loaded and Load fails, a fresh
		// UserData is created and initialised.
		if(Defines.MyProfile.user == null)
		{
			if(Defines.MyProfile.Load() == false)
			{
				Defines.MyProfile.user = new UserData();
				Defines.MyProfile.Init();
			}
		}
		Defines.MyProfile.BgmMgr.Init();
		Defines.MyProfile.nLastClearedStage = 0;
		
		
		Defines.MyProfile.LoadPerk(m_friendManager.GetComponent<FriendManager>().PerkDatas);
		
		// Each volume falls back to 1.0 when no key is stored; the slider and the sound manager
		// get the same value.
		float temp = 1.0f;
		
		if(PlayerPrefs.HasKey("SfxVolume") == true)
		{
			temp = PlayerPrefs.GetFloat("SfxVolume");
			SfxSlider.sliderValue = temp;
			Defines.MyProfile.BgmMgr.ChangeSFXVolume(temp);
		}
		else
		{
			SfxSlider.sliderValue = temp;
			Defines.MyProfile.BgmMgr.ChangeSFXVolume(temp);
		}
		
		if(PlayerPrefs.HasKey("BgmVolume") == true)
		{
			temp = PlayerPrefs.GetFloat("BgmVolume");
			BgmSlider.sliderValue = temp;
			Defines.MyProfile.BgmMgr.ChangeBGMVolume(temp);
		}
		else
		{
			temp = 1.0f;
			BgmSlider.sliderValue = temp;
			Defines.MyProfile.BgmMgr.ChangeBGMVolume(temp);
		}
		
		Defines.MyProfile.BgmMgr.Play(0);
		
		if(Defines.MyProfile.user == null)
		{
			Debug.LogError("Can't load Userdata!");
		}
		
		// Unloads assets that are no longer referenced and forces a garbage collection before the
		// menu is built.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		SetSelectMark();
		InfoMenu.SetActive(false);
		InfoMenu.GetComponent<UIPanel>().alpha = 1.0f;
		
		CharInfoPup.GetComponent<UIPanel>().alpha = 1.0f;
		
		PopupPanel.SetActive(false);
		PopupPanel.GetComponent<UIPanel>().alpha = 1.0f;
		
		OptionPanel.SetActive(false);
		OptionPanel.GetComponent<UIPanel>().alpha = 1.0f;
		
		RefreshResource();
		
		Gold.SetValue(Defines.MyProfile.user.nMoney);
		
		// Index i ties charData, charPos, charObj and FriendManager's friends array together, so
		// charPos needs an entry for every charData element. Unknown characters get no model and
		// leave charObj[i] null.
		for(int i=0; i<Defines.MyProfile.user.charData.Count; ++i)
		{
			if(Defines.MyProfile.user.charData[i].status != CHAR_STATUS.STAT_UNKNOWN)
			{
				// The anchor's first child sprite is made transparent once a model stands on it.
				UISprite deco = charPos[i].GetComponentInChildren<UISprite>();
				if(deco)
				{
					deco.alpha = 0.0f;
				}
				// Spawn returns a prefab, which is cloned here at the anchor's position and
				// rotation and then parented to the anchor.
				charObj[i] = (GameObject)Instantiate(m_friendManager.GetComponent<FriendManager>().Spawn(i), 
				charPos[i].transform.position, charPos[i].transform.rotation);
				
				charObj[i].transform.parent = charPos[i].transform;
				charObj[i].transform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
				charObj[i].GetComponent<CFriend>().SetDeployMode(PLAY_MODE.STAND_MODE);
				charObj[i].GetComponent<CFriend>().GainPerk();
				
				// Only the third slot's model is turned 180 degrees about Y.
				if(i == 2)
					charObj[i].transform.rotation = Quaternion.AngleAxis(-180.0f, Vector3.up);
			}
		}
		
		
		// Captures the colours set in the editor: the char tab starts in the pressed style and the
		// pixie tab in the normal style, and OnCharTab and OnPixieTab later swap these between the
		// labels.
		PressedColor = CharTabText.color;
		PressedOutColor = CharTabText.effectColor;
		NormalColor = PixieTabText.color;
		NormalOutColor = PixieTabText.effectColor;
		
		ChangeAspect();
		
		// Auto-rotation is limited to the two landscape orientations.
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
	}
	
	void OnDestroy()
	{
		Defines.MyProfile.perkInfo.Clear();
		InfoMenu = null;
		ShopMenu = null;
		CharInfoPup = null;
		PopupPanel = null;
		MessageText = null;
		GoldText = null;
		Gold = null;
		camera = null;
		m_friendManager = null;
		PlayButton = null;
		InfoButton = null;
		ExitButton = null;
		OptionButtion = null;
		charPos = null;
		charObj = null;
	}
	
	/// <summary>
	/// Fits a 1.8 viewport inside the screen. A 1024x768 screen gives 1.333/1.8 = 0.741, so the
	/// rect is full width and 0.741 high at y 0.13, with bars above and below; a 2400x1080 screen
	/// gives 1.235, so the rect is 1/1.235 = 0.81 wide and centred at x 0.095.
	/// </summary>
	void ChangeAspect()
	{
		//16:9 aspect
		float curAspect = 1.8f;
		float screenAspect = (float)Screen.width / (float)Screen.height;
		
		float aspectRatio = screenAspect / curAspect;
		if(aspectRatio < 1.0f)
		{
			Rect temp = camera.camera.rect;
			
			temp.width = 1.0f;
			temp.height = aspectRatio;
			temp.x = 0.0f;
			temp.y = (1.0f - aspectRatio) / 2.0f;
			
			camera.camera.rect = temp;
		}
		else
		{
			float width2 = 1.0f / aspectRatio;
			
			Rect temp = camera.camera.rect;
			
			temp.width = width2;
			temp.height = 1.0f;
			temp.x = (1.0f - width2) / 2.0f;
			temp.y = 0.0f;
			
			camera.camera.rect = temp;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Escape, which Unity also reports for the Android back key, toggles the options panel.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnOption();
		}

	}
	
	public void SetSelectMark() 
	{
		// SelectedPixieID is 1-based: ID 3 moves the marker to PixieInfoButton[2], and 0 or less
		// hides it.
		if(Defines.MyProfile.user.SelectedPixieID > 0)
		{
			SelectPixie.SetActive(true);
			SelectPixie.transform.position = PixieInfoButton[Defines.MyProfile.user.SelectedPixieID-1].transform.position;
		}
		else
		{
			SelectPixie.SetActive(false);
		}
	}
	
	public void OnStartGame()
	{
		Application.LoadLevel("SelectStage");
	}
	
	public void OnGoInfo()
	{
		EnableMainButtons(false);
		InfoMenu.SetActive(true);
		
		CharPanel.SetActive(true);
		CharInfoPup.SetActive(false);
		TabObj.SetActive(true);
		
		PixiePanel.GetComponent<UIPanel>().alpha = 1.0f;
		// InitInfoMenu runs before PixiePanel is hidden; its pixie loop changes only buttons that
		// are active in the hierarchy.
		InitInfoMenu();
		PixiePanel.SetActive(false);
		OnCharTab();
	}
	
	public void OnOption()
	{
		if(OptionPanel.activeInHierarchy == true)
		{
			OptionPanel.SetActive(false);
		}
		else
		{
			OptionPanel.SetActive(true);
		}
	}
	
	public void OnBgmSliderChange(float fValue)
	{
		// The first call after the scene loads only sets the flag, so that value is neither saved
		// nor applied; later calls save to PlayerPrefs and apply it, and OnSoundSliderChange works
		// the same way.
		if(firstBgmSet == true)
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
		if(firstSfxSet == true)
		{
			PlayerPrefs.SetFloat("SfxVolume", fValue);
			Defines.MyProfile.BgmMgr.ChangeSFXVolume(fValue);
		}
		else
		{
			firstSfxSet = true;
		}
	}
	
	public void OnGoShop()
	{
		Application.LoadLevel("Shop");
	}
	
	public void OnExitGame()
	{
		Application.Quit();
	}
	
	public void OnBackToMain()
	{
		// Back steps out one level: an open detail popup is restored and closed first, otherwise
		// the info menu closes and the main buttons return; outside the info menu nothing happens.
		if(InfoMenu.activeInHierarchy == true)
		{
			if(CharInfoPup.activeInHierarchy == true)
			{
					CharInfoPup.GetComponent<UICharInfo>().Restore();
					CharInfoPup.SetActive(false);
					TabObj.SetActive(true);
			}
			else
			{	
				InfoMenu.SetActive(false);
				EnableMainButtons(true);
			}
		}
	}
	
	public void GoCharInfo(int nID)
	{
		CharInfoPup.SetActive(true);
		// charObj[nID] is the spawned model, null for unknown characters, whose buttons
		// InitInfoMenu disables.
		CharInfoPup.GetComponent<UICharInfo>().ResetInfoChar(nID, charObj[nID]);
		TabObj.SetActive(false);
	}
	
	public void GoPixieInfo(int nID)
	{
		CharInfoPup.SetActive(true);
		CharInfoPup.GetComponent<UICharInfo>().ResetInfoPixie(nID);
		TabObj.SetActive(false);
	}
	
	#region char info button action
	public void OnCharInfoButton1()
	{
		GoCharInfo(0);
	}
	
	public void OnCharInfoButton2()
	{
		GoCharInfo(1);
	}
	
	public void OnCharInfoButton3()
	{
		GoCharInfo(2);
	}
	
	public void OnCharInfoButton4()
	{
		GoCharInfo(3);
	}
	
	public void OnCharInfoButton5()
	{
		GoCharInfo(4);
	}
	
	public void OnCharInfoButton6()
	{
		GoCharInfo(5);
	}
	
	public void OnCharInfoButton7()
	{
		GoCharInfo(6);
	}
	
	public void OnCharInfoButton8()
	{
		GoCharInfo(7);
	}
	#endregion
	
	#region Pixie
	/// <summary>
	/// Pixie IDs are 1-based, matching the i+1 ownership test in InitInfoMenu and SetSelectMark's
	/// lookup.
	/// </summary>
	public void OnPixieInfoButton1()
	{
		GoPixieInfo(1);
	}
	
	public void OnPixieInfoButton2()
	{
		GoPixieInfo(2);
	}
	
	public void OnPixieInfoButton3()
	{
		GoPixieInfo(3);
	}
	
	public void OnPixieInfoButton4()
	{
		GoPixieInfo(4);
	}
	
	public void OnPixieInfoButton5()
	{
		GoPixieInfo(5);
	}
	#endregion
	
	public void InitInfoMenu()
	{
		for(int i=0; i<Defines.MyProfile.user.charData.Count; i++)
		{
			// Unknown characters get the placeholder sprite and a disabled button; known ones are
			// set active.
			if(Defines.MyProfile.user.charData[i].status == CHAR_STATUS.STAT_UNKNOWN)
			{
				charInfoButton[i].GetComponentInChildren<UISprite>().spriteName = "button_friend_Unknown";
				charInfoButton[i].GetComponent<UIButton>().isEnabled = false;
			}
			else
			{
				charInfoButton[i].SetActive(true);
			}
		}
		
		for(int i=0; i<PixieInfoButton.GetLength(0); i++)
		{
			// A pixie the player does not own is greyed out only when its button is active in the
			// hierarchy.
			if(Defines.MyProfile.user.havingPixieID.Contains(i+1) == false)
			{
				if(PixieInfoButton[i].activeInHierarchy == true)
				{
					PixieInfoButton[i].GetComponentInChildren<UISprite>().spriteName = "button_pixie_unknown";
					PixieInfoButton[i].GetComponent<UIButton>().isEnabled = false;
				}
			}
		}	
		
	}
	
	public void ActivateCharButton(bool goActive)
	{
		CharPanel.SetActive(goActive);
	}
	
	public void ActivatePixieButton(bool goActive)
	{
		PixiePanel.SetActive(goActive);
	}
	
	public void RefreshResource()
	{
		// Shows nMoney; Awake calls this, and CTaskManager calls it after paying a reward.
		GoldText.text = Defines.MyProfile.user.nMoney.ToString();
	}
	
	public void CreatePopup(string strMessage)
	{
		MessageText.text = strMessage;
		PopupPanel.SetActive(true);
	}
	
	public void ClosePopup()
	{
		PopupPanel.SetActive(false);
	}
	
	public void EnableMainButtons(bool bEnable)
	{
		PlayButton.SetActive(bEnable);
		InfoButton.SetActive(bEnable);
		ExitButton.SetActive(bEnable);
		OptionButtion.SetActive(bEnable);
	}
	
	/// <summary>
	/// Gives the char tab the captured pressed colours and selected sprite and shows CharPanel;
	/// OnPixieTab is the mirror image.
	/// </summary>
	public void OnCharTab()
	{
		//nothing to do when char is active
		if(CharInfoPup.activeInHierarchy == true)
			return;
		
		//Text Color setting
		PixieTabText.color = NormalColor;
		PixieTabText.effectColor = NormalOutColor;
		
		PixieTab.GetComponentInChildren<UISprite>().spriteName = "Meun_button";
		
		CharTabText.color = PressedColor;
		CharTabText.effectColor = PressedOutColor;
		CharTab.GetComponentInChildren<UISprite>().spriteName = "Meun_button_select";
		CharPanel.SetActive(true);
		PixiePanel.SetActive(false);
	}
	
	public void OnPixieTab()
	{
		//nothing to do when char is active
		if(CharInfoPup.activeInHierarchy == true)
			return;
		
		PixieTabText.color = PressedColor;
		PixieTabText.effectColor = PressedOutColor;
		
		PixieTab.GetComponentInChildren<UISprite>().spriteName = "Meun_button_select";
		
		CharTabText.color = NormalColor;
		CharTabText.effectColor = NormalOutColor;
		
		CharTab.GetComponentInChildren<UISprite>().spriteName = "Meun_button";
		CharPanel.SetActive(false);
		PixiePanel.SetActive(true);
	}
}
