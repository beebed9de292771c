// Stand-in for Prime31's Google Play in-app billing plugin (GoogleIAB, GoogleIABManager): with no Google Play,
// billing is never reported supported, the inventory holds no purchase and a purchase fails with its reason.
// Only a test's own call to GoogleIABManager.RaisePurchaseSucceeded makes a purchase succeed.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
	public string productId;
}

public class GoogleSkuInfo
{
}

public static class GoogleIAB
{
	public static void init(string publicKey)
	{
	}

	public static void queryInventory(string[] skus)
	{
		PluginRunner.Later(GoogleIABManager.RaiseInventory);
	}

	public static void purchaseProduct(string sku)
	{
		PluginRunner.Later(() => GoogleIABManager.RaisePurchaseFailed("Billing is not available"));
	}

	/// <summary>
	/// Raises no event in this stub, while Prime31's plugin answers with a consume succeeded or
	/// failed event.
	/// </summary>
	public static void consumeProduct(string sku)
	{
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

	internal static void RaiseInventory()
	{
		queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
	}

	internal static void RaisePurchaseFailed(string reason)
	{
		purchaseFailedEvent?.Invoke(reason);
	}

	public static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		purchaseSucceededEvent?.Invoke(purchase);
	}
}
