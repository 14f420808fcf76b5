/*
 * Lists purchasable items fetched from purchase/shopList and runs purchases through Billing. Start
 * requests the list asynchronously while pushing the menu, PushEnd then asks for age confirmation,
 * and InitItem builds the list when the reply arrives. OnClick guards against repeated taps with
 * singleFlag, which each purchase callback clears, and rebuilds the list from the purchase result.
 * Each Loading.AddCount is paired with a SubCount in the callbacks so the loading count returns to
 * where it started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuShopCharges : MenuBehaviour
{
	[SerializeField] private MenuList menuList;
	[SerializeField] private MenuShopChargesItem itemObj;
	[SerializeField] private Transform bottom;
	private List<Data_charges> oreList;
	private bool singleFlag; // 一回だけ、のためのフラグ

	void Awake()
	{
		base.Awake();
	}
	
	void Start()
	{
		base.Start();

		//現在販売しているオレ
		Loading.AddCount();
		oreList = new List<Data_charges>();
		
		var body = new Hashtable();
		body["usr_user_id"] = Global.user.id;
		
		Api.Request("purchase/shopList", body,
		            (result)=>{
			var db = new DataBase(result);
			
			oreList = db.CreateList<Data_charges>("purchase_shop_list");
			StartCoroutine(InitItem(oreList));
			Loading.SubCount();
		}, null, null, true);
		
		object obj = menuRoot.LastData("reset");
		Debug.Log("isreset : " + obj);
		// A true "reset" value from the previous menu clears the menu stack before pushing; a
		// missing or false value pushes normally.
		if (obj != null && (bool)obj)
		{
			menuRoot.ResetAndPushMenu(this, PushEnd);
		}
		else
		{
			menuRoot.PushMenu(this, PushEnd);
		}
		menuRoot.SetPosY(this.transform, menuRoot.global.pointTop2);
	}

	void PushEnd()
	{
		string ageText = Global.GetText("Shop_Charges_Age_Confirmation_Text");
		PopupAlert.CreateOkNg( Global.GetText("Shop_Charges_Age_Confirmation"),ageText,(int idx)=>{
			switch (idx)
			{
			case 1:
				//通過
				break;
			// Declining (index 2) loads MenuMypage with reset set to true; accepting leaves the
			// shop open.
			case 2:
				var	ht = new Hashtable();
				ht["reset"] = true;
				menuRoot.LoadMenu("MenuMypage", ht);
				break;
			}
		},Global.GetText("PopUp_Yes"),Global.GetText("PopUp_No"));
	}

	private IEnumerator InitItem(List<Data_charges> oreList)
	{
		menuList.Initialize(this, menuRoot.global.pointTop1, bottom, itemObj, oreList.Count, 
		                    (item, cnt)=> {
			var data = oreList[cnt];
			item.Initialize(this, data);
		}, null, null, true);
		
		//--EASE IN
		float delay = 0.0f;
		// Each item slides in from x = Configuration.WIDTH over 0.5 s, starting 0.05 s after the
		// previous one, so the fourth item waits 0.15 s.
		foreach ( var obj in menuList.list)
		{
			iTween.MoveFrom(obj.gameObject,iTween.Hash("x", Configuration.WIDTH, "time",0.5f,"islocal",true,"delay",delay));
			delay += 0.05f;
		}
		
		yield return null;
	}

	public void OnClick(Data_charges data)
	{
		// 一回だけ、か？
		if (singleFlag == true)
		{
			return;
		}

		singleFlag = true;
		// Builds a product_code-to-price map from the whole current list; Dictionary.Add throws if
		// two entries share a product_code.
		Dictionary <string, int> nullDataDic = new Dictionary <string, int>();
		foreach(var productItem in oreList)
		{
			nullDataDic.Add(productItem.product_code, (int)(productItem.product_price));
		}
		
		// アイテム購入
		Loading.AddCount();
		// Every callback calls Loading.SubCount to match the AddCount above and clears singleFlag,
		// either directly or when its popup is dismissed.
		Billing.BuyItem(nullDataDic, data.product_code, (add_num, result)=>{
			menuRoot.global.mypage.UpdateData(result, Api_mypage.eUpdateType.User_data);
			menuRoot.global.updateMypage(menuRoot.global.mypage);
			
			// The purchase result carries a fresh shop list, which replaces oreList and rebuilds
			// the items.
			oreList = result.CreateList<Data_charges>("purchase_shop_list");
			StartCoroutine(InitItem(oreList));
			Loading.SubCount();
			singleFlag = false;
			FoxManager.SendLtv(FoxManager.eFoxLTV.BillingAndroid, Global.user.id, data.product_code, data.product_price);
			FoxManager.SendEventPurchase(data.product_code, data.product_name, data.product_price);
		},
		//商品購入成功
		()=>{
			TapjoyManager.TrackBuyEvent( data.product_name, data.product_price);
			
			Loading.SubCount();
			PopupAlert.CreateOk(Global.GetText("Shop_Charges_BuyCompletion"),
			                    Global.GetText("Shop_Charges_BuyCompletion_Text"),
			(int a)=> {
				singleFlag = false;
			});
		},
		//--人数が多い場合アイテムの処理はuser/infoなので、
		//アイテム不足や時間切れなどの場合エラーハンドリングを行う
		()=> {
			Loading.SubCount();
			PopupAlert.CreateOk(
				Global.GetText("Shop_Charges_BuyMiss"),
				Global.GetText("Shop_Charges_BuyMiss_Text"),
				(int a)=>{
					singleFlag = false;
				});
		});
	}

	public void OnClickSettlement()
	{
		SoundManager.PlaySE(SoundManager.eDefault.Success);
		string text = Global.GetText("Shop_SettlementTitle");
		// Opens a webview titled with the text and loads the configured settlement page;
		// OnClickBusiness does the same for the business page.
		var web = SingletonMonoBehaviour<WebviewManager>.Instance;
		web.Create(text);
		web.LoadUrl(Configuration.WEB_SETTLEMENT);
	}
	
	public void OnClickBusiness()
	{
		SoundManager.PlaySE(SoundManager.eDefault.Success);
		string text = Global.GetText("Shop_BusinessTitle");
		var web = SingletonMonoBehaviour<WebviewManager>.Instance;
		web.Create(text);
		web.LoadUrl(Configuration.WEB_BUSINESS);
	}
}
