// Stand-in for Prime31's Google Play billing plugin for this project: a stand-in that answers unpaid, not the library.
// Billing is always supported, the store knows the asked products, and no purchase succeeds; only a test's own call
// to GoogleIAB.RecordPurchaseForTest makes a purchase that later inventory queries report. Events fire at once.
using System;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable CS0067 // events this stand-in never raises (the game only subscribes to them)

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
		public override string ToString () { return "GooglePurchase " + productId; }
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public override string ToString () { return "GoogleSkuInfo " + productId; }
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void BillingSupported () { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void InventoryQueried (List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
		internal static void PurchaseFailed (string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
	}

	public static class GoogleIAB
	{
		static readonly List<string> mPurchased = new List<string>();

		public static void init (string publicKey) { GoogleIABManager.BillingSupported(); }

		public static void queryInventory (string[] skus)
		{
			List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
			foreach (string sku in skus) infos.Add(new GoogleSkuInfo { productId = sku });
			List<GooglePurchase> purchases = new List<GooglePurchase>();
			foreach (string id in mPurchased) purchases.Add(new GooglePurchase { productId = id });
			GoogleIABManager.InventoryQueried(purchases, infos);
		}

		/// <summary>Nothing can be paid here: the purchase always fails.</summary>
		public static void purchaseProduct (string sku) { GoogleIABManager.PurchaseFailed("billing unavailable: " + sku + " not purchased"); }

		/// <summary>
		/// For tests only: records a purchase of productId that later queryInventory calls report. Only a test's own
		/// call may use it; nothing in the game or the example calls it. Recorded purchases last for the process.
		/// </summary>
		public static void RecordPurchaseForTest (string productId) { mPurchased.Add(productId); }
	}

	public static class Utils
	{
		/// <summary>Writes the object (each item of a list) to the debug log.</summary>
		public static void logObject (object obj)
		{
			System.Collections.IEnumerable list = obj as System.Collections.IEnumerable;
			if (list == null || obj is string) { Debug.Log(obj); return; }
			List<string> items = new List<string>();
			foreach (object o in list) items.Add(o == null ? "null" : o.ToString());
			Debug.Log("[" + string.Join(", ", items) + "]");
		}
	}
}
