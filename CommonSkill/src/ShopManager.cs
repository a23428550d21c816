/*
 * Runs the shop screen, with a character tab and a pixie tab holding up to three items each. Awake
 * loads the profile, fills both item dictionaries from Resources prefabs and shows the first item.
 * OnEnable then starts Prime31 Google billing. Once billing is supported, the inventory query
 * fills strSkus, which gates buying, and replays owned purchases through UpdateProduct.
 * UpdateProduct unlocks a character slot or a pixie ID in Defines.MyProfile, then refreshes the
 * buttons and saves.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class ShopManager : MonoBehaviour
{
	/// <summary>
	/// Keys start at 1 in load order per item type; ShowItem and SetButtonIcon look up keys 1 to 3.
	/// </summary>
	public Dictionary<int, GameObject> charItem = new Dictionary<int, GameObject>();
	public Dictionary<int, GameObject> PixieItem = new Dictionary<int, GameObject>();
	
	/// <summary>
	/// Filled in Awake from the labels' starting look: the character tab starts pressed and the
	/// fairy tab starts normal.
	/// </summary>
	private Color NormalColor;
	private Color PressedColor;

	private Color NormalOutColor;
	private Color PressedOutColor;

	/// <summary>
	/// Chooses which dictionary ShowItem reads and which ownership checks SetButtonIcon makes.
	/// </summary>
	private bool IsCharTabed = true;
	public GameObject  camera;
	public UILabel GoldText;
	public NoticePopup Popup;

	public UILabel CharTabText;
	public UILabel FairyTabText;
	public UILabel ItemName;
	public UILabel PriceText;
	public UILabel OwnerChat;
	public UILabel SkillName1;
	public UILabel SkillDesc1;
	public UILabel SkillName2;
	public UILabel SkillDesc2;

	public GameObject ItemIcon;
	public GameObject ItemButton1;
	public GameObject ItemButton2;
	public GameObject ItemButton3;

	public GameObject SelectIndicator;
	public Transform  Pos1;
	public Transform  Pos2;
	public Transform  Pos3;

	
	public GameObject CharTab;
	public GameObject FairyTab;

	public GameObject ChatBaloon;
	public GameObject BuyButton;
	public GameObject SyncButton;

	/// <summary>
	/// selectedObj is the item that OnBuyItem buys.
	/// </summary>
	private int selectedID = 0;
	private GameObject selectedObj;
	
	private Vector3 vScaleEff = new Vector3(2.3f, 2.3f, 1);

	/// <summary>
	/// TryGetValue sets selectedObj to null when the key is missing, so an unknown nID clears the
	/// selection and leaves the labels and the indicator unchanged.
	/// </summary>
	void ShowItem(int nID)
	{
		if(true == IsCharTabed)
		{
			charItem.TryGetValue(nID, out selectedObj);
		}
		else
		{
			PixieItem.TryGetValue(nID, out selectedObj);
		}
		
		if(selectedObj == null)
			return;

		
		ShopItem pItem = selectedObj.GetComponent<ShopItem>();
		selectedID = pItem.nValueID;
		ItemIcon.GetComponent<UISprite>().spriteName = pItem.strIconName;
		ItemName.text = pItem.strItemName;
		PriceText.text = pItem.fRealCost.ToString() + " $";
		SkillName1.text = pItem.strSkill1Name;
		SkillDesc1.text = pItem.strSkill1Desc;
		SkillName2.text = pItem.strSkill2Name;
		SkillDesc2.text = pItem.strSkill2Desc;

		
		// After Reset, the tween starts from the indicator's current transform, so switching items
		// slides from the last spot. An nID other than 1 to 3 keeps the previous target.
		SelectIndicator.GetComponent<TweenTransform>().Reset();
		SelectIndicator.GetComponent<TweenTransform>().from = SelectIndicator.transform;
		
		switch(nID)
		{
		case 1:
			SelectIndicator.GetComponent<TweenTransform>().to = Pos1;
			break;
		case 2:
			SelectIndicator.GetComponent<TweenTransform>().to = Pos2;
			break;
		case 3:
			SelectIndicator.GetComponent<TweenTransform>().to = Pos3;
			break;
		}
		
		SelectIndicator.GetComponent<TweenTransform>().duration = 0.5f;
		SelectIndicator.GetComponent<TweenTransform>().Play(true);
		
	
	}

	/// <summary>
	/// A button is hidden once its product is owned. On the character tab, ownership means charData
	/// 5 or 7 is STAT_WAITING, the status UpdateProduct sets. On the pixie tab, it means
	/// havingPixieID holds 2, 4 or 5. These are the same pairs UpdateProduct uses.
	/// </summary>
	void SetButtonIcon()
	{

		if(true == IsCharTabed)
		{
			if(Defines.MyProfile.user.charData[5].status == DataModels.CHAR_STATUS.STAT_WAITING)
			{
				ItemButton1.SetActive(false);
			}else
			{
				ItemButton1.SetActive(true);
				ItemButton1.GetComponentInChildren<UISprite>().spriteName= charItem[1].GetComponent<ShopItem>().strIconName;	
			}

			if(Defines.MyProfile.user.charData[7].status == DataModels.CHAR_STATUS.STAT_WAITING)
			{
				ItemButton2.SetActive(false);
			}else
			{
				ItemButton2.SetActive(true);
				ItemButton2.GetComponentInChildren<UISprite>().spriteName= charItem[2].GetComponent<ShopItem>().strIconName;	
			}
			
			// The character tab offers two items, so the third button is always hidden there.
			ItemButton3.SetActive(false);	
		}else
		{
			if(Defines.MyProfile.user.havingPixieID.Contains(2))
			{
				ItemButton1.SetActive(false);
			}else
			{
				ItemButton1.SetActive(true);
				ItemButton1.GetComponentInChildren<UISprite>().spriteName= PixieItem[1].GetComponent<ShopItem>().strIconName;	
			}


			if(Defines.MyProfile.user.havingPixieID.Contains(4))
			{
				ItemButton2.SetActive(false);
			}else
			{
				ItemButton2.SetActive(true);
				ItemButton2.GetComponentInChildren<UISprite>().spriteName= PixieItem[2].GetComponent<ShopItem>().strIconName;	
			}

			
			if(Defines.MyProfile.user.havingPixieID.Contains(5))
			{
				ItemButton3.SetActive(false);
			}else
			{
				ItemButton3.SetActive(true);
				ItemButton3.GetComponentInChildren<UISprite>().spriteName= PixieItem[3].GetComponent<ShopItem>().strIconName;	
			}

		}

	}
	// Use this for initialization
	void Awake () {

		// Load is called only when no user is in memory. If it fails, a fresh UserData is created
		// and initialised.
		if((null == Defines.MyProfile.user) && !Defines.MyProfile.Load())
		{
			Defines.MyProfile.user = new DataModels.UserData();
			Defines.MyProfile.Init();
		}

		Defines.MyProfile.BgmMgr.Init();

		PressedColor		= CharTabText.color;
		PressedOutColor		= CharTabText.effectColor;
		
		NormalColor			= FairyTabText.color;
		NormalOutColor		= FairyTabText.effectColor;
		
		// These stay hidden until billingSupportedEvent shows them.
		BuyButton.SetActive(false);
		SyncButton.SetActive(false);
		
		GoldText.text = Defines.MyProfile.user.nMoney.ToString();
		
		// Loads Item1, Item2, and so on until a path is missing; the break ends the loop. Each
		// prefab goes into charItem or PixieItem with its own counter. For example, CHAR, pixie,
		// CHAR gives charItem {1: Item1, 2: Item3} and PixieItem {1: Item2}.
		int i = 1;
		int Count = 0;
		int Count2 = 0;
		GameObject tempObj = null;
		do
		{	
			tempObj = Resources.Load("Prefab/ShopItem/Item"+ i.ToString()) as GameObject;
			if(null == tempObj)
				break;
			
			if(tempObj.GetComponent<ShopItem>().Type == Defines.ITEM_TYPE.CHAR)
			{
				Count++;
				charItem.Add(Count, tempObj);
			}else
			{
				Count2++;
				PixieItem.Add(Count2, tempObj);
			}
			
			i++;
		}while(null != tempObj);
		
		// Needs the dictionaries filled first, because SetButtonIcon reads keys 1 to 3 from them.
		SetButtonIcon();
		SelectIndicator.transform.position = Pos1.position;
		ShowItem(1);
		
		ChangeAspect();
		
	}
	
	/// <summary>
	/// Fits the camera viewport to a 1.8 aspect. For 1280x720, 1.778 / 1.8 gives a height of 0.988
	/// with y 0.006. For 2160x1080, 2.0 / 1.8 gives 1.111, which makes the width 0.9 with x 0.05.
	/// </summary>
	void ChangeAspect()
	{
		float aspect = 1.8f;
		float windowaspect = (float)Screen.width / (float)Screen.height;
		float scaleheight = windowaspect / aspect;
		
		// if scaled height is less than current height, then it's wider than target aspect
		if( scaleheight < 1.0f )
		{
			Rect rect = camera.camera.rect;
			
			rect.width = 1.0f;
			rect.height = scaleheight;
			rect.x = 0;
			rect.y = (1.0f - scaleheight) / 2.0f;
			
			camera.camera.rect = rect;

		}
		else 
		{
			
			// The viewport keeps full height and shrinks its width, centred horizontally.
			float scalewidth = 1.0f / scaleheight;
			
			Rect rect = camera.camera.rect;
			
			rect.width = scalewidth;
			rect.height = 1.0f;
			rect.x = (1.0f - scalewidth) / 2.0f;
			rect.y = 0;
			
			camera.camera.rect = rect;
			
			
		}
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// On Android, the back button also reports KeyCode.Escape.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.OnBack();
		}
	}

	public void OnBack()
	{
		// Returns to the scene at build index 1.
		Application.LoadLevel(1);	
	}
	
	public void OnFairyTab()
	{
		FairyTabText.color = PressedColor;
		FairyTabText.effectColor = PressedOutColor;
		FairyTab.GetComponentInChildren<UISprite>().spriteName= "Meun_button_select";
		
		CharTabText.color = NormalColor;
		CharTabText.effectColor = NormalOutColor;
		CharTab.GetComponentInChildren<UISprite>().spriteName= "Meun_button";
		
		IsCharTabed = false;
		SetButtonIcon();
		
		ShowItem(1);
		// The indicator snaps to the first slot so the tween from ShowItem(1) starts there.
		SelectIndicator.transform.position = Pos1.position;
	}
	
	public void OnCharTab()
	{
		FairyTabText.color = NormalColor;
		FairyTabText.effectColor = NormalOutColor;
		FairyTab.GetComponentInChildren<UISprite>().spriteName= "Meun_button";
		
		CharTabText.color = PressedColor;
		CharTabText.effectColor = PressedOutColor;
		CharTab.GetComponentInChildren<UISprite>().spriteName= "Meun_button_select";
		
		IsCharTabed = true;
		SetButtonIcon();
		
		ShowItem(1);
	}

	/// <summary>
	/// Buys only when the selected productID was returned by the store query, so nothing happens
	/// before queryInventorySucceededEvent fills strSkus.
	/// </summary>
	public void OnBuyItem()
	{
		string strId = selectedObj.GetComponent<ShopItem>().productID;
		if(strSkus.Contains(strId) == true)
			Purchase(strId);
	}
	public void OnItem1()
	{
		ShowItem(1);
	}

	public void OnItem2()
	{
		ShowItem(2);
	}

	public void OnItem3()
	{
		ShowItem(3);
	}


	/// <summary>
	/// Each branch acts only if the product is not yet owned, so replaying the same purchase on
	/// every inventory query changes nothing and shows no popup. nCamp carries the unlocked slot or
	/// pixie ID to the popup, and isChar tells the two apart. An unknown ID leaves nCamp at 0. For
	/// example, "10012" with pixie 4 not owned adds 4, sets nCamp to 4 and leaves isChar false. The
	/// buttons are then refreshed, the popup is shown and the profile is saved.
	/// </summary>
	public void UpdateProduct(string productID)
	{
		bool isChar = false;
		int nCamp = 0;
		if(string.Compare(productID, "10001") == 0)	//hitomi
		{
			if(Defines.MyProfile.user.charData[5].status != DataModels.CHAR_STATUS.STAT_WAITING)
			{
				Defines.MyProfile.user.charData[5].status = DataModels.CHAR_STATUS.STAT_WAITING;
				nCamp = 5;
				isChar = true;
			}
			
		}else if(string.Compare(productID, "10002") == 0) //nei
		{	
			if(Defines.MyProfile.user.charData[7].status != DataModels.CHAR_STATUS.STAT_WAITING)
			{
				Defines.MyProfile.user.charData[7].status = DataModels.CHAR_STATUS.STAT_WAITING;
				nCamp = 7;
				isChar = true;
			}
			
		}else if(string.Compare(productID, "10011") == 0) //Hatti
		{
			if(!Defines.MyProfile.user.havingPixieID.Contains(2))
			{
				Defines.MyProfile.user.havingPixieID.Add(2);
				nCamp = 2;
			}
			
		}else if(string.Compare(productID, "10012") == 0) //Mudi
		{
			if(!Defines.MyProfile.user.havingPixieID.Contains(4))
			{
				Defines.MyProfile.user.havingPixieID.Add(4);
				nCamp = 4;
			}
		}else if(string.Compare(productID, "10013") == 0) //Frams
		{
			if(!Defines.MyProfile.user.havingPixieID.Contains(5))
			{
				Defines.MyProfile.user.havingPixieID.Add(5);
				nCamp = 5;
			}
		}
		
		if(nCamp > 0)
		{
			SetButtonIcon();
			Popup.Pop(isChar, nCamp);
			Defines.MyProfile.Save();
			
		}
		
	}
	public void OnSync()
	{
		SyncPurchase();
	}
	
	/// <summary>
	/// Subscribes before InitBuy, so the supported or not-supported event raised by init reaches
	/// this component.
	/// </summary>
	void OnEnable()
	{
		// Listen to all impoortant events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		
		InitBuy();
		
	}
	
	/// <summary>
	/// The GoogleIABManager events are static, so handlers are removed here to stop them calling a
	/// destroyed component.
	/// </summary>
	void OnDestroy()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}
	
	/// <summary>
	/// Product IDs the store has confirmed, without duplicates; this list gates OnBuyItem.
	/// </summary>
	private List<string> strSkus = new List<string>();
	// called when the billing system is setup and ready
	void billingSupportedEvent()
	{
		OwnerChat.text = "Welcome~";
		BuyButton.SetActive(true);
		SyncButton.SetActive(true);
		// Querying right away both enables buying and restores products already purchased.
		QueryInventory();
	}
	
	
	// called if the billing system has a problem. The parameter contains a human readable description of the problem
	void billingNotSupportedEvent( string error )
	{
		
		OwnerChat.text = "Check connection.. ";
		BuyButton.SetActive(false);
	}
	
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );
		
		// New SKU IDs are added first, then every returned purchase goes through UpdateProduct,
		// which unlocks only what is not yet owned.
		foreach(GoogleSkuInfo p in skus)
		{
			if(!strSkus.Contains(p.productId))
			{
				strSkus.Add(p.productId);
			}
		}
		
		foreach(GooglePurchase p in purchases)
		{
			UpdateProduct(p.productId);
		}
		
	}
	
	
	// called if something goes wrong halfway through the query
	void queryInventoryFailedEvent( string error )
	{
		
	}
	
	
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature)
	{
	}
	
	
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		OwnerChat.text = "Thank you~";
		// Unlocks the product immediately; the purchase is not consumed here.
		UpdateProduct(purchase.productId);
	}
	
	
	void purchaseFailedEvent( string error )
	{
	}
	
	
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
	}
	
	
	void consumePurchaseFailedEvent( string error )
	{

	}
	
	public void InitBuy()
	{
		string strKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
		// Success or failure arrives later through billingSupportedEvent or
		// billingNotSupportedEvent.
		GoogleIAB.init(strKey);
	}
	
	public void Purchase(string strId)
	{
		GoogleIAB.purchaseProduct(strId);
	}
	
	public void QueryInventory()
	{
		// These are the five IDs that UpdateProduct handles.
		string[] skus = new string[] {"10001", "10002", "10011", "10012", "10013"};
		GoogleIAB.queryInventory( skus );
	}
	
	public void SyncPurchase()
	{
		// The result comes back through queryInventorySucceededEvent, which re-applies every owned
		// product.
		QueryInventory();
	}
}
