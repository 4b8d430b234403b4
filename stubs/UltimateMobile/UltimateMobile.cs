// Stand-in for Ultimate Mobile billing and its Android/IOS Native parts: plain; purchases come back unpaid, the clipboard says what it is given.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class UM_InAppProduct
{
	public string id;
	public string LocalizedPrice { get { return "0.99 $"; } }
	public string ActualPrice { get { return "0.99 $"; } }
}

public class GooglePurchaseTemplate
{
	public string Signature;
	public string OriginalJson;
}

public class UM_PurchaseResult
{
	public bool isSuccess;
	public UM_InAppProduct product;
	public GooglePurchaseTemplate Google_PurchaseInfo;
}

public interface UM_InAppClient
{
	event Action<UM_PurchaseResult> OnPurchaseFinished;
	void Purchase(string productId);
}

public class UM_InAppPurchaseManager
{
	static Billing client = new Billing();

	public static UM_InAppClient Client { get { return client; } }

	public static UM_InAppProduct GetProductById(string id) { return new UM_InAppProduct { id = id }; }

	[ModuleInitializer]
	internal static void Subscribe()
	{
		Host.Resetting += () =>
		{
			client = new Billing();
		};
	}

	class Billing : UM_InAppClient
	{
		public event Action<UM_PurchaseResult> OnPurchaseFinished;

		// Unpaid, answered at once (the caller subscribes before it buys and unsubscribes in its handler).
		public void Purchase(string productId)
		{
			if (OnPurchaseFinished != null)
				OnPurchaseFinished(new UM_PurchaseResult { isSuccess = false, product = GetProductById(productId) });
		}
	}
}

public class AndroidNative
{
	public static void CopyToClipboard(string text) { Debug.Log("AndroidNative.CopyToClipboard: " + text); }
}

public class IOSNativeUtility
{
	public static void CopyToClipboard(string text) { Debug.Log("IOSNativeUtility.CopyToClipboard: " + text); }
}
