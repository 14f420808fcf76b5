/*
 * Shows the guardian deck organization screen, starting from the user's current deck and tracking
 * the chosen deck index in deckNo, which it passes to the list and support menus it opens. It also
 * keeps five lobby item slots, stored as one comma-joined string of item ids in a file under the
 * document path. Load reads that file into save_item_id, creating five "0" ids if the file is
 * missing, and OnEnable maps each id to an owned item for itemSelect. The isBackState flag, set
 * when leaving for a sub-menu, and isDetailCall, set through DetailCallback, decide whether
 * OnEnable rebuilds the deck list when the menu is shown again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

public class MenuGuardianOrganization : MenuBehaviour
{
	[SerializeField]
	[Header("---トップ位置")]
	Transform tsTop;
	[SerializeField]
	[Header("---デッキリスト")]
	MenuDeckSelect deckSelect;

	[SerializeField]
	MenuItemSelect itemSelect;

	// ---編成ボタン指定用のボタンゲームオブジェクト
	[SerializeField]
	GameObject button;

	// デッキ番号
	uint deckNo;

	// 戻ってきた判定
	bool isBackState;

	//データファイル名
	string SAVE_ITEM;

	// 保存用のデータ
	List<string> save_item_id;

	// デッキから詳細ポップアップに移動した際に作成を完了する
	bool isDetailCall = false;

	// 初期化
	protected new void Awake()
	{
		base.Awake();

		//SaveDataパスの作成
		SAVE_ITEM = Path.Combine(Util.GetDocumentPath(), "item");
	}

	IEnumerator Start()
	{
		//Mypageの準備ができるまで待つ
		while (menuRoot.global.mypage == null) { yield return null; }
		// The first OnEnable returns before loading while mypage is still null, so the item slots
		// are loaded here once mypage exists.
		if (save_item_id == null)
		{
			OnEnable();
		}
		base.Start();

		// 自分を登録
		menuRoot.PushMenu(this, null, true);

		// 終了コールバック設定
		exitCallback = ExitCallback;

		// ヘッダー表示
		header = UtilText.GetText("GuardianOrganization_Bar");
		menuRoot.global.SetHeader(header);

		// デッキリスト
		deckNo = menuRoot.global.mypage.user_data.deck_no - 1;
		deckSelect.Initialize(menuRoot.global.mypage.deck_list, OnDeckSelected, deckNo, null, DeckDrawPattern.Organization, menuRoot.global.mypage.user_data.max_cost, DetailCallback);
		isBackState = false;

		SingletonMonoBehaviour<MenuUIRoot>.Instance.global.DrawDeckNo((int)deckNo + 1);
		menuRoot.global.DrawSubNo(String.Empty);
		menuRoot.global.mypage.deck_list[(int)deckNo].SetSubCard(null);

		//デッキの準備ができるまで待つ
		while (deckSelect.deckObj == null) { yield return null; }

		List<GameObject> gos = new List<GameObject>();
		foreach (MenuDeck deck in deckSelect.deckObj)
		{
			gos.Add(deck.param);
		}
		MenuTutorial.secondTutoRun(TutorialManager.eDegreeOfProgressSecond.Organization, new object[] { button, deckSelect.scrollObj, gos });
	}

	void Update()
	{
	}

	// 開かれた時
	void OnEnable()
	{
		// Returning from a sub-menu rebuilds the deck list at the user's saved deck_no, while
		// returning through the detail callback rebuilds it at the current deckNo.
		if (menuRoot.global.mypage != null && isBackState)
		{
			menuRoot.global.DrawCardCount(false);
			SingletonMonoBehaviour<MenuUIRoot>.Instance.global.DrawDeckNo((int)deckNo + 1);
			isBackState = false;
			StartCoroutine(deckSelect.ResetDeck(menuRoot.global.mypage.deck_list, menuRoot.global.mypage.user_data.deck_no - 1, DetailCallback));
			menuRoot.global.mypage.deck_list[(int)deckNo].SetSubCard(null);
			menuRoot.global.DrawSubNo(String.Empty);
		}
		// 詳細ポップアップから開いた
		else if (isDetailCall == true)
		{
			isDetailCall = false;
			if (deckSelect != null)
			{
				StartCoroutine(deckSelect.ResetDeck(menuRoot.global.mypage.deck_list, deckNo, DetailCallback));
			}
		}
		//アイテム選択の準備
		if (menuRoot.global.mypage == null)
		{
			return;
		}
		// With isAsync left false, the loop below relies on save_item_id having been filled by
		// Load.
		Load(SAVE_ITEM);
		List<Data_item> set_db_list_item = new List<Data_item>();
		for (int i = 0; i < save_item_id.Count; ++ i )
		{
			// SingleOrDefault gives null for an id with no owned item, leaving that slot empty,
			// and throws if two owned items share the id.
			set_db_list_item.Add(menuRoot.global.mypage.item_list.SingleOrDefault(ite => ite.mst_item_id.ToString() == save_item_id[i]));
		}
		itemSelect.Initialize(set_db_list_item, MenuItemData.eItemType.Lobby, OnItemSelect);
	}

	// デッキ選択時
	public void OnDeckSelected(int _newIndex)
	{
		if (deckNo == _newIndex)
		{
			return;
		}

		deckNo = (uint)_newIndex;
	}

	// 編成ボタン
	public void OnOrganiationClicked()
	{
		if (SingletonMonoBehaviour<MenuTutorial>.isInstance) { SingletonMonoBehaviour<MenuTutorial>.Instance.OnOrganiationClicked(button); }
		isBackState = true;
		// SE
		SoundManager.PlaySE(6);

		// パラメーター
		var param = new Hashtable();
		param["GuardianListPattern"] = GuardianListPattern.Organization;
		param["deckNo"] = deckNo;

		// メニューを開く
		menuRoot.LoadMenu("MenuGuardianListReturn", param);
	}

	// サポートボタン
	public void OnSubClicked()
	{
		isBackState = true;
		// SE
		SoundManager.PlaySE(6);

		// ボタン名からサポート番号取得
		uint subNo = uint.Parse(UIButton.current.name.Split('_')[1]);

		// パラメーター
		var param = new Hashtable();
		param["buttonNo"] = subNo;
		param["deckNo"] = deckNo;


		// An empty support slot opens nothing.
		if (menuRoot.global.mypage.deck_list[(int)deckNo].sub[subNo] == null)
		{
			return;
		}

		// メニューを開く
		menuRoot.LoadMenu("MenuGuardianSubConfirmation", param);
	}

	// 終了コールバック
	public void ExitCallback(Action _end)
	{
		menuRoot.global.DrawCardCount(false);
		menuRoot.global.DrawTitle(false, String.Empty);

		if (_end != null)
		{
			_end();
		}
	}
	// アイテム選択表示
	private void InitItem()
	{
		//アイテム選択初期化
		List<Data_item> set_db_list_item = new List<Data_item> ();
		for (int i = 0; i < 5; i ++) {
			if (save_item_id == null)
				set_db_list_item.Add (null);
			else if (save_item_id [i] == "0")
				set_db_list_item.Add (null);
			else {
				Data_item data_temp = menuRoot.global.mypage.item_list.SingleOrDefault (ite => ite.mst_item_id.ToString () == save_item_id [i]);

				if ((data_temp.mst.single_multi_cd != 0
				     && data_temp.mst.single_multi_cd != 2))
					set_db_list_item.Add (null);
				else if (data_temp.mst.item_cd != 1)
					set_db_list_item.Add (null);
				else
					set_db_list_item.Add (data_temp);
			}
		}

		itemSelect.Initialize (set_db_list_item, MenuItemData.eItemType.Lobby, OnItemSelect);
	}

	// アイテム選択選択時最小素材選択にする
	private void OnItemSelect(int index = 0)
	{
		// SE
		SoundManager.PlaySE(6);

		//素材画面に入る
		Hashtable param_temp = new Hashtable ();
		param_temp ["room_type"] = 2;
		menuRoot.LoadMenu("MenuItemSet",param_temp);

		// 名前削除
		menuRoot.global.questNameObj.SetActive(false);
		menuRoot.global.DrawSearchWord(false, String.Empty);
	}

	// ファイル作成処理
	public void SaveData(string fileType, bool isAsync = false, Action<bool> callback = null)
	{
		// Writes the five ids as one comma-joined string, e.g. 12,0,0,5,0; any other fileType
		// writes nothing.
		FileManager.WriteBinary(fileType, (FileIO.IFileWriter bw) =>
		{
            // アイテム
            if (fileType == SAVE_ITEM)
			{
				bw.Write(string.Join(",", save_item_id.ToArray()));
			} // end if
		}, error =>
		{
			// 作成失敗
			if (callback != null)
			{
				menuRoot.global.questNameObj.SetActive(false);
				menuRoot.global.DrawCardCount(false);
				callback(false);
			}
		}, () =>
		{
			// 作成成功
			if (callback != null)
			{
				callback(true);
			}
		}, isAsync);

	} // end SaveData()

	// 読み込み処理
	public void Load(string fileType, bool isAsync = false, Action<bool> callback = null)
	{
		// A missing file is created holding five "0" ids, so save_item_id is filled on this path
		// too.
		if (!FileManager.IsFileExists(fileType))
		{
			// 作成する
			Reset(fileType);
			SaveData(fileType, false, callback);
			return;
		} // end if

		FileManager.ReadBinary(fileType, (FileIO.IFileReader br) =>
		{
            // アイテム
            if (fileType == SAVE_ITEM)
			{
				save_item_id = new List<string>();

				string SaveItemTemp;
				// Splits the string into exactly five ids: each pass takes the text before the
				// next comma, and once no comma is left, the remainder is added on every remaining
				// pass, e.g. "3,7" gives 3,7,7,7,7.
				SaveItemTemp = br.ReadString();
				for (int cnt = 0; cnt < 5; ++ cnt) {
					if (SaveItemTemp.IndexOf(',') == -1) {
						save_item_id.Add (SaveItemTemp);
					} else {
						save_item_id.Add (SaveItemTemp.Substring(0,SaveItemTemp.IndexOf(',')));
						SaveItemTemp = SaveItemTemp.Remove(0,SaveItemTemp.IndexOf(',') + 1);
					}
				}
			} // end if
		}, error =>
		{
			// 読み込み失敗
			if (callback != null)
			{
				menuRoot.global.questNameObj.SetActive(false);
				menuRoot.global.DrawCardCount(false);
				callback(false);
			}

			// 新規作成
			Reset(fileType);
		}, () =>
		{
			// 読み込み成功
			if (callback != null)
			{
				callback(true);
			}
		}, isAsync);
	} // end Load()

	// データの入れ込み
	private void Reset(string fileType)
	{
		// 初期値を設定
		if (fileType == SAVE_ITEM)
		{
			save_item_id = new List<string>();
			for (int cnt = 0; cnt < 5; ++ cnt) {
				save_item_id.Add ("0");
			}
		}
	}

	// 詳細の呼ばれ方
	private void DetailCallback(bool value)
	{
		// Passed to deckSelect; a true value makes the next OnEnable that is not returning from a
		// sub-menu rebuild the deck list at deckNo and clear the flag.
		isDetailCall = value;
	}
}
