// Stand-in for the OUYA SDK (the OUYA console's store): with no console, in-app purchasing never completes its
// set-up, a product list comes back empty and a purchase request fails, answered to the registered listeners.
using System.Collections.Generic;
using UnityEngine;

public static class OuyaSDK
{
	public interface IGetProductsListener
	{
		void OuyaGetProductsOnSuccess(List<Product> products);
		void OuyaGetProductsOnFailure(int errorCode, string errorMessage);
		void OuyaGetProductsOnCancel();
	}

	public interface IPurchaseListener
	{
		void OuyaPurchaseOnSuccess(Product product);
		void OuyaPurchaseOnFailure(int errorCode, string errorMessage);
		void OuyaPurchaseOnCancel();
	}

	public class Product
	{
		public string identifier;
		public string name;
		public int priceInCents;

		public int getPriceInCents()
		{
			return priceInCents;
		}
	}

	public class Purchasable
	{
		public string productId;

		public Purchasable(string productId)
		{
			this.productId = productId;
		}

		public static explicit operator Purchasable(string productId)
		{
			return new Purchasable(productId);
		}
	}

	public class Receipt
	{
	}

	static readonly List<IGetProductsListener> productsListeners = new List<IGetProductsListener>();
	static readonly List<IPurchaseListener> purchaseListeners = new List<IPurchaseListener>();

	/// <summary>
	/// Fixed false here, unlike the OUYA SDK, which reports true once its in-app purchasing has
	/// initialized.
	/// </summary>
	public static bool isIAPInitComplete()
	{
		return false;
	}

	public static void registerGetProductsListener(IGetProductsListener listener)
	{
		productsListeners.Add(listener);
	}

	public static void unregisterGetProductsListener(IGetProductsListener listener)
	{
		productsListeners.Remove(listener);
	}

	public static void registerPurchaseListener(IPurchaseListener listener)
	{
		purchaseListeners.Add(listener);
	}

	public static void unregisterPurchaseListener(IPurchaseListener listener)
	{
		purchaseListeners.Remove(listener);
	}

	/// <summary>
	/// Each listener gets an empty product list here, and each purchase request fails with code -1;
	/// the OUYA SDK asks its store instead.
	/// </summary>
	public static void requestProductList(List<Purchasable> purchasables)
	{
		foreach (IGetProductsListener listener in productsListeners.ToArray())
			PluginRunner.Later(() => listener.OuyaGetProductsOnSuccess(new List<Product>()));
	}

	public static void requestPurchase(Purchasable purchasable)
	{
		foreach (IPurchaseListener listener in purchaseListeners.ToArray())
			PluginRunner.Later(() => listener.OuyaPurchaseOnFailure(-1, "OUYA store not available"));
	}
}

public class OuyaGameObject : MonoBehaviour
{
	public static OuyaGameObject Singleton;
	public List<string> Purchasables = new List<string>();

	void Awake()
	{
		Singleton = this;
	}
}
