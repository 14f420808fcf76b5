// Stand-in for Prime31's GoogleIABManager (own code): the store's events, raised on a later frame by a hidden object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	private static GoogleIABManager instance;
	private static readonly Queue<Action> pending = new Queue<Action>();

	// Queues an answer; the hidden dispatcher raises it on its next Update.
	internal static void Post(Action answer)
	{
		if (instance == null)
		{
			var go = new GameObject("GoogleIABManager");
			go.hideFlags = HideFlags.HideInHierarchy;
			DontDestroyOnLoad(go);
			instance = go.AddComponent<GoogleIABManager>();
		}
		pending.Enqueue(answer);
	}

	private void Update()
	{
		// Answers queued while these run wait for the next frame.
		int count = pending.Count;
		for (int i = 0; i < count && pending.Count > 0; i++) pending.Dequeue()();
	}

	internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void RaiseBillingNotSupported(string error) { billingNotSupportedEvent?.Invoke(error); }
	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
	internal static void RaiseQueryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
	internal static void RaisePurchaseCompleteAwaitingVerification(string purchaseData, string signature) { purchaseCompleteAwaitingVerificationEvent?.Invoke(purchaseData, signature); }
	internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
	internal static void RaisePurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
	internal static void RaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
}
