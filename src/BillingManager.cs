// Bill Manager

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Keeps one callback pair at a time: each BuyItem, QueryInventory or ConsumePurchase call replaces
/// mOnSuccess and mOnFailed, so GoogleIAB results go to whichever caller registered last.
/// </summary>
public class BillingManager : SingletonMonoBehaviour<BillingManager>
{
	// Singleton

	static BillingManager() {
		// The static constructor runs before the class is first used and creates a hidden
		// GameObject carrying the component when the base reports no instance, so no scene has to
		// contain it.
		if (!SingletonMonoBehaviour<BillingManager>.isInstance) {
			GameObject obj = new GameObject("BillingManager");
			obj.hideFlags = HideFlags.HideInHierarchy;
			obj.AddComponent<BillingManager>();
		}
	}

	// State

	static public string publicKey {set; get;}

	// Method
	void Awake() {
		base.Awake ();
		// Keeps the object across scene loads so the GoogleIAB event subscriptions made in
		// OnEnable stay attached.
		DontDestroyOnLoad (gameObject);
	}

	void Start () {
	}

	void Update () {
	}

	void OnDestroy()
	{
		// Only the registered instance unbinds the billing service, so destroying a second copy
		// leaves the active binding in place.
		if (SingletonMonoBehaviour<BillingManager>.Instance == this)
			Uninstall();
	}

	void OnEnable() {
		Debug.Log("billing manager OnEnable");
		// Each subscription here is matched by a removal in OnDisable; without that, re-enabling
		// the component would call every handler twice.
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
	}

	void OnDisable() {
		Debug.Log("billing manager OnDisable");
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
	}

	public static void Install()
	{
		// Reads publicKey, so it must be assigned before Install is called.
		GoogleIAB.init( publicKey );
		GoogleIAB.enableLogging( true );
		GoogleIAB.setAutoVerifySignatures( true );
	}

	public static void Uninstall()
	{
		GoogleIAB.unbindService();		
	}

	public void BuyItem(string productId, Action<object> onSuccess, Action<string,bool> onFailed)
	{
		// Purchase flow: purchaseProduct leads to purchaseSucceededEvent, which consumes the
		// product; consume success then calls mOnSuccess with the GooglePurchase, and a purchase
		// or consume failure calls mOnFailed with true.
		mOnSuccess = onSuccess;
		mOnFailed = onFailed;
		Debug.Log("Buy Item(Android)" + productId);
		GoogleIAB.purchaseProduct( productId );
	}

	public void RestoreItem()
	{
	}

	/// <summary>
	/// The bool passed to mOnFailed is true for purchase and consume failures and false for
	/// billing-not-supported and inventory-query failures.
	/// </summary>
	private Action<object> mOnSuccess;
	private Action<string,bool> mOnFailed;

	private void billingNotSupportedEvent(string error)
	{
		Debug.Log("billingNotSupportedEvent: " + error);
		if (mOnFailed != null) mOnFailed("billingNotSupportedEvent: " + error, false);
	}

	private void billingSupportedEvent()
	{
		Debug.Log("billingSupportedEvent");
	}

	private void consumePurchaseFailedEvent(string error)
	{
		Debug.LogError("consumePurchaseFailedEvent: " + error);
		// Clearing the flag ends the WaitAsyncProcess loop.
		mExitAsyncProccess = false;
		if (mOnFailed != null) mOnFailed("consumePurchaseFailedEvent: " + error, true);
	}

	private void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.Log("consumePurchaseSucceededEvent");
		// Reached both after BuyItem's automatic consume and after an explicit ConsumePurchase.
		if (mOnSuccess != null) mOnSuccess(purchase);
		mExitAsyncProccess = false;
	}

	private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
	{
		// Only logs; the purchase flow continues when purchaseSucceededEvent fires.
		Debug.Log("purchaseCompleteAwaitingVerificationEvent: purchaseData = " + purchaseData + ", signatur = " + signature);
	}

	void purchaseFailedEvent(string error, int response)
	{
		Debug.Log("purchaseFailedEvent: " + error + "(" + response + ")");
		if (mOnFailed != null) mOnFailed("purchaseFailedEvent: " + error, true);
	}

	private void purchaseSucceededEvent(GooglePurchase purchase )
	{
		Debug.Log("purchaseSucceededEvent: ");
		// The product is consumed at once, so it can be bought again; the caller's success
		// callback waits for this consume to succeed.
		GoogleIAB.consumeProduct( purchase.productId );
	}

	private void queryInventoryFailedEvent( string error )
	{
		Debug.Log("queryInventoryFailedEvent: " + error);
		mExitAsyncProccess = false;
		if (mOnFailed != null) mOnFailed("queryInventoryFailedEvent: " + error, false);
	}

	private void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Debug.Log("queryInventorySucceededEvent: ");
		mExitAsyncProccess = false;

		// An empty list is only logged, and mOnSuccess still receives it.
		if (purchases.Count == 0)
			Debug.Log("Not Wait Query");

		foreach (var i in purchases)
			Debug.Log(i.originalJson);

		// The object passed is the List<GooglePurchase>, so the callback must cast it.
		if (mOnSuccess != null) mOnSuccess(purchases);
	}

	public void QueryInventory(string[] productIds, Action<object> onSuccess = null, Action<string,bool> onFailed = null)
	{
		mOnFailed = onFailed;
		mOnSuccess = onSuccess;
		// The flag is set before the coroutine starts, because the coroutine checks it on its
		// first step and would end at once if it were still false.
		mExitAsyncProccess = true;

		StartCoroutine(WaitAsyncProcess());
		GoogleIAB.queryInventory(productIds);
	}

	public void ConsumePurchase(string productId, Action<object> onSuccess = null, Action<string,bool> onFailed = null)
	{
		mOnFailed = onFailed;
		mOnSuccess = onSuccess;
		mExitAsyncProccess = true;

		StartCoroutine(WaitAsyncProcess());
		GoogleIAB.consumeProduct(productId);
	}

    /// <summary>
    /// True while a query or consume awaits its result; only the consume and inventory handlers
    /// reset it.
    /// </summary>
    private bool mExitAsyncProccess = false;
	private IEnumerator WaitAsyncProcess()
	{
		// Yields once per frame and ends on the first frame after a handler clears the flag.
		while (mExitAsyncProccess)
		{
			yield return null;
		}
	}
}
