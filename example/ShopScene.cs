/*
 * Registers five shop items as resources and builds the Shop scene, wiring ShopManager to its
 * tabs, item buttons, detail labels and popup. ShopItemAsset fills one ShopItem per call and
 * registers it as "Prefab/ShopItem/Item{n}", where n is also nItemID. Items 1 and 2 are characters
 * whose value id is a friend id (5 Bella, 7 Farkas). Items 3 to 5 are pixies whose value id is a
 * pixie id (2 Fori, 4 Mudi, 5 Frams).
 */
using UnityEngine;

/// <summary>
/// The "Shop" scene (build index 3) and its items "Prefab/ShopItem/Item{n}": ShopManager with the
/// fields it reads, two tabs, three item buttons, the select indicator, the details, Buy and Sync,
/// and the NoticePopup that announces what was bought.
/// </summary>
public static partial class Scenes
{
	static partial void ShopAssets ()
	{
		// The value id matches the FriendNames index, so 5 is "Bella". The cost is stored as
		// fRealCost next to a product id string.
		ShopItemAsset (1, "10001", Defines.ITEM_TYPE.CHAR, 5, "Bella", 1.99f, "button_friend_005",
			"Critical hit", "Deals critical hits now and then.", "Assassin", "Deadly and quick.");
		ShopItemAsset (2, "10002", Defines.ITEM_TYPE.CHAR, 7, "Farkas", 2.99f, "button_friend_007",
			"Sword master", "A sword master of the white-fang clan.", "Strong blow", "Hits hard up close.");
		// The pixie ids and skill texts repeat those given to the same pixies in SharedAssets.
		ShopItemAsset (3, "10011", Defines.ITEM_TYPE.PIXIE, 2, "Fori", 0.99f, "button_pixie_004",
			"Attack up", "Arrow damage +6", "Critical", "10% more critical hits");
		ShopItemAsset (4, "10012", Defines.ITEM_TYPE.PIXIE, 4, "Mudi", 0.99f, "button_pixie_005",
			"Fast arrows", "Arrows fly 50% faster", "More bombs", "Bomb cooldown -20%");
		ShopItemAsset (5, "10013", Defines.ITEM_TYPE.PIXIE, 5, "Frams", 0.99f, "button_pixie_001",
			"Money", "Supplies +20%", "More arrows", "Arrow cooldown -15%");
	}

	static void ShopItemAsset (int n, string productID, Defines.ITEM_TYPE type, int valueID, string name, float cost, string icon,
		string skill1, string desc1, string skill2, string desc2)
	{
		// The item object has no parent; the registered resource path is the only way to reach it.
		ShopItem item = Obj ("Item" + n).AddComponent<ShopItem> ();
		item.nItemID = n;
		item.productID = productID;
		item.Type = type;
		item.nValueID = valueID;
		item.strItemName = name;
		item.fRealCost = cost;
		item.strIconName = icon;
		item.strSkill1Name = skill1;
		item.strSkill1Desc = desc1;
		item.strSkill2Name = skill2;
		item.strSkill2Desc = desc2;
		EngineHost.RegisterResource ("Prefab/ShopItem/Item" + n, item.gameObject);
	}

	static partial void Shop ()
	{
		GameObject ui = Obj ("UI Root");
		// The popup comes first, so it has hidden itself before the shop's billing answer may pop it.
		NoticePopup popup = Notice (ui);

		GameObject managerObj = Obj ("ShopManager", ui);
		ShopManager shop = managerObj.AddComponent<ShopManager> ();
		shop.Popup = popup;
		shop.camera = Obj ("Camera");
		shop.camera.AddComponent<Camera> ();
		shop.GoldText = Label ("GoldText", ui);

		// The friends tab starts with the selected look ("Meun_button_select", white text on a
		// black effect), and the pixie tab starts unselected with grey text.
		shop.CharTab = Button ("CharTab", ui, managerObj, "OnCharTab");
		shop.CharTab.GetComponentInChildren<UISprite> ().spriteName = "Meun_button_select";
		shop.CharTabText = Label ("CharTabText", shop.CharTab, "Friends");
		shop.CharTabText.color = Color.white;
		shop.CharTabText.effectColor = Color.black;
		shop.FairyTab = Button ("FairyTab", ui, managerObj, "OnFairyTab");
		shop.FairyTab.GetComponentInChildren<UISprite> ().spriteName = "Meun_button";
		shop.FairyTabText = Label ("FairyTabText", shop.FairyTab, "Pixies");
		shop.FairyTabText.color = Color.gray;
		shop.FairyTabText.effectColor = Color.white;

		shop.ItemButton1 = Button ("ItemButton1", ui, managerObj, "OnItem1");
		shop.ItemButton2 = Button ("ItemButton2", ui, managerObj, "OnItem2");
		shop.ItemButton3 = Button ("ItemButton3", ui, managerObj, "OnItem3");
		// Three fixed anchors at x 200, spaced 140 points apart from top to bottom (500, 360,
		// 220), next to the indicator, which carries a TweenTransform.
		shop.Pos1 = Obj ("Pos1", ui, 200, 500).transform;
		shop.Pos2 = Obj ("Pos2", ui, 200, 360).transform;
		shop.Pos3 = Obj ("Pos3", ui, 200, 220).transform;
		shop.SelectIndicator = Sprite ("SelectIndicator", ui, "select").gameObject;
		shop.SelectIndicator.AddComponent<TweenTransform> ();

		shop.ItemIcon = Sprite ("ItemIcon", ui).gameObject;
		shop.ItemName = Label ("ItemName", ui);
		shop.PriceText = Label ("PriceText", ui);
		shop.SkillName1 = Label ("SkillName1", ui);
		shop.SkillDesc1 = Label ("SkillDesc1", ui);
		shop.SkillName2 = Label ("SkillName2", ui);
		shop.SkillDesc2 = Label ("SkillDesc2", ui);
		shop.ChatBaloon = Sprite ("ChatBaloon", ui, "baloon").gameObject;
		// The owner's chat label is a child of the balloon sprite.
		shop.OwnerChat = Label ("OwnerChat", shop.ChatBaloon);
		shop.BuyButton = Button ("BuyButton", ui, managerObj, "OnBuyItem");
		shop.SyncButton = Button ("SyncButton", ui, managerObj, "OnSync");
		Button ("BackButton", ui, managerObj, "OnBack");
	}
}
