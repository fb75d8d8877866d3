/*
 * Wraps the UM_InAppPurchaseManager client for store connection, purchases and product info.
 * LoadStore connects and reports the result through one stored callback. BuyItem allows one
 * purchase at a time, shows a loading indicator, and returns an order id, receipt or transaction
 * id depending on platform. Each event handler unsubscribes itself on its first call, so one
 * request yields one result.
 */
using UnityEngine;

public class BillingManager : Singleton<BillingManager> {

	static bool isStoreInited = false;
	static bool IsInited = false;

	public struct ProductDetailInfo
	{
		public string SKU;
		public string price;
		public string title;
		public string description;
		public string priceAmountMicros;
		public string priceCurrencyCode;
		public string id;
		public string localizedPrice;
		public string currencySymbol;
	}

	private static System.Action<bool> CallBack;
	public static void init()
	{
		LoadStore();
	}

	public static void LoadStore(System.Action<bool> callBack = null)
	{
		// When already connected, this calls back at once and skips subscribing.
		if(UM_InAppPurchaseManager.Client.IsConnected)
		{
			if(callBack!=null) callBack(true);
			return;
		}

		Debug.Log("LoadStore");
		// Only one pending callback is kept, and a later call replaces it.
		CallBack = callBack;
		UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
		UM_InAppPurchaseManager.Client.Connect();
	}

	private void timeOut()
	{
		Debug.Log("LoadStore timeOut");
		if(CallBack!=null)
		{
			// The field is cleared before invoking, so the callback cannot fire twice if it starts
			// another load.
			System.Action<bool> callBack = CallBack;
			CallBack = null;
			callBack(false);
		}
	}

	static void OnBillingConnectFinishedAction (UM_BillingConnectionResult result) {
		UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
		Debug.Log("OnBillingConnectFinishedAction : " + result.message);

		if(CallBack!=null)
		{
			CallBack(result.isSuccess);
			CallBack = null;
		}
	}

	private static System.Action<bool, string> buyComplete;
	public static void BuyItem(string productId, System.Action<bool, string> callBack)
	{
		// Returns without calling callBack when not connected or while a purchase is pending.
		// buyComplete doubles as the in-progress flag.
		if(!UM_InAppPurchaseManager.Client.IsConnected)
		{
			return;
		}

		if(buyComplete != null)
			return;

		Loading.Enable("BuyItem");
		buyComplete = callBack;
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.Purchase(productId);
	}

	static void OnPurchaseFlowFinishedAction (UM_PurchaseResult result) {
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;

		if(buyComplete!=null)
		{
			// Platforms are checked in the order Google, iOS, WP8. Only the Google branch replaces
			// the payload with "error" on failure.
			if(result.Google_PurchaseInfo!=null)
			{	
				if(result.isSuccess)
					buyComplete(result.isSuccess, result.Google_PurchaseInfo.OrderId);
				else
					buyComplete(false, "error");
			}
			else if(result.IOS_PurchaseInfo != null)
			{
				buyComplete(result.isSuccess, result.IOS_PurchaseInfo.Receipt);
			}
			else if(result.WP8_PurchaseInfo != null)
			{
				buyComplete(result.isSuccess, result.WP8_PurchaseInfo.TransactionId);
			}
			else
			{
				buyComplete(result.isSuccess, "None PurchaseInfo");
			}

			buyComplete = null;
		}

		// Runs even with no pending callback, so the loading indicator enabled in BuyItem is
		// always dismissed.
		Loading.Disable("BuyItem");
	}

	public static ProductDetailInfo GetProductDetailInfo(string SKU)
	{
		ProductDetailInfo info = new ProductDetailInfo ();
		// Reads only the Android template, so every other field of the struct stays null.
		GoogleProductTemplate p =  UM_InAppPurchaseManager.GetProductById(SKU).AndroidTemplate;
		if(p!=null)
		{
			info.priceCurrencyCode = p.PriceCurrencyCode; 
			info.price = p.Price.ToString();
			info.localizedPrice = p.LocalizedPrice;
		}
		else
		{
			Debug.LogWarning("SKU : " + SKU + " NULL");
		}

		return info;
	}
}
