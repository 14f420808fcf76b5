/*
 * Shows the player's gift list, fetched from the server one page at a time, and handles opening,
 * receiving, protecting and deleting single gifts as well as a receive-all or delete-all button.
 * Start requests page 0 through CallPresentListApi, which appends the page to present_list and
 * starts one atlas-loading coroutine per stored gift. ListSet waits until every one of those
 * coroutines has reported back, then fills a pool of at most eight reusable rows inside a wrap
 * content. PresentInit refills rows as they scroll and asks for the next page when the last loaded
 * row appears. Taps are debounced through isButtonPush, which Update clears. ExitCallback writes
 * the read and unread counts back to mypage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//==============================================================
/// <summary>
/// プレゼント一覧
/// </summary>

public class MenuPresentBox : MenuBehaviour
{
	// リスト上での表示数
	private readonly int			LIST_DRAW_COUNT			= 8;

	// リスト表示最大ページ数
	private const int				LIST_PAGE_MAX			= 10;
	
	#region public val
	[SerializeField]
	[Header("---リスト操作用オブジェクト")]
	UIScrollView					presentList;
	[SerializeField]
	GuardianWrapContent				wrap;

	[Header("---プレゼントリストアイテムオブジェクト")]
	[SerializeField]
	MenuPresentItem					presentItem;

	[Header("---一括操作用のボタン文字")]
	[SerializeField]
	UILabel							LumpingLabel;

	[SerializeField]
	[Header("---プレゼント詳細")]
	GameObject						MenuPresentDetailPrefab;
	#endregion

	/// <summary>
	/// Single detail popup instance, created lazily by CreatePresentPopup and reused;
	/// DetailSimpleOpen waits for it to become null.
	/// </summary>
	MenuPresentDetail				MenuPresentDetailObj;

	UtilNewFlagControl				utilFlagCtrl;

	/// <summary>
	/// Pool of row components reused across ListSet calls; extra rows are destroyed when the list
	/// shrinks.
	/// </summary>
	List<MenuPresentItem>	    	presentObjList;

	/// <summary>
	/// Every gift loaded so far, across all pages, in server order; index i matches the wrap's real
	/// index -i.
	/// </summary>
	List<Data_present>				present_list		= new List<Data_present>();

	/// <summary>
	/// Chosen by CheckNewFlag: Receipt while any gift is unread, otherwise Delete; OnLumpingClicked
	/// picks its endpoint from it.
	/// </summary>
	eLumpingState					eLumping;

	/// <summary>
	/// One-frame tap lock: set by IsButtonPush and cleared by the next Update.
	/// </summary>
	bool isButtonPush;

	/// <summary>
	/// Page number last requested; PresentInit increments it before each request, and AllDelete and
	/// ExitCallback reset it to 0.
	/// </summary>
	int drawListCount;
	/// <summary>
	/// Seeded from menuRoot.LastData in Start, adjusted locally, and pushed to mypage in
	/// ExitCallback.
	/// </summary>
	uint notReadCount;
	uint readCount;

	/// <summary>
	/// Counts finished CreateAtlas coroutines; ListSet does not build rows until it reaches
	/// present_list.Count.
	/// </summary>
	uint atlasCheckCnt;
	/// <summary>
	/// True while a next-page request started from PresentInit is pending, so only one is in
	/// flight.
	/// </summary>
	bool isCheck = false;

	public enum eLumpingState
	{
		Receipt,
		Delete,
	}

	new void Awake()
	{
		base.Awake();
		// Created here so that Start can call Load on it.
		utilFlagCtrl = new UtilNewFlagControl();

	}

	//-----------------------------------------------
	/// <summary>
	/// 開始
	/// </summary>

	new void Start()
	{
		base.Start();

		// このメニューの終了時のコールバックを設定
		menuRoot.PushMenu(this, null, true);

		// 親ウインドウのヘッダー表示を更新
		header = UtilText.GetText("Present_Box_Bar");
		menuRoot.global.SetHeader(header);
		// Runs when the menu is left; it stores the counts and saves the flag data.
		exitCallback = new System.Action<System.Action>(ExitCallback);

		drawListCount = 0;
		notReadCount = (uint)menuRoot.LastData("present_unread_cnt");
		readCount = (uint)menuRoot.LastData("present_cnt");
		// 情報設定
		string s = UtilText.GetText("Present_News_Info", "");
		menuRoot.global.SetInfomation(new string[]{ s });

		utilFlagCtrl.Load();

		// プレゼントのデータを取得
		CallPresentListApi(drawListCount, (_listCount) =>
			{
				// The button label and mode are set from the first page before any row exists.
				CheckNewFlag();
				StartCoroutine(ListSet(_listCount));
			},
			() =>
			{
				// An empty first page skips ListSet and goes straight to the "no presents" alert.
				StartCoroutine(DetailSimpleOpen());
			});
	}

	// 通信失敗時(プレゼントリスト一覧リクエスト失敗時)
	IEnumerator failed()
	{
		// These failure handlers, this one and the four below, end at once; a failed request only
		// stops the flow, because the success callback never runs.
		yield break;
	}

	// 通信失敗時(プレゼント受け取りリクエスト失敗時)
	IEnumerator ReceiptFailed()
	{
		yield break;
	}

	// 通信失敗時(すべて受け取る/すべて削除リクエスト失敗時)
	IEnumerator AllLumpingFailed()
	{
		switch (eLumping)
		{
		case MenuPresentBox.eLumpingState.Receipt:
			break;
		case MenuPresentBox.eLumpingState.Delete:
			break;
		}
		yield break;
	}

	// 通信失敗時(プレゼント削除リクエスト失敗時)
	IEnumerator DeleteFailed()
	{
		yield break;
	}

	// 通信失敗時(プレゼント保護リクエスト失敗時)
	IEnumerator ProtectFailed()
	{
		yield break;
	}

	void Update()
	{
		// Clearing here lets IsButtonPush reject only the taps that arrive before the next frame's
		// Update.
		if (isButtonPush)
		{
			isButtonPush = false;
		}
	}

	/// <summary>
	/// Posts the user id and page number. An empty "present_list" calls _action and appends
	/// nothing; otherwise the page is appended, _success gets the page size, and atlas loading
	/// restarts for the whole list. For example, page 0 with 20 gifts followed by page 1 with 20
	/// starts 40 coroutines, and atlasCheckCnt must reach 40.
	/// </summary>
	void CallPresentListApi(int _page, System.Action<int> _success, System.Action _action)
	{
		Hashtable param = new Hashtable();
		param ["usr_user_id"]	= Global.user.id;
		param ["page"]			= _page;

		Api.Request("present/presentList", param, (System.Object result) =>
			{
				int count = 0;

				DataBase data = new DataBase(result);
				var presentList = data.CreateList<Data_present>("present_list");
				if(presentList.Count <= 0)
				{
					if(_action != null)
						_action();

					return;
				}

				present_list.AddRange(presentList.ToArray());
				count = presentList.Count;

				if(_success != null)
					_success(count);


				// The reset comes after _success, so a ListSet started from _success is already
				// waiting on the counter.
				atlasCheckCnt = 0;
				// All is used as a for-each: the lambda always returns true, so every element is
				// visited.
				present_list.All(present => 
					{
						StartCoroutine(
							CreateAtlas(
								(ePresentCD)present.present_cd, 
								present.present_id, 
								() => atlasCheckCnt++));
						return true;
					});
			},
			failed);
	}

	/// <summary>
	/// ボタンを押していいかチェック
	/// </summary>
	/// <returns>true:押下済み / false:押してよし.</returns>
	public bool IsButtonPush()
	{
		// The first call in a frame returns false and takes the lock; later calls return true
		// until Update releases it.
		if (isButtonPush) return true;

		isButtonPush = true;
		return false;
	}

	void CheckNewFlag()
	{
		bool check = false;
		foreach (var _pre in present_list)
		{
			if (!_pre.read_flag)
			{
				check = true;
				break;
			}
		}

		string str = check ? UtilText.GetText("Present_Receipt_All") : UtilText.GetText("Present_Delete_All");
		LumpingLabel.text = str.ToString();
		eLumping = check ? eLumpingState.Receipt : eLumpingState.Delete;
	}

	//-----------------------------------------------
	/// <summary>
	/// リストの作成
	/// </summary>

	IEnumerator ListSet(int _listCount)
	{
		// プレゼントがなかったら表示する！
		if (_listCount <= 0)
		{
			StartCoroutine(DetailSimpleOpen());
			yield break;
		}

		// Rows need the atlases, so building waits until every gift's coroutine has called back.
		while (atlasCheckCnt < present_list.Count)
			yield return null;

		// Keeps the scroll panel drawn above this menu's panel.
		presentList.panel.depth = this.panel.depth + 1;

		this.wrap.onInitializeItem = this.PresentInit;
		// Indices run from -(n-1) to 0 because rows stack downward; for 20 gifts, minIndex is -19.
		this.wrap.minIndex = (_listCount - 1) * -1;
		this.wrap.maxIndex = 0;

		if (presentObjList == null)
		{
			presentObjList = new List<MenuPresentItem>();
		}

		// For example, 12 gifts give 8 rows and 3 gifts give 3.
		int loopCount = (_listCount > LIST_DRAW_COUNT) ? LIST_DRAW_COUNT : _listCount;

		GameObject go = null;
		MenuPresentItem item = null;
		for (int i = 0; i < loopCount; ++i)
		{
			// Rows already in the pool are reused; new ones are instantiated and attached to the
			// wrap.
			bool isDup = presentObjList.Count > i;
			if (isDup)
				go = presentObjList[i].gameObject;
			else
				go = Instantiate(presentItem.gameObject) as GameObject;

			if (go == null) continue;

			go.SetActive(true);

			if (!isDup)
				Util.Attach(wrap.transform, go.transform);

			item = go.GetComponent<MenuPresentItem>();
			if (item == null) continue;

			// Row i sits at y = -itemSize * i, so row 2 with an itemSize of 100 sits at -200.
			go.transform.localPosition = new Vector3(0, -1 * wrap.itemSize * i);
			go.SetActive(true);

			// The zero-padded name ("003") lets SortAlphabetically order the rows by index.
			go.name = i.ToString("000");

			var present = present_list[i];

			item.Initialize(this, present, i);

			if (isDup)
				presentObjList[i] = item;
			else
				presentObjList.Add(item);
			if (loopCount > 1)
			{
				wrap.SortAlphabetically();
				presentList.ResetPosition();
			}

			go = null;
			item = null;
		}

		//　リスト数が　表示数を　超えてる　場合
		if (presentObjList.Count > loopCount)
		{
			// Destroys pooled rows from the end down to loopCount and then drops the nulls; a pool
			// of 8 rebuilt for 3 gifts loses indices 7 to 3.
			int count = presentObjList.Count - 1;
			while(count >= 0)
			{
				if (count < loopCount)
				{
					break;
				}
				presentObjList[count].gameObject.transform.parent = null;
				DestroyImmediate(presentObjList[count].gameObject);

				presentObjList[count] = null;

				count--;
			}
			presentObjList.RemoveAll(n => n == null);
			presentObjList.TrimExcess();
		}

		//アイテムが６を超えている場合リスト更新を許可
		wrap.isUpdate = presentObjList.Count > 6;
		wrap.SortAlphabetically();
		presentList.restrictWithinPanel = true;
		presentList.ResetPosition();
	}

	//-----------------------------------------------
	/// <summary>
	/// アイテムの初期化
	/// </summary>
	/// <param name="_go"></param>
	/// <param name="_wrapIndex"></param>
	/// <param name="_realIndex"></param>

	public void PresentInit(GameObject _go, int _wrapIndex, int _realIndex)
	{
		// Real indices are zero or negative, so the absolute value is the present_list index.
		var wrapIndex = Mathf.Abs(_realIndex);

		if(wrapIndex != 0)
		{
			// Reaching the last loaded row requests the next page. When it arrives, minIndex is
			// extended to the new length and the rows are re-wrapped. An empty page calls neither
			// callback, so isCheck stays true.
			if(Mathf.Abs(wrap.minIndex) == wrapIndex)
			{

				if(!isCheck)
				{
					isCheck = true;
					this.CallPresentListApi((drawListCount += 1), 
						(cnt) => 
						{
							wrap.minIndex = (present_list.Count - 1) * -1;
							isCheck = false;
							wrap.WrapContent();
						},
						null);
				}
			}
		}

		//　データとリストの数が違う場合は　以下の処理はしません。
		if (present_list.Count <= wrapIndex) return;

		_go.name = wrapIndex.ToString("000");

		MenuPresentItem item = _go.GetComponent<MenuPresentItem>();

		// Rows scrolled past the loaded data leave the early return above untouched.
		var present = present_list[wrapIndex];

		if (present == null || item == null) return;

		// 非アクティブの場合 表示
		if (!item.gameObject.activeSelf)
		{
			item.gameObject.SetActive(true);
		}

		item.Initialize(this, present, wrapIndex);
	}

	void ListResetPosition()
	{
		// Moves the scroll view back to its origin and zeroes the clip region's y offset, keeping
		// x, z and w.
		presentList.transform.localPosition = new Vector3(0,0,0);
		presentList.panel.baseClipRegion = new Vector4(presentList.panel.baseClipRegion.x, 0, presentList.panel.baseClipRegion.z, presentList.panel.baseClipRegion.w);
	}

	//-----------------------------------------------
	/// <summary>
	/// 全て受け取る
	/// </summary>

	void AllReceipt(DataBase _database)
	{
		// _database is null when the response was null; the local read flags are still updated.
		if (_database != null)
		{
			UpdateData(_database);
		}

		//次へを押しているのを考慮
		var onlyElement = present_list.Where(n => n.present_cd != 0u);

		foreach (var _present in onlyElement)
		{
			_present.read_flag = true;
		}
		foreach (var item in presentObjList)
		{
			MenuPresentItem obj = item as MenuPresentItem;
			if (obj != null)
			{
				if (obj.presentCd != 0u)
				{
					obj.ItemOpen();
				}
			}
		}

		// Recounted from the list instead of decremented, so it matches the flags just set.
		notReadCount = (uint)present_list.Count(n => !n.read_flag);

		CheckNewFlag();
	}

	void AllDelete(DataBase _database)
	{
		// The local list is replaced by whatever list the delete response returns, and the rows
		// are rebuilt from it.
		var db = _database.CreateList<Data_present>("present_list");

		present_list.Clear();
		present_list.TrimExcess();
		present_list.AddRange(db.ToArray());

		drawListCount = 0;
		readCount = (uint)present_list.Count;

		StartCoroutine(ListSet(present_list.Count));
		StartCoroutine(EndReset());
	}

	void UpdateData(DataBase _database)
	{
		// Each section is pushed into mypage only when its key is in the response.
		if(_database.Contains("user_data"))
		{
			menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.User_data);
			menuRoot.global.updateMypage(menuRoot.global.mypage);
		}

		if (_database.Contains("item_list"))
		{
			menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Item_list);
		}

		if (_database.Contains("jewel_list"))
		{
			menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Jewel_list);
		}

		if (_database.Contains("material_list"))
		{
			menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Material_list);

		}

		if (_database.Contains("card_list"))
		{
			menuRoot.global.mypage.UpdateData(_database, Api_mypage.eUpdateType.Card_list);

			if (_database.Contains("add_card_list"))
			{
				//　プレゼントでカードをもれなく手に入れます
				var data = _database.CreateList<Data_card>("add_card_list");
				// This return leaves the whole method; the card block is the last section, so
				// nothing else is skipped.
				if (data.Count <= 0) return;

				utilFlagCtrl.AddList(data);

				var new_card = data.Where(n => n.new_flag);

				if (new_card.Count() > 0)
				{
					foreach (Data_card _card in new_card)
					{
						// Copies the new card's data onto the matching entry already in
						// mypage.card_list.
						Data_card card = menuRoot.global.mypage.card_list.FirstOrDefault(n => n.usr_user_card_id == _card.usr_user_card_id);
						card.CopyFrom(_card);
					}
				}
			}
		}
	}

	//-----------------------------------------------
	/// <summary>
	/// アイテムの削除
	/// </summary>

	void ItemDelete(int _deleteIndex)
	{
		Hashtable param = new Hashtable();
		param ["usr_user_id"]			= Global.user.id;
		// The id is read before the request, while _deleteIndex still points at the chosen gift.
		param ["usr_user_present_id"]	= present_list[_deleteIndex].usr_user_present_id;
		param ["all_delete_flag"]		= 0;

		Api.Request("present/delete", param, (System.Object result) =>
		{
			// Guarded because readCount is unsigned and would wrap past zero.
			if(readCount != 0)
				readCount -= 1;

			// After removal, server entries overwrite the local ones position by position and any
			// extra ones are appended; 19 local entries against 20 returned means 19 copies and 1
			// add.
			present_list.RemoveAt(_deleteIndex);

			// ヘッダの戻る処理ではないため変更不可
			DataBase data = new DataBase(result);
			var list = data.CreateList<Data_present>("present_list");
			for (int i = 0; i < list.Count; i++)
			{
				if (present_list.Count <= i)
				{
					present_list.Add(list[i]);
				}
				else
				{
					present_list[i].CopyFrom(list[i]);
				}
			}
			StartCoroutine(ListSet(present_list.Count));
			StartCoroutine(EndReset());

		}, DeleteFailed);
	}

	/// <summary>
	/// Resets the scroll position every frame for 60 frames while the rebuilt rows settle.
	/// </summary>
	IEnumerator EndReset()
	{
		int count = 0;

		//リストが書き換わってしまうので終了フレームまで
		while (count < 60)
		{
			presentList.ResetPosition();

			yield return null;

			count++;
		}

	}
	void ItemProtection(int _protectIndex)
	{
		Hashtable param = new Hashtable();
		param ["usr_user_id"]			= Global.user.id;
		param ["usr_user_present_id"]	= present_list[_protectIndex].usr_user_present_id;
		// Sends the toggled flag as 0 or 1; the local flag flips only in the success callback.
		param ["protect_flag"]			= System.Convert.ToUInt32(!present_list[_protectIndex].protect_flag);


		Api.Request("present/protect", param, (result) =>
		{
			present_list[_protectIndex].protect_flag = !present_list[_protectIndex].protect_flag;

			// The row is found by gift id, not by index, because the pool holds only the visible
			// rows.
			var data = presentObjList.FirstOrDefault(n => n.usr_user_presentId == present_list[_protectIndex].usr_user_present_id);
			if (data != null)
			{
				data.isProtection = present_list[_protectIndex].protect_flag;
			}

		}, ProtectFailed);
	}

	/// <summary>
	/// プレゼント内の個別プレゼントのダイアログ作成
	/// </summary>
	void CreatePresentPopup()
	{
		//未使用の場合作成
		if (MenuPresentDetailObj == null)
		{
			// If instantiation fails, the popup stays null and the callers skip opening it.
			GameObject obj = Instantiate(MenuPresentDetailPrefab) as GameObject;
			if (obj == null) return;

			MenuPresentDetailObj = obj.GetComponent<MenuPresentDetail>();
			// Parented under this menu.
			Util.Attach(this.gameObject, obj);
		}
	}

	/// <summary>
	/// Used for gifts that were already read: TRIPLE layout with no response data.
	/// </summary>
	void DetailOpen(Data_present _present, int _index)
	{
		CreatePresentPopup();
		if (MenuPresentDetailObj != null)
		{
			MenuPresentDetailObj.Open(this, new Vector2(640f, 650f), MenuPresentDetail.eOpenType.TRIPLE, _present, null, _index, (_type, _selectIndex) =>
			{
				// Popup buttons share the same tap lock as the list.
				if (IsButtonPush()) return;
				switch (_type)
				{
				case MenuPresentDetail.ePresentButtonType.Delete:
						ItemDelete(_selectIndex);
						break;

					case MenuPresentDetail.ePresentButtonType.Protection:
						ItemProtection(_selectIndex);
						break;

					case MenuPresentDetail.ePresentButtonType.Close:
						break;
				}
			});
		}

	}
	/// <summary>
	/// Used right after a successful receive: ONEC layout showing the receive response.
	/// </summary>
	void DetailOpen(Data_present _present, int _index, DataBase _db)
	{
		CreatePresentPopup();
		if (MenuPresentDetailObj != null)
		{
			MenuPresentDetailObj.Open(this, new Vector2(640f, 650f), MenuPresentDetail.eOpenType.ONEC, _present, _db, _index, (_type, _selectIndex) =>
			{
				if (IsButtonPush()) return;
				switch (_type)
				{
				case MenuPresentDetail.ePresentButtonType.Delete:
						ItemDelete(_selectIndex);
						break;
	
					case MenuPresentDetail.ePresentButtonType.Protection:
						ItemProtection(_selectIndex);
						break;
	
					case MenuPresentDetail.ePresentButtonType.Close:
						break;
				}
			});
		}
	}

	IEnumerator DetailSimpleOpen()
	{
		// Waits until any detail popup reference is gone before showing the "no presents" alert.
		while (MenuPresentDetailObj != null)
			yield return null;

		PopupAlert.CreateOk(UtilText.GetText("Common_Complete", "完了！"), 
			UtilText.GetText("Present_Not_Item", "プレゼントがありません"), 
			id =>
			{
				// Confirming the alert leaves this menu.
				menuRoot.global.OnBackClicked();
			});
	}

	//-----------------------------------------------
	/// <summary>
	/// リストをクリック 
	/// </summary>
	/// <param name="_index">_index.</param>

	public void OnPresentListClicked(int _index)
	{
		// Unread gifts are received through the server first and then shown with the response;
		// read gifts open directly.
		if (IsButtonPush()) return;

		Data_present present = present_list[_index];
		if (present != null)
		{
			// 未開封だったら
			if (!present.read_flag)
			{
				Hashtable param = new Hashtable();
				param ["usr_user_id"] = Global.user.id;
				param ["usr_user_present_id"] = present.usr_user_present_id;

				Api.Request("present/receive", param, (result) =>
				{
					if (notReadCount != 0)
						notReadCount -= 1;

					DataBase _db = new DataBase(result);
					DetailOpen(present, _index, _db);
					UpdateData(_db);
				}, ReceiptFailed);
			}
			else
			{
				DetailOpen(present, _index);
			}
			// Marked read as soon as it is tapped, before the receive response arrives, so the
			// label and the button mode update at once.
			present_list[_index].read_flag = true;
			var item = presentObjList.FirstOrDefault(n => n.usr_user_presentId == present.usr_user_present_id);

			item.newLabelEnabled = !present_list[_index].read_flag;

			CheckNewFlag();
		}
	}

	public void OnLumpingClicked()
	{
		if (IsButtonPush()) return;

		//SE 再生
		SoundManager.PlaySE(6);

		// The Delete mode reuses present/delete with id 0 and all_delete_flag 1.
		Hashtable param = new Hashtable();
		param["usr_user_id"] = Global.user.id;

		string url = string.Empty;

		System.Action<DataBase> action = null;
		switch (eLumping)
		{
			case eLumpingState.Receipt:
				url = "present/allReceive";
				action = AllReceipt;
				break;

			case eLumpingState.Delete:
				url = "present/delete";
				param["usr_user_present_id"] = 0;
				param["all_delete_flag"] = 1;
				action = AllDelete;
				break;
		}

		// Nothing is sent while the list is empty.
		if (present_list.Count > 0)
		{
			if (!string.IsNullOrEmpty(url))
			{
				Api.Request(url, param, (_result) =>
				{
					DataBase request = null;
					string msg = string.Empty;

					if (_result != null)
					{
						request = new DataBase(_result);
						if(request != null)
						{
							msg = request.getValue<string>("message");
						}
					}

					CreatePresentPopup();
					if (MenuPresentDetailObj != null)
					{
						// The result action runs from the popup's callback, so the list changes
						// only after the message popup reports back; request may be null.
						MenuPresentDetailObj.Open(this, new Vector2(640f, 650f), MenuPresentDetail.eOpenType.ONEC, msg, (_eType, _index) =>
						{
							action(request);
						});
					}
				}, AllLumpingFailed);
			}
		}
	}

	//-----------------------------------------------
	/// <summary>
	/// 終了専用コールバック
	/// </summary>

	public void ExitCallback(System.Action _end)
	{
		menuRoot.global.mypage.UpdateData(notReadCount, Api_mypage.eUpdateType.Present_unread_count);
		menuRoot.global.mypage.UpdateData(readCount, Api_mypage.eUpdateType.Present_count);

		//　インフォメーションを上書きします・
		var _ids = menuRoot.global.mypage;
		// Replaces the present-box text set in Start with mypage's info messages.
		List<string> list = new List<string>();
		foreach (var _info in _ids.info_list)
		{
			list.Add(_info.message);
		}
		menuRoot.global.SetInfomation(list.ToArray());

		if (present_list != null)
		{
			present_list.Clear();
			present_list.TrimExcess();
			present_list = null;
		}

		// Persists whatever UpdateData added to the flag control during this visit.
		utilFlagCtrl.Save();
		drawListCount = 0;

		if (_end != null)
			_end();
	}


	IEnumerator CreateAtlas(ePresentCD presentCd, ulong mst_id, System.Action callback)
	{
		switch(presentCd)
		{
		case ePresentCD.Card:
			yield return StartCoroutine(CreateCardAtlas(mst_id));
			break;

		case ePresentCD.Material:
			yield return StartCoroutine(CreateMaterialAtlas(mst_id));
			break;

		case ePresentCD.Item:
			yield return StartCoroutine(CreateItemAtlas(mst_id));
			break;

		case ePresentCD.Jewel:
			yield return StartCoroutine(CreateJewelAtlas(mst_id));
			break;
		}

		// Always reached, even when the master lookup fails or the code is not one of the four
		// types, so atlasCheckCnt always advances.
		callback();
	}

	IEnumerator CreateCardAtlas(ulong mst_id)
	{
		// The placeholder texture is always requested together with the gift's own texture;
		// Contains stops a second copy of the same name.
		var cardList = Global.master<mst_card>().list;
		List<string> cardName = new List<string>();
		cardName.Add("blank_card");
		var card = cardList.FirstOrDefault(c => c.mst_card_id == mst_id);
		if(card == null) yield break;

		var name = GuardiansUtil.GetTexCardName(card);
		if (!cardName.Contains(name))
		{
			cardName.Add(name);
		}
		atlasMgr.CreateCardAtlas("CardAtlas");
		yield return StartCoroutine(atlasMgr.AddTexCardAtlas(cardName));
	}

	IEnumerator CreateMaterialAtlas(ulong mst_id)
	{
		var materialList = Global.master<mst_material>().list;
		List<string> materialName = new List<string>();
		materialName.Add("box_list01");
		var material = materialList.FirstOrDefault(m => m.mst_material_id == mst_id);
		if(material == null) yield break;

		var name = GuardiansUtil.GetTexMaterialName(material);
		if (!materialName.Contains(name))
		{
			materialName.Add(name);
		}

		atlasMgr.CreateMaterialAtlas("MaterialAtlas");
		yield return StartCoroutine(atlasMgr.AddTexMaterialAtlas(materialName));
	}

	IEnumerator CreateItemAtlas(ulong mst_id)
	{
		var itemList = Global.master<mst_item>().list;
		List<string> itemName = new List<string>();
		itemName.Add("box_list01");
		var item = itemList.FirstOrDefault(i => i.mst_item_id == mst_id);
		if(item == null) yield break;

		var name = GuardiansUtil.GetTexItemName(item);
		if (!itemName.Contains(name))
		{
			itemName.Add(name);
		}
		atlasMgr.CreateItemAtlas("ItemAtlas");
		yield return StartCoroutine(atlasMgr.AddTexItemAtlas(itemName));
	}

	IEnumerator CreateJewelAtlas(ulong mst_id)
	{
		var jewelList = Global.master<mst_jewel>().list;
		List<string> jewelName = new List<string>();
		jewelName.Add("box_list01");
		var jewel = jewelList.FirstOrDefault(i => i.mst_jewel_id == mst_id);
		if(jewel == null) yield break;

		var name = GuardiansUtil.GetTexJewelName(jewel);
		if (!jewelName.Contains(name))
		{
			jewelName.Add(name);
		}
		atlasMgr.CreateJewelAtlas("JewelAtlas");
		yield return StartCoroutine(atlasMgr.AddTexJewelAtlas(jewelName));
	}
}
