/*
 * Lets the player choose up to five usable items for a room type (single, multi or warehouse).
 * Start loads saved item ids from a file, resolves them against the held items, and empties slots
 * that don't fit the room. It then builds an atlas, the five-slot deck view and a scrolling list
 * of usable items. Clicking a list item puts it in the first empty slot, or removes it if it is
 * already set; clicking a slot removes its item. Changes go through ChangeItem, which keeps the
 * list's lock marks in step with the slots and rewrites the save file.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using static FileIO;
using Priratix;

public class MenuItemSet : MenuBehaviour {

	public enum eMode{
		Idle = 0,
		DeckSelect,
		ChangeItem,
		Max
	}
	public enum eRoomType{
		Single = 0,
		Multi,
		Warehouse,
		Max
	}

	[SerializeField]
	MenuList menuList;
	[SerializeField]
	Transform itemSetRoot;
	[SerializeField]
	Transform Top;
	[SerializeField]
	Transform Bottom;
	[SerializeField]
	MenuItemSelect deckItem;

	[SerializeField]
	MenuItemData itemPrefab;
	[SerializeField]
	Transform tra;
	[SerializeField]
	Transform barTop;

	[SerializeField]
	private UIPanel viewPanel;

	/// <summary>
	/// Slot index that the next ChangeItem will write, or -1 for none.
	/// </summary>
	int setRemItem;
	List<Data_item> setItemList;
	List<Data_item> listItemList;

	List<MenuItemData> itemDataList;

	eRoomType roomType;
	/// <summary>
	/// Save file path, which must be set before Load reads it. save_item_id holds the per-slot ids
	/// read from or written to this file.
	/// </summary>
	string SAVE_ITEM;

	List<string> save_item_id;

	void Awake() {
		base.Awake();

	}

	void OnEnable(){
		menuRoot.global.DrawTitle (true, UtilText.GetText ("ItemSellect_Now_ItemSet"));
	}

	IEnumerator Start () {
		SAVE_ITEM = Path.Combine (Util.GetDocumentPath(), "item");
		Load ();
		if(null != MenuPhoton.Instance){
			MenuPhoton.Instance.Reset ();
		}

		base.Start();
		menuRoot.PushMenu(this);
		menuRoot.SetPosY(itemSetRoot , menuRoot.global.pointTop2);
		setRemItem = -1;
		exitCallback = ExitConfirm;
		homeCallback = BackConfirm;

		// roomType stays Single when the opening menu passes no room_type.
		object room_type = menuRoot.LastData("room_type");
		if (room_type != null){
			roomType = (eRoomType)(int)room_type;
		}
		setItemList = new List<Data_item> ();
		listItemList = new List<Data_item> ();
		itemDataList = new List<MenuItemData> ();

		// When mypage already holds an item_set list, that same list object is cleared and
		// refilled, so the slots built here are visible through mypage.
		if(menuRoot.global.mypage.item_set != null){
			setItemList = menuRoot.global.mypage.item_set;
			setItemList.Clear ();

		}

		//Mstから引っ張ってくる処理
		for (int cnt = 0; cnt < 5; cnt++) {
			// Each of the five slots takes the held item whose mst_item_id matches the saved id. A
			// slot gets null when the id is absent, is "0" or matches no held item.
			if( save_item_id.Count <= cnt ){
				setItemList.Add (null);
				continue;
			}
			if (save_item_id [cnt] == "0") {
				setItemList.Add (null);
				continue;
			}
			setItemList.Add (menuRoot.global.mypage.item_list.SingleOrDefault (ite => ite.mst_item_id.ToString() == save_item_id[cnt]));
		}

		if (setItemList.Count < 5) {
			int i = 5 - setItemList.Count;
			while (i >= 0) {
				setItemList.Add (null);
				i--;
			}
		}

		//外すべきアイテムを外しておく
		for(int i = 0; i < setItemList.Count; i++){
			if(setItemList[i] == null){
				continue;
			}
			int itemType = (int)setItemList[i].mst.single_multi_cd;
			// A slot is emptied when its item is tied to a different room type, or when its
			// mst_item_id is below 200; single_multi_cd 0 fits any room. For example, an item with
			// single_multi_cd 1 is dropped when roomType is Single (0).
			if ( itemType != (int)roomType && itemType != 0 || setItemList[i].mst_item_id < 200) {
				setItemList [i] = null;
			}

		}

		// The list shows held items with item_cd 1 whose single_multi_cd is 0 or equals the room
		// type.
		listItemList = menuRoot.global.mypage.item_list.ToList().Where(i => i.mst.item_cd == 1)
			                   .ToList().Where(i => i.mst.single_multi_cd == 0 || i.mst.single_multi_cd == (byte)roomType).ToList();

		// Textures must be loaded before the deck and list views request their atlases.
		yield return StartCoroutine("CreateAtlas");

		deckItem.Initialize (setItemList, selectDeckItem);

		menuList.Initialize<MenuItemData>(this, Top, menuRoot.global.pointBottom2, itemPrefab,
				listItemList == null ? 0 : listItemList.Count, 
				(item, i) => 
				{
					Data_item holdItem = listItemList[i];
					UIAtlas itemTex = atlasMgr.itemAtlas.GetAtlas(GuardiansUtil.GetTexItemName(holdItem));
					item.Initialize(itemTex, holdItem, MenuItemData.eItemType.List, 
									tra, selecrListItem);

					// Items already in a slot are shown locked. itemDataList is filled here, and
					// ChangeItem searches it to flip those marks.
					item.LockActive = setItemList.Contains(holdItem);
					itemDataList.Add(item);
				},
				barTop, menuRoot.global.pointBottom2
				, (true));


		// List items slide in from the right, each group of five starting 0.15 s after the
		// previous group. For example, 12 items use delays 0, 0.15 and 0.3, and the tutorial step
		// waits for the final delay.
		float delay = 0f;
		int xCnt = 0;
		foreach(var listItem in menuList.list){
			iTween.MoveFrom(listItem.gameObject, iTween.Hash("x",Configuration.WIDTH + 20f, "time",0.5f, "islocal",true, "delay", delay));
			xCnt++;
			if (xCnt % 5 == 0) {
				delay += 0.15f;
			}
		}
		viewPanel.depth = 1;
		yield return new WaitForSeconds(delay);

		// The tutorial receives the first list item, or null when the list is empty.
		GameObject itemObj = (0 < itemDataList.Count) ? itemDataList[0].gameObject : null;
		MenuTutorial.secondTutoRun(TutorialManager.eDegreeOfProgressSecond.ItemSet, itemObj, deckItem.gameObject, viewPanel.gameObject);
	}

	void Update () {
	
	}

	/// <summary>
	/// Collects each distinct texture name of the items in the slots and in the list, plus a base
	/// entry, and loads them into a new item atlas.
	/// </summary>
	IEnumerator CreateAtlas(){
		List<string> itemName = new List<string> ();
		itemName.Add("box_list01");

		List<Data_item> itemList = new List<Data_item> ();
		if (setItemList != null) {
			itemList.AddRange (setItemList);
		}
		if (listItemList != null) {
			itemList.AddRange (listItemList);
		}
		if (itemList != null) {
			foreach(var item in itemList){
				if(item == null){
					continue;
				}
				var name = GuardiansUtil.GetTexItemName(item);
				if(itemName.Contains(name) == false){
					itemName.Add(name);
				}
			}
		}
		atlasMgr.CreateItemAtlas("ItemAtlas");
		yield return StartCoroutine(atlasMgr.AddTexItemAtlas(itemName));
	}

	void selectDeckItem(int _selectID){
		setRemItem = _selectID;
		RemoveItem();
	}

	/// <summary>
	/// A list click on an item that is already set removes it from its slot. Otherwise the item
	/// goes into the first empty slot, and nothing happens when all five slots are full.
	/// </summary>
	void selecrListItem(int _selectID){
		if(setItemList.Contains(listItemList[_selectID])){
			setRemItem = setItemList.IndexOf(listItemList[_selectID]);
			RemoveItem();
		}else{
			for(int i = 0; i < setItemList.Count; i++){
				if(setItemList[i] != null){
					continue;
				}
				setRemItem = i;
				ChangeItem(listItemList[_selectID]);
				break;
			}

		}
	}

	/// <summary>
	/// Puts _holdItem into slot setRemItem, with null meaning clear. It locks the incoming item's
	/// list entry, unlocks the outgoing one, saves, updates the slot view and resets the target to
	/// -1. With no target it does nothing.
	/// </summary>
	void ChangeItem(Data_item _holdItem){
		if (setRemItem == -1) {
			return;
		}
		if (_holdItem != null) {
			var data = itemDataList.Find (i => i.mItem.mst_item_id == _holdItem.mst_item_id);
			data.LockActive = true;
		}
		if (setItemList [setRemItem] != null) {
			var data = itemDataList.Find (i => i.mItem.mst_item_id == setItemList[setRemItem].mst_item_id);
			data.LockActive = false;
		}

		setItemList [setRemItem] = _holdItem;
		SaveData ();
		deckItem.ChangeSimple (setRemItem, setItemList[setRemItem]);
		setRemItem = -1;
	}

	public void RemoveItem(){
		SoundManager.PlaySE (7);
		ChangeItem (null);
		setRemItem = -1;
	}

	/// <summary>
	/// Outside a networked room the menu exits directly. Inside one, choosing button 1 leaves the
	/// room, sets the player's ready property to "0", and only then calls end.
	/// </summary>
	void ExitConfirm( System.Action end )
	{
		if( null == MenuPhoton.Instance ) {
			menuRoot.global.DrawTitle(false, string.Empty);
			end();
		}
		else {
			PopupAlert.CreateOkNg("確認", "部屋を退室して別の画面へ移ります。\nよろしいですか？",
				( idx ) => {
					switch( idx ) {
					case 1:	// 退室
						menuRoot.global.DrawTitle(false, string.Empty);
						var photon = MenuPhoton.Instance;
						photon.LeaveRoom(()=>
							{
								var ht = photon.player.customProperties;
								ht[Priratix.PlayerProperties.ready.ToString()] = "0";
								photon.player.SetCustomProperties(ht);
								end();
							});
						break;
					}
				} );
		}
	}
	void BackConfirm( System.Action end ){
		menuRoot.global.DrawTitle(false, string.Empty);
		end ();
	}

	/// <summary>
	/// Rebuilds save_item_id from the slots, using the id or "0" for an empty slot, and writes it
	/// as one comma-joined string. For example, items 201 and 305 in slots 0 and 2 give
	/// "201,0,305,0,0". The callback gets false on error and true on completion.
	/// </summary>
	public void SaveData(bool isAsync = false, System.Action<bool> callback = null){

		FileManager.WriteBinary(SAVE_ITEM, (bw) =>
		{
			if (setItemList != null) {
				save_item_id = new List<string> ();
				foreach (var item in setItemList) {
					if (item != null) {
						save_item_id.Add (item.mst_item_id.ToString ());
					} else {
						save_item_id.Add ("0");
					}
				}
			}

			bw.Write (string.Join (",", save_item_id.ToArray()));
		},
		(string error) => 
		{
			if( callback != null ) callback( false );
		},
		() => 
		{
			if( callback != null ) callback( true );
		}
		, isAsync
		);
	}

	/// <summary>
	/// With no file, five "0" ids are set and written. Otherwise the string is split at commas into
	/// exactly five entries, and once no comma is left the remainder fills the rest. For example,
	/// "201,0,305" yields 201, 0, 305, 305, 305.
	/// </summary>
	public void Load(bool isAsync = false, System.Action<bool> callback = null) {

		if(FileManager.IsFileExists(SAVE_ITEM) == false)
		{
			Reset();
			SaveData(false, callback);
			return;
		}

		FileManager.ReadBinary(SAVE_ITEM, (br) =>
		{
			//セットデータ読み込み
			save_item_id = new List<string> ();
			string text = br.ReadString();
			for(int cnt = 0; cnt < 5; cnt++){
				if(text.IndexOf(',') == -1){
					save_item_id.Add(text);
				}else{
					save_item_id.Add(text.Substring(0, text.IndexOf(',')));
					text = text.Remove (0, text.IndexOf(',') + 1);
				}
			}
		},
		(string error) => 
		{
			// On a read error the ids fall back to five "0"s, so every slot starts empty.
			if( callback != null )
			{
				menuRoot.global.DrawTitle(false, string.Empty);
				callback( false );
			}
			Reset();
		},
		() => 
		{
			if( callback != null ) callback( true );
		}
		, isAsync
		);
	}

	void Reset()
	{
		save_item_id = new List<string> ();
		for (int cnt = 0; cnt < 5; cnt++) {
			save_item_id.Add ("0");
		}
	}
}
