// Stand-in for Ultimate Mobile in-app billing (UM_InAppPurchaseManager and its result types): the store answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GooglePurchaseState
{
	PURCHASED,
	CANCELED,
	REFUNDED
}

public class GooglePurchaseTemplate
{
	public GooglePurchaseState state;
	public string originalJson;
	public string signature;
}

public class IOSStoreKitResponse
{
}

public class UM_InAppProduct
{
	public string id;
	public string ActualPrice;
	public string LocalizedPrice;
}

public class UM_PurchaseResult
{
	public bool isSuccess;
	public UM_InAppProduct product;
	public GooglePurchaseTemplate Google_PurchaseInfo;
	public IOSStoreKitResponse IOS_PurchaseInfo;
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
	public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;

	// Every product is offered at this price.
	const string Price = "0.99";

	readonly Dictionary<string, UM_InAppProduct> products = new Dictionary<string, UM_InAppProduct>();

	public bool IsInited { get; private set; }

	public void Init()
	{
		IsInited = true;
		Debug.Log("UM billing: connected");
	}

	public UM_InAppProduct GetProductById(string id)
	{
		UM_InAppProduct product;
		if (!products.TryGetValue(id, out product)) {
			product = new UM_InAppProduct { id = id, ActualPrice = Price, LocalizedPrice = "$" + Price };
			products[id] = product;
		}
		return product;
	}

	// The flow always ends unpaid: not successful, cancelled, with no receipt.
	public void Purchase(string sku)
	{
		Debug.Log("UM billing: purchase of " + sku + " not paid");
		Finish(new UM_PurchaseResult {
			isSuccess = false,
			product = GetProductById(sku),
			Google_PurchaseInfo = new GooglePurchaseTemplate { state = GooglePurchaseState.CANCELED },
			IOS_PurchaseInfo = new IOSStoreKitResponse()
		});
	}

	// For tests only: ends a purchase flow as paid, with the given receipt.
	public void CompletePurchaseForTest(string sku, string originalJson, string signature)
	{
		Finish(new UM_PurchaseResult {
			isSuccess = true,
			product = GetProductById(sku),
			Google_PurchaseInfo = new GooglePurchaseTemplate { state = GooglePurchaseState.PURCHASED, originalJson = originalJson, signature = signature },
			IOS_PurchaseInfo = new IOSStoreKitResponse()
		});
	}

	static void Finish(UM_PurchaseResult result)
	{
		if (OnPurchaseFlowFinishedAction != null)
			OnPurchaseFlowFinishedAction(result);
	}
}
