/*
 * Buys in-app products through BillingManager and sends each purchase to the server's purchase/buy
 * endpoint, keeping the purchase in a temp file until the server accepts it. BuyItem first offers
 * to resume any files left from earlier, then blocks double taps with singleFlag and queries the
 * inventory. It then either buys the product through _BuyItem or saves the unfinished purchases
 * the inventory returned. Both paths end in SendBillingCoroutine, which sends the saved files one
 * at a time. The static callbacks set in BuyItem are shared by all later steps, so a new BuyItem
 * call replaces them for any flow still running.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using static FileIO;

public static class Billing
{
	/// <summary>
	/// All pending purchases live as files in this folder; its existence alone is what
	/// CheckBillingData treats as leftover billing data.
	/// </summary>
	private static readonly string billingTempDirectory = System.IO.Path.Combine(Util.GetDocumentPath(), "Billing");
	private static readonly string billingTempFile = "billing";
	private static readonly bool receiptCheck = true;
    private static System.Action<uint, DataBase> UpdateCallback = null;
	private static System.Action SuccessCallback = null;
	private static System.Action FailedCallback = null;
	/// <summary>
	/// Cleared before each send and set by the request's success handler or by BuyFailed;
	/// SendBillingCoroutine waits on it.
	/// </summary>
	private static bool isEnd = false;
    private static readonly string PUBLIC_KEY = "YOUR_BILLING_PUBLIC_KEY";
	/// <summary>
	/// Set once the inventory query starts and cleared after _BuyItem hands the purchase to
	/// BillingManager, or before a retry after a failed query.
	/// </summary>
	private static bool singleFlag = false;
	private static System.Action<string, bool> errorCallback;
	private static System.Action<string> itemBackCallback;
	private static System.Action<int> finishCallback;

//------------------------------------------------------
//  購入処理
//------------------------------------------------------
	public static void BuyItem(Dictionary<string, int> products, string productCode, System.Action<uint, DataBase> updateCallback, System.Action successCallback, System.Action failedCallback)
    {
        // BillingManager is set up only once, the first time a key is missing.
        if (string.IsNullOrEmpty(BillingManager.publicKey))
        {
            BillingManager.publicKey = PUBLIC_KEY;
            BillingManager.Install();
        }

		BillingManager billmgr = SingletonMonoBehaviour<BillingManager>.Instance;

		UpdateCallback = updateCallback;
		SuccessCallback = successCallback;
		FailedCallback = failedCallback;

		// While the temp folder exists, the requested product is not bought; the user is only
		// offered to resend the saved purchases.
		if (receiptCheck)
		{
			// 残っている課金情報があるか確認する
			if (CheckBillingData())
			{
				// 課金の再開
				PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), Global.GetText("Billing_Resume"), (idx) =>
				{
					billmgr.StartCoroutine(SendBillingCoroutine(products));
				});
				return;
			}
		}
	
		//２重で購入ボタンを押せてしまうバグ対応
		if (singleFlag)
			return;

		singleFlag = true;

        // QueryInventory takes the product IDs as an array, so the dictionary keys are copied out;
        // prices stay in the dictionary for later lookup.
        string[] products_temp = new string[products.Keys.Count];
        products.Keys.CopyTo(products_temp, 0);

		billmgr.QueryInventory(products_temp, (retryObject) => InventorySuccess(retryObject, products, productCode), 
												(errorCode, isDisplay) => InventoryFailed(errorCode, (idx) =>
		{ 
			singleFlag = false;
			BuyItem(products, productCode, updateCallback, successCallback, failedCallback);
		}));
	}
	
	/// <summary>
	/// Makes the actual store purchase. On success the purchase is saved to the file without an
	/// index suffix and sent. On failure, FailedCallback runs, after a popup when the error asks to
	/// be shown.
	/// </summary>
	private static void _BuyItem(Dictionary<string, int> products, string productCode)
	{
		// 購入失敗
		System.Action<string, bool> errorDelegate = (errMsg, isDisplay) => 
		{
			if (isDisplay)
			{
				PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), Global.GetText("Billing_Purchase_Failed"), (idx) =>
				{
					if (FailedCallback != null) FailedCallback();
				});
			}
			else if (FailedCallback != null) FailedCallback();
		};

		// 購入成功
		System.Action<object> successDelegate = MakeBillingSuccessDelegate(products);
		SingletonMonoBehaviour<BillingManager>.Instance.BuyItem(productCode, successDelegate, errorDelegate);
		singleFlag = false;
	}

    private static void InventorySuccess(object retryObject, Dictionary<string, int> products, string productCode)
    {
        // Non-empty results are purchases the store still holds. Each one is saved as billing0,
        // billing1 and so on, then sent, and the product asked for is not bought in this call.
        List<GooglePurchase> retryPurchases = retryObject as List<GooglePurchase>;

		// リトライ情報がない場合、購入処理へ
		if (retryPurchases.Count == 0)
		{
            _BuyItem(products, productCode);
		}
		else
		{
			// リトライ情報が残っていた場合それを消化してからの実行となる
			PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), Global.GetText("Billing_Resume"), (idx) =>
			{
                UnityEngine.Debug.Log("retry count = " + retryPurchases.Count);

				BillingManager billmgr = SingletonMonoBehaviour<BillingManager>.Instance;
				// 登録処理を行う
				for (int i=0; i<retryPurchases.Count; ++i)
				{
					SaveTempBilling(retryPurchases[i], i);
				}
				billmgr.StartCoroutine(SendBillingCoroutine(products));
			});
		}
    }

    private static void InventoryFailed(string errorCode, System.Action<int> callback)
    {
        UnityEngine.Debug.LogWarning("QueryInventoryFailed(" + errorCode + ")");
        PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), Global.GetText("Billing_Retry"), callback);
    }

	/// <summary>
	/// Sends the user ID, device code, receipt JSON and signature to the server. BuyFailed is
	/// handed over as the failure handler, and it sets isEnd when run.
	/// </summary>
	private static void StartBuyRequest(object data, System.Action<object> success)
	{
		GooglePurchase purchaseInfo = data as GooglePurchase;

		Hashtable ht = new Hashtable();
		ht["usr_user_id"]   = Global.user.id;
        ht["receipt_json"]  = purchaseInfo.originalJson;
        ht["device_cd"]     = Configuration.deviceCd;
        ht["signature"]     = purchaseInfo.signature;

		Api.Request("purchase/buy", ht, success, BuyFailed);
	}

	private static System.Action<object> MakeBillingSuccessDelegate(Dictionary<string, int> products)
	{
		return (data) =>
		{
			UnityEngine.Debug.Log("Success Buy.");

			SaveTempBilling(data, -1);
			SingletonMonoBehaviour<BillingManager>.Instance.StartCoroutine(SendBillingCoroutine(products));
		};
	}

    /// <summary>
    /// Passes the server's add_num and the whole response to the caller's update callback.
    /// </summary>
    private static void BuySuccess(object data, string productCode, int price)
	{
		DataBase database = new DataBase(data);
		uint add_num = database.getValue<uint>("add_num");

        if (UpdateCallback != null) UpdateCallback(add_num, database);
	}

	private static IEnumerator BuyFailed()
	{
		isEnd = true;
		yield break;
	}

	/// <summary>
	/// On each loop it waits one frame and takes the first file in the folder. It sends the
	/// purchase in that file and waits for isEnd, then branches on Api.code: for 201 it consumes
	/// the purchase, for 203 it deletes the file, and for 0 it rescans. In all three cases it loops
	/// again. Any other code shows a failure popup and stops, leaving the files for the next
	/// resume. When no files remain, it deletes the folder and calls SuccessCallback.
	/// </summary>
	private static IEnumerator SendBillingCoroutine(Dictionary<string, int> products)
	{
        UnityEngine.Debug.Log("SendBilling");

		while (true)
		{
			yield return null;

			bool iserror = false;
			ArrayList files = new ArrayList();
			FileManager.GetAllFiles(billingTempDirectory, "*", ref files);
			
			if (files.Count > 0)
			{
				isEnd = false;
				string fileName = (string)files[0];
				object data = LoadTempBilling(fileName);
		
				string productCode = string.Empty;
				GooglePurchase purchase = data as GooglePurchase;
				productCode = purchase.productId;
				// Products missing from the price table count as price 0.
				int price = products.ContainsKey(productCode) ? products[productCode] : 0;
				
				// On server success the file is deleted before isEnd is set, so the next scan no
				// longer sees it.
				StartBuyRequest(data, (result) =>
                {
                    BuySuccess(result, productCode, price);
                    RemoveTempBilling(fileName);
                    isEnd = true;
                });
				
				while (!isEnd) { yield return null; }
				
				if (Api.code == 201)
				{
					// 消費
					SingletonMonoBehaviour<BillingManager>.Instance.ConsumePurchase(purchase.productId);
					continue;
				}
				else if (Api.code == 0)
				{
					continue;
				}
				else if (Api.code == 203)
				{
					// 既に処理されている課金データ
					RemoveTempBilling(fileName);
					continue;
				}
				else
				{
					iserror = true;
				}
			}
			else if (FileManager.IsDirectoryExists(billingTempDirectory))
			{
				FileManager.DeleteDirectory(billingTempDirectory);
			}

			if (iserror)
			{
                PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), Global.GetText("Billing_Failed"), (idx) =>
				{
					if (FailedCallback != null) FailedCallback();
				});
			}
			else
			{
				if (SuccessCallback != null) SuccessCallback();
			}
			break;
		}
	}

	private static bool CheckBillingData()
	{
		// リトライ情報がファイルに保存されているかを確認
		bool ret = false;
		if (FileManager.IsDirectoryExists(billingTempDirectory))
		{
			ret = true;
		}
		return ret;
	}

	private static void RemoveTempBilling(string fileName)
	{
		if (FileManager.IsFileExists(fileName))
		{
			FileManager.DeleteFile(fileName);
		}
	}

	/// <summary>
	/// Index -1 writes the file as plain "billing", and 0 and up append the index. Fields are
	/// written in a fixed order that LoadTempBilling must read back in the same order and sizes.
	/// </summary>
	private static void SaveTempBilling(object data, int idx)
	{
        UnityEngine.Debug.Log("SaveTempBilling");

		string appendStr = idx >= 0 ? idx.ToString() : string.Empty;
        FileManager.WriteBinary(System.IO.Path.Combine(billingTempDirectory, billingTempFile + appendStr), (bw) =>
        {
            GooglePurchase info = data as GooglePurchase;
            bw.Write(info.packageName);
            bw.Write(info.orderId);
            bw.Write(info.productId);
            bw.Write(info.developerPayload != null ? info.developerPayload : string.Empty);
            bw.Write(info.type != null ? info.type : string.Empty);
            bw.Write(info.purchaseTime);
            bw.Write((int)info.purchaseState);
            bw.Write(info.purchaseToken);
            bw.Write(info.signature);
            bw.Write(info.originalJson);
        });
	}

	/// <summary>
	/// Rebuilds a GooglePurchase from the dictionary, storing the time and state numbers back as
	/// strings. If the read callback never runs, null is returned and the error is shown in a
	/// popup.
	/// </summary>
	private static object LoadTempBilling(string fileName)
	{
		object data = null;

		FileManager.ReadBinary(fileName, (br) =>
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic["packageName"] = br.ReadString();
			dic["orderId"] = br.ReadString();
			dic["productId"] = br.ReadString();
			dic["developerPayload"] = br.ReadString();
			dic["type"] = br.ReadString();
			dic["purchaseTime"] = br.ReadInt64().ToString();
			dic["purchaseState"] = br.ReadInt32().ToString();
			dic["purchaseToken"] = br.ReadString();
			dic["signature"] = br.ReadString();
			dic["originalJson"] = br.ReadString();
			data = new GooglePurchase(dic);
		},
		(error) =>
        {
			PopupAlert.CreateOk(string.Empty, error);
		});
		return data;
	}
}
