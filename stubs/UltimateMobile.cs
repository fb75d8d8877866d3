// Stand-in for the Ultimate Mobile plugin's billing (UM_InAppPurchaseManager) and game service
// (UM_GameServiceManager). Not rebuilt and never fakes a payment: a purchase answers unpaid unless a
// test's own call marked the product bought, and the game service only prints submitted scores.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UM_BaseResult
{
	public bool IsSucceeded;
}

public class UM_BillingConnectionResult
{
	public bool isSuccess;
	public string message;
}

public class UM_GooglePurchaseInfo
{
	public string OrderId = string.Empty;
}

public class UM_IOSPurchaseInfo
{
	public string Receipt = string.Empty;
}

public class UM_WP8PurchaseInfo
{
	public string TransactionId = string.Empty;
}

public class UM_PurchaseResult
{
	public bool isSuccess;
	public UM_GooglePurchaseInfo Google_PurchaseInfo;
	public UM_IOSPurchaseInfo IOS_PurchaseInfo;
	public UM_WP8PurchaseInfo WP8_PurchaseInfo;
}

public class GoogleProductTemplate
{
	public string PriceCurrencyCode;
	public float Price;
	public string LocalizedPrice;
}

public class UM_InAppProduct
{
	public GoogleProductTemplate AndroidTemplate;
}

/// <summary>
/// The billing client. Purchase and RestorePurchases answer on the next frame through Engine.Post.
/// </summary>
public class UM_BillingClient
{
	readonly HashSet<string> purchased = new HashSet<string>();

	public bool IsConnected { get; private set; }

	public event Action<UM_BillingConnectionResult> OnServiceConnected;
	public event Action<UM_PurchaseResult> OnPurchaseFinished;
	public event Action<UM_BaseResult> OnRestoreFinished;

	public void Connect()
	{
		IsConnected = true;
		UM_BillingConnectionResult result = new UM_BillingConnectionResult();
		result.isSuccess = true;
		result.message = "Connected";
		if (OnServiceConnected != null)
		{
			OnServiceConnected(result);
		}
	}

	/// <summary>
	/// Test hook: the test's own statement that this product is bought.
	/// </summary>
	public void MarkPurchased(string productId)
	{
		purchased.Add(productId);
	}

	public bool IsProductPurchased(string productId)
	{
		return purchased.Contains(productId);
	}

	public void Purchase(string productId)
	{
		UM_PurchaseResult result = new UM_PurchaseResult();
		result.isSuccess = purchased.Contains(productId);
		if (Application.platform == RuntimePlatform.Android)
		{
			result.Google_PurchaseInfo = new UM_GooglePurchaseInfo();
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			result.IOS_PurchaseInfo = new UM_IOSPurchaseInfo();
		}
		Debug.Log("UM_InAppPurchaseManager.Purchase " + productId + " -> " + (result.isSuccess ? "bought" : "unpaid"));
		Engine.Post(delegate
		{
			if (OnPurchaseFinished != null)
			{
				OnPurchaseFinished(result);
			}
		});
	}

	public void RestorePurchases()
	{
		UM_BaseResult result = new UM_BaseResult();
		result.IsSucceeded = true;
		Engine.Post(delegate
		{
			if (OnRestoreFinished != null)
			{
				OnRestoreFinished(result);
			}
		});
	}
}

public static class UM_InAppPurchaseManager
{
	static readonly UM_BillingClient client = new UM_BillingClient();
	static readonly Dictionary<string, GoogleProductTemplate> products = new Dictionary<string, GoogleProductTemplate>();

	public static UM_BillingClient Client
	{
		get { return client; }
	}

	/// <summary>
	/// Test hook: registers a product the store knows.
	/// </summary>
	public static void AddProduct(string id, float price, string currency)
	{
		GoogleProductTemplate template = new GoogleProductTemplate();
		template.PriceCurrencyCode = currency;
		template.Price = price;
		template.LocalizedPrice = price.ToString(CultureInfo.InvariantCulture) + " " + currency;
		products[id] = template;
	}

	/// <summary>
	/// Always a product; an unknown one has a null AndroidTemplate.
	/// </summary>
	public static UM_InAppProduct GetProductById(string id)
	{
		UM_InAppProduct product = new UM_InAppProduct();
		products.TryGetValue(id, out product.AndroidTemplate);
		return product;
	}
}

public enum UM_ConnectionState
{
	UNDEFINED,
	CONNECTING,
	CONNECTED,
	DISCONNECTED
}

public class UM_GameServiceManager
{
	static readonly UM_GameServiceManager instance = new UM_GameServiceManager();

	public static UM_GameServiceManager Instance
	{
		get { return instance; }
	}

	public UM_ConnectionState ConnectionSate
	{
		get { return UM_ConnectionState.CONNECTED; }
	}

	public void SubmitScore(string leaderboardId, long score)
	{
		Debug.Log("UM_GameServiceManager.SubmitScore " + leaderboardId + " " + score);
	}
}
