/*
 * Runs the reconstruction menu on top of MenuKingdomBehaviour. It collects its
 * MenuReconstructionItem children and enables each one only while its factory is idle and has a
 * next level. A click opens a confirmation popup, and confirming sends kingdom/levelupFactory,
 * whose response refreshes the user data, factory list and materials before the items are checked
 * again. Factory state is read through kingdomCommon, and opting in to buildCompleteCheck lets
 * that shared layer poll for completions and call BuildComplete here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuKingdomReconstruction : MenuKingdomBehaviour
{
	[SerializeField, Header("---復興確認画面Prefab")] GameObject prefConfirmation;

	private bool isButtonPush = false;
	private List<MenuReconstructionItem> reconstructionItemList;

	public override float npcMessageDispTime { get { return 3f; } }
	/// <summary>
	/// Opting in makes MenuKingdomCommon poll for finished constructions while this menu is on top
	/// of the stack.
	/// </summary>
	public override bool buildCompleteCheck { get { return true; } }


	void Awake()
	{
		base.Awake();

		// Gathers the items once at Awake; items added later are not tracked.
		reconstructionItemList = new List<MenuReconstructionItem>(GetComponentsInChildren<MenuReconstructionItem>());
	}

	void Start()
	{
		base.Start();

		header = UtilText.GetText("Kingdom_Reconstruction_Bar");
		menuRoot.global.SetHeader(header);

		UpdateItemEnable();
	}

	void Update()
	{
		// Clears the click latch every frame, so IsButtonPush blocks only repeated clicks within
		// the same frame.
		if (isButtonPush) isButtonPush = false;
	}

	public override void BuildComplete()
	{
		UpdateItemEnable();
	}

	private void UpdateItemEnable()
	{
		foreach (var item in reconstructionItemList)
		{
			// An item is clickable only when its factory is not under construction and a
			// next-level record exists.
			item.isEnabled = !kingdomCommon.CheckFactoryBuildNow(item.factory_cd) && kingdomCommon.GetNextFactoryLevel(item.factory_cd) != null;
		}
	}

	public override void PushCallback()
	{
		base.PushCallback();
	}

	/// <summary>
	/// Returns false and sets the latch on the first call in a frame, and true on any further call
	/// until Update clears it.
	/// </summary>
	private bool IsButtonPush()
	{
		if (isButtonPush) return true;

		isButtonPush = true;
		return false;
	}

	public void OnReconstructionButtonClicked(MenuReconstructionItem item)
	{
		if (IsButtonPush()) return;

		SoundManager.PlaySE(5);

		// The level is unsigned and one is added, so the test that decides the branch is whether a
		// next level exists; without one, the max-level alert is shown.
		var factoryLevel = kingdomCommon.GetFactoryLevel(item.factory_cd) + 1;
		var nextFactoryLevel = kingdomCommon.GetNextFactoryLevel(item.factory_cd);
		if (factoryLevel > 0 && nextFactoryLevel != null)
		{
			var obj = Instantiate(prefConfirmation) as GameObject;
			Util.Attach(menuRoot.global.transform, obj.transform);
			var popup = obj.GetComponent<MenuReconstructionPopup>();

			// Completion checks pause while the confirmation popup is open. Closing it, with or
			// without confirming, restores them.
			kingdomCommon.enableBuildComplete = false;
			popup.Open(item.popupTitle, item.popupText, nextFactoryLevel, () => {
				CallLevelupFactoryApi(item.factory_cd);
			}, () => {
				kingdomCommon.enableBuildComplete = true;
			});
		}
		else
		{
			PopupAlert.CreateOk(UtilText.GetText("PopUp_Warning", "注意"), UtilText.GetText("Kingdom_Reconstruction_Level_Max", "この施設は最大レベルに達しています。\nこれ以上レベルを上げることはできません。"), null);
		}
	}

	// 復興出来るかどうか
	private bool CheckReconstruction(mst_factory_level factory_level)
	{
		if (menuRoot.global.mypage.user_data.zill < factory_level.need_zill)
		{
			PopupAlert.CreateOk(UtilText.GetText("PopUp_Warning", "注意"), UtilText.GetText("Kingdom_Reconstruction_Missing_Zill", "ジルが不足しています。"), null);
			return false;
		}

		for (int i = 0; i < 5; ++i)
		{
			var materialId = factory_level.GetMaterialId(i);
			uint num = 0;
			var data = menuRoot.global.mypage.material_list.Find(x => x.mst_material_id == materialId);
			if (data != null)
			{
				num = data.count;
			}

			if (!factory_level.CheckMaterialCount(i, num))
			{
				PopupAlert.CreateOk(UtilText.GetText("PopUp_Warning", "注意"), UtilText.GetText("Kingdom_Reconstruction_Missing_Material", "素材が不足しています。"), null);
				return false;
			}
		}

		if (kingdomCommon.CheckFactoryBuildNow(factory_level.factory_cd))
		{
			PopupAlert.CreateOk(UtilText.GetText("PopUp_Warning", "注意"), UtilText.GetText("Kingdom_Reconstruction_Under_Construction", "現在建設中の施設です。"), null);
		}

		return true;
	}

	/// <summary>
	/// レベルアップ
	/// </summary>
	private void CallLevelupFactoryApi(uint factory_cd)
	{
		Hashtable request = new Hashtable();
		request["usr_user_id"] = Global.user.id;
		request["factory_cd"] = factory_cd;

		// Applies each section of the response only if it is present, then checks the items again
		// so their enabled state reflects the new factory data.
		Api.Request("kingdom/levelupFactory", request, (result) =>
		{
			var db = new DataBase(result);

			if (db.Contains("user_data"))
			{
				menuRoot.global.mypage.UpdateData(db, Api_mypage.eUpdateType.User_data);
				menuRoot.global.updateMypage(menuRoot.global.mypage);
			}

			if (db.Contains("factory_list"))
			{
				var factory_list = db.CreateList<Data_factory>("factory_list");
				if (factory_list != null)
				{
					kingdomCommon.UpdateFactoryList(factory_list);
				}
			}

			if (db.Contains("material_list"))
			{
				menuRoot.global.mypage.UpdateData( db, Api_mypage.eUpdateType.Material_list );		// prb_003
			}

			UpdateItemEnable();
		});
	}
}
