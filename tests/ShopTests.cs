/*
 * Takes one session through the shop: browsing characters and pixies, a Buy that ends in a
 * purchase-failed event and grants nothing, then purchases recorded through the test hook and
 * applied by Sync. Shown checks for an active button that sends a given message, which is how
 * hidden and available items are told apart. The closing reload from disk checks that the synced
 * unlocks were saved.
 */
using System.Linq;
using DataModels;
using UnityEngine;
using Xunit;

public class ShopTests
{
	static bool Shown (string function)
	{
		return Host.Active<UIButtonMessage> ().Any (b => b.functionName == function);
	}

	// Recorded purchases last for the process, so the one test that records them does all of it.
	[Fact]
	public void ShopListsItemsBuyIsUnpaidAndARecordedPurchaseSyncs ()
	{
		Game.Start ();
		string screen = Game.Steps ("wait:10", "click:OnGoShop", "click:OnItem2", "wait:1");
		Assert.Contains ("== scene: Shop", screen);
		Assert.Contains ("label OwnerChat: Welcome~", screen);
		Assert.Contains ("label ItemName: Farkas", screen);
		Assert.Contains ("label PriceText: 2.99 $", screen);
		Assert.Contains ("label SkillName1: Sword master", screen);
		Assert.Contains ("sprite SelectIndicator: select alpha 1 at 200,360", screen);
		Assert.False (Shown ("OnItem3"));

		string refused = null;
		System.Action<string> failed = e => refused = e;
		// The handler is attached only around the Buy steps and removed right after, because the
		// static event outlives this test.
		Prime31.GoogleIABManager.purchaseFailedEvent += failed;
		screen = Game.Steps ("click:OnFairyTab", "click:OnItem3", "click:OnBuyItem", "wait:1");
		Prime31.GoogleIABManager.purchaseFailedEvent -= failed;
		Assert.Contains ("10013", refused);
		Assert.Contains ("label ItemName: Frams", screen);
		Assert.Contains ("label SkillDesc2: Arrow cooldown -15%", screen);
		Assert.True (Shown ("OnItem3"));
		Assert.DoesNotContain ("label Title:", screen);
		Assert.Empty (Defines.MyProfile.user.havingPixieID);
		// After the failed Buy the pixie list is still empty and charData[5] is still unknown.
		Assert.Equal (CHAR_STATUS.STAT_UNKNOWN, Defines.MyProfile.user.charData [5].status);

		Prime31.GoogleIAB.RecordPurchaseForTest ("10001");
		screen = Game.Steps ("click:OnSync");
		Assert.Contains ("label Title: Bella Joined!", screen);
		Assert.Contains ("sprite Portrait: button_friend_005", screen);
		Assert.Equal (CHAR_STATUS.STAT_WAITING, Defines.MyProfile.user.charData [5].status);
		screen = Game.Steps ("click:OnOk", "wait:1", "click:OnCharTab");
		// Once Bella has joined, the item 1 button is gone from the character tab while item 2
		// remains.
		Assert.False (Shown ("OnItem1"));
		Assert.True (Shown ("OnItem2"));

		Prime31.GoogleIAB.RecordPurchaseForTest ("10011");
		screen = Game.Steps ("click:OnSync");
		Assert.Contains ("label Title: New pixie join you!", screen);
		Assert.Contains ("label Content: This is your first pixie.", screen);
		Assert.Equal (new[] { 2 }, Defines.MyProfile.user.havingPixieID);
		// A purchase already had unlocks nothing more and pops nothing.
		screen = Game.Steps ("click:OnOk", "wait:1", "click:OnSync");
		Assert.DoesNotContain ("label Title:", screen);

		// Clearing user and calling Load shows that Sync wrote the profile to disk, not only to
		// memory.
		Defines.MyProfile.user = null;
		Assert.True (Defines.MyProfile.Load ());
		Assert.Equal (CHAR_STATUS.STAT_WAITING, Defines.MyProfile.user.charData [5].status);
		Assert.Equal (new[] { 2 }, Defines.MyProfile.user.havingPixieID);
		Assert.Contains ("== scene: main", Game.Steps ("key:Escape"));
	}
}
