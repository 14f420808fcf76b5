/*
 * Runs the chain of post-quest result pages, then returns to the menu that fits the quest's world
 * type. Start loads the saved quest record, waits for my page data, shows the point page and
 * pushes this menu. Meanwhile InitResult reads the global quest result and builds the card, item,
 * jewel and material atlases that later pages use. Each OK tap goes through ChangeMenu, whose
 * eMenu value picks the next step; a step with nothing to show calls ChangeMenu again, so empty
 * pages are skipped in the order point, cards, items, materials, first reward, follow. After the
 * last step, Mypege calls mypage/check and Success loads the stage or entrance menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using static FileIO;
public class MenuQuestResult : MenuBehaviour {

	/// <summary>
	/// The order matches menuList indices, which the page steps index by (int)eMenu; for example,
	/// Acquisition_Item is 2 and Follor is 4.
	/// </summary>
	public enum eMenutype : int{
		Point,
		Acquisition_Card,
		Acquisition_Item,
		Acquisition_Material,
		Follor,
		FirstReward,
	}
	[SerializeField] private GameObject[] menuList;
	[SerializeField] private Transform okPoint;
	[SerializeField] private GameObject firstRewardPopup;
	[SerializeField] private GameObject rewardParent;
	private Data_quest_result result;
	private List<Data_supporter> supList;
	/// <summary>
	/// Names the step the next OK will run, not the page on screen: while the point page shows it
	/// is Point, and PointNext moves it to Acquisition_Card.
	/// </summary>
	private eMenutype eMenu;
	/// <summary>
	/// lastMenu is the page sliding in and preLastMenu the page sliding out; ChangeMenu copies one
	/// into the other before each step.
	/// </summary>
	private GameObject lastMenu;
	private GameObject preLastMenu;
	private MultiAtlas multiAtlas = new MultiAtlas();
	private UISprite rewardIcon;
	private Data_drop dDrop;

	/// <summary>
	/// Path of the quest save file in the documents folder, set in Awake before Start reads it.
	/// </summary>
	private string SAVE_QUEST;

	private ulong save_quest_id;
	private ulong save_stage_id;
	/// <summary>
	/// Picks the return menu in Success; it is read from the file, then overwritten by
	/// Global.quest_world_type whenever that value is not 999.
	/// </summary>
	private byte save_type;
	private void Awake() {
        base.Awake();
		SAVE_QUEST = Path.Combine(Util.GetDocumentPath(), "quest");
	}
	private IEnumerator Start () {
        base.Start();
		Load();
		// Polls once per frame until my page data exists, because later steps read from it.
		while(true) {
			if(menuRoot.global.mypage != null) {
				break;
			}
			yield return null;
		}

	// Hides every page and then shows only the point page as the starting one.
	foreach(GameObject mem in menuList) {
		mem.SetActive(false);
	}
		lastMenu = menuList[0];
		lastMenu.SetActive(true);
		eMenu = eMenutype.Point;
		// InitResult starts by name alongside the push, and the point page's SetResult starts only
		// in the push callback.
		StartCoroutine("InitResult");
		menuRoot.PushMenu(this, ( ) => {
			StartResult( );
		} , true);
		menuRoot.global.baseBottom.gameObject.SetActive(false);
		// Hides the bottom bar and locks the global buttons with no exception; Success restores
		// both.
		menuRoot.global.LockGlobalTypeExcepting(MenuGlobal.eGlobalButton.None);
		//BGM再生
		SoundManager.PlayBGM(1018);
	}

	private void OnDestroy() {
		SoundManager.PlayBGM(1);
	}

	private IEnumerator InitResult() {
		if(Global.quest_result.quest_result_data != null) {
					yield return null;
		}
		// Deletes the battle's saved result data before the global result is read.
		BattleManager.DeleteQuestResultSaveData();
		result = Global.quest_result.quest_result_data;
		supList = Global.quest_result.profile_list;

		//リザルト表示
		MenuQuestResultPoint point = menuList[0].GetComponent<MenuQuestResultPoint>();
		// Single throws unless exactly one master row matches the result's quest id, and the same
		// applies to the step id.
		mst_quest mstquest = Global.master<mst_quest>().list.Single(q => q.mst_quest_id == result.mst_quest_id);
		mst_quest_step mststep = Global.master<mst_quest_step>().list.Single(q => q.mst_quest_step_id == result.mst_quest_step_id);

		point.InitPoint(this,result, mstquest.quest_name, mststep.step_no);

		//もしカード入手していたら新規カード表示を検知するフラグを更新
		if(result.card_list != null && result.card_list.Count > 0) {
			UtilNewFlagControl utilFlagCtrl = new UtilNewFlagControl();
			utilFlagCtrl.Load();
			utilFlagCtrl.AddList( result.card_list);
			utilFlagCtrl.Save();
			utilFlagCtrl = null;
		}

		//こちらも次で使うアトラスを先に作っておく
		StartCoroutine(CardInit(result.card_list));
		// The four atlas builds run side by side and are not awaited; the later pages read the
		// finished atlases from atlasMgr.
		StartCoroutine(ItemInit(result.item_list));
		StartCoroutine(JewelAtras(supList));
		StartCoroutine(MaterialAtras(result.material_list));
	}

	private void StartResult() {

		MenuQuestResultPoint point = menuList[0].GetComponent<MenuQuestResultPoint>();
		point.StartCoroutine("SetResult");
	}

	public void OnOkClicked() {
		ChangeMenu();
	}
	
	private void ChangeMenu() {
		// During the Story02 tutorial step, OK hands control to the tutorial and does not advance
		// the pages.
		if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Story02)) {
			SingletonMonoBehaviour<MenuTutorial>.Instance.Story02End();
			return;
		}
		preLastMenu = lastMenu;
		switch(eMenu) {
			case eMenutype.Point:
				PointNext();
				break;
			case eMenutype.Acquisition_Card:
				CardNext();
				break;
			case eMenutype.Acquisition_Item:
				ItemNext();
				break;
			case eMenutype.Acquisition_Material:
				MaterialNext();
				break;
			case eMenutype.FirstReward:
				RewardNext();
				break;	
			case eMenutype.Follor:
				Mypege();
			break;
		default:
			Mypege();
			break;
		}
	}

	private void PointNext() {
		eMenu = eMenutype.Acquisition_Card;
		// A null or empty card list skips ahead through a recursive ChangeMenu; for example, with
		// no cards and no items one tap runs PointNext, CardNext and ItemNext in turn.
		if(result.card_list != null) {
			//カードが一枚も無ければ通常リアルトは残して、獲得カードのメニューは飛ばす
			if( result.card_list.Count <= 0)
			{
				ChangeMenu();
				return;
			}
			lastMenu = menuList[(int)eMenu];
			lastMenu.SetActive(true);
			MenuQuestResultAcquisition acquisition = lastMenu.GetComponent<MenuQuestResultAcquisition>();
			acquisition.InitAcquisition(this, result, atlasMgr.cardAtlas);
			// Slides the new page in from the right while the previous one moves out to the left;
			// PushEnd then unlocks input and hides the old page.
			AnimMenu(1.0f, 0.0f, "PushEnd");

		} else {
			ChangeMenu();
		}
	}

	private void CardNext() {
		eMenu = eMenutype.Acquisition_Item;
		if(result.item_list != null) {
			//アイテムが一個も無ければ通常リアルトは残して、獲得アイテムのメニューは飛ばす
			if( result.item_list.Count <= 0)
			{
				ChangeMenu();
				return;
			}
			lastMenu = menuList[(int)eMenu];
			lastMenu.SetActive(true);
			MenuQuestResultAcquisitionItem acquisitionItem = lastMenu.GetComponent<MenuQuestResultAcquisitionItem>();
			acquisitionItem.InitAcquisition(this, result, atlasMgr.itemAtlas);
			AnimMenu(1.0f, 0.0f, "PushEnd");

		} else {
			ChangeMenu();
		}
	}

	private void ItemNext() {
		eMenu = eMenutype.Acquisition_Material;
		if(result.material_list != null) {
			//素材が一個も無ければ通常リアルトは残して、獲得アイテムのメニューは飛ばす
			if( result.material_list.Count <= 0)
			{
				ChangeMenu();
				return;
			}
			lastMenu = menuList[(int)eMenu];
			lastMenu.SetActive(true);
			MenuQuestResultAcquisitionMaterial material = lastMenu.GetComponent<MenuQuestResultAcquisitionMaterial>();
			material.InitAcquisition(this, result, atlasMgr.materialAtlas);
			AnimMenu(1.0f, 0.0f, "PushEnd");

		} else {
			ChangeMenu();
		}
	}

	private void MaterialNext() {
		eMenu = eMenutype.FirstReward;
		// With a first-clear reward, the popup's OK calls OnOkClicked, which continues to the
		// follow step.
		if(result.quest_reward_data != null) {
			
			string title = Global.GetText("PopUp_FirstReward_Title");	
			//フリバ成功の獲得表示
			StartCoroutine(CreateMaterialCorrectPopup(title, result));
		} else {
			ChangeMenu();
		}
	}

	private void RewardNext() {
		eMenu = eMenutype.Follor;
		// Only supporters not yet followed are listed; with none, the next tap goes straight to
		// Mypege.
		List<Data_supporter> followList = supList.FindAll(s => s.CheckFollow() == false);
		if(followList.Count > 0) {
			lastMenu = menuList[4];
			lastMenu.SetActive(true);
			MenuQuestResultFollor follor = lastMenu.GetComponent<MenuQuestResultFollor>();
			follor.InitFollor(this, followList);
			AnimMenu(1.0f, 0.0f, "PushEnd");

		} else {
			ChangeMenu();
		}
	}

	private IEnumerator CreateMaterialCorrectPopup(string title, Data_quest_result result) {
		yield return StartCoroutine(CreateCorrectAtlas(result));
		var prefab = Instantiate(firstRewardPopup) as GameObject;
		Util.Attach(menuRoot.global.transform, prefab.transform);
		MenuFirstRewardPopup rewardPopup = prefab.GetComponent<MenuFirstRewardPopup>();
		rewardPopup.Open(title, result, multiAtlas, OnOkClicked);
	}
	
	public void Mypege() {
		Hashtable request = new Hashtable();
		request["usr_user_id"] = Global.user.id;
		// Success runs only inside the request's result callback.
		Api.Request("mypage/check", request, (obj) => {
			Success();
		});
	}

	private void Success() {
		if(SingletonMonoBehaviour<MenuTutorial>.isInstance) {
			SingletonMonoBehaviour<MenuTutorial>.Instance.QuestResult();
		}
		//クエスト終了後の戻り先
		string menu;
		Hashtable lastdata = new Hashtable();
		//もしイベントクエストでなかったら通常クエストの状態を現す値に変更
		if(Global.quest_world_type != 999) {
			save_type = (byte)Global.quest_world_type;
		}
		
		// Types 1 and 2 return to the stage menu of the matching world type, 3 and 4 go to the
		// entrance, and any other value goes to the stage menu without a world.
		switch(save_type) {
			//通常クエスト
			case 1:
			case 2:
				//ワールドリストからワールドタイプが一致するデータを抽出する
				Data_world world = new Data_world();
				// SingleOrDefault gives null when no world has this type, which leaves data_world
				// and event_flag unset; it throws when more than one world matches.
				world = menuRoot.global.mypage.world_list.SingleOrDefault(w => (byte)w.world_type_cd == save_type);
				menu = "MenuStage";
				if(world != null){
					lastdata["data_world"] = world;
					lastdata["event_flag"] = (save_type == 2);
				}

				lastdata["event_result_url"] = Global.quest_result.event_result_url;
				break;
			//マルチとシングルの場合
			case 3:
			case 4:
				menu = "MenuEntrance";
				lastdata["event_result_url"] = Global.quest_result.event_result_url;
				break;
			//エラーなど
			default:
				menu = "MenuStage";
				lastdata["event_result_url"] = Global.quest_result.event_result_url;
				break;
		}

		lastdata["reset"] = true;
		menuRoot.LoadMenu(menu, lastdata);
		// Restores the bottom bar and the global buttons that Start hid and locked.
		menuRoot.global.baseBottom.gameObject.SetActive(true);
		menuRoot.global.UnLockGlobal();
	}

	private IEnumerator CardInit(List<Data_card> resultCard) {
		List<string> cardName = new List<string>();

		List<Data_card> cardList = new List<Data_card>();
		// Names come from the won cards plus each supporter's card, without duplicates, and
		// blank_card is added last.
		foreach(Data_card rCard in resultCard) {
			cardList.Add(rCard);
		}
		foreach(Data_supporter mem in supList) {
			cardList.Add(mem.card_data);
		}
		foreach(Data_card card in cardList) {
			string name = GuardiansUtil.GetTexCardName(card);
			if(!cardName.Contains(name)) {
				cardName.Add(name);
			}
		}
		cardName.Add("blank_card");
		atlasMgr.CreateCardAtlas("CardAtlas");
		yield return StartCoroutine(atlasMgr.AddTexCardAtlas(cardName));
	}

	private IEnumerator ItemInit(List<Data_item> resultItem) {
		List<string> itemName = new List<string>();

		List<Data_item> ItemList = resultItem;
		foreach(Data_item item in ItemList) {
			string name = GuardiansUtil.GetTexItemName(item);
			if(!itemName.Contains(name)) {
				itemName.Add(name);
			}
		}
		atlasMgr.CreateItemAtlas("ItemAtlas");
		yield return StartCoroutine(atlasMgr.AddTexItemAtlas(itemName));
	}

		private IEnumerator JewelAtras(List<Data_supporter> frilist) {
		List<string> jewelName = new List<string>();
		foreach(Data_supporter fri in frilist)
		{
			// Supporters with jewel id 0 add no name.
			if(fri.card_data.mst_jewel_id != 0 && !jewelName.Contains(GuardiansUtil.GetTexJewelName(fri.card_data.mst_jewel_id)))
			{
				jewelName.Add(GuardiansUtil.GetTexJewelName(fri.card_data.mst_jewel_id));
			}
		}
		//ジュエルアトラス
		if(jewelName != null)
		{
			atlasMgr.CreateJewelAtlas("JewelAtlas");
			yield return StartCoroutine(atlasMgr.AddTexJewelAtlas(jewelName));
		}
	}

	private IEnumerator MaterialAtras(List<Data_material> mateList) {
		List<string> mateName = new List<string>();
		foreach(Data_material mate in mateList){
			if(!mateName.Contains(GuardiansUtil.GetTexMaterialName(mate)))
			{
				mateName.Add(GuardiansUtil.GetTexMaterialName((ulong)mate.mst_material_id));
			}
		}

		//素材アトラス
		if(mateName != null) {
			atlasMgr.CreateMaterialAtlas("MaterialAtlas");
			yield return StartCoroutine(atlasMgr.AddTexMaterialAtlas(mateName));
		}
	}

	private IEnumerator CreateCorrectAtlas(Data_quest_result result) {
		List<string> names = new List<string>();
		names.Add("box_list01");
		if(result != null) {
			string name = result.quest_reward_data.GetPresentTexItemName();
			// Registers the reward's texture name under its present code before the 48 by 48
			// atlases are created and filled.
			multiAtlas.AddName(result.quest_reward_data.present_cd, name);
		}
		multiAtlas.CreateRecipeAtlases(48, 48);
		yield return StartCoroutine(multiAtlas.AddTexture(this));
	}

	/// <summary>
	/// Writes the quest id, the stage id and a trailing zero; the callback gets true on completion
	/// and false on error.
	/// </summary>
	public void SaveQuest(bool isAsync = false, System.Action<bool> callback = null){
		//File Info 作成
		FileManager.WriteBinary(SAVE_QUEST, (bw) => {
			bw.Write(save_quest_id);
			bw.Write(save_stage_id);
			bw.Write(0);
		}, (error) => {
			if(callback != null) { callback(false); }
		}, () => {
			if(callback != null) { callback(true); }
		}, isAsync);
	}

	public void Load(bool isAsync = false, System.Action<bool> callback = null) {
		// When no file exists, the ids are reset and a fresh file is written, and SaveQuest then
		// delivers the callback.
		if(!FileManager.IsFileExists(SAVE_QUEST)) {
			Reset();

			SaveQuest(false, callback);
					return;
		}

		// Reads the quest id, the stage id and a type byte; on a read error the callback gets
		// false and the ids are reset.
		FileManager.ReadBinary(SAVE_QUEST, (br) => {
			save_quest_id = br.ReadUInt64();
			save_stage_id = br.ReadUInt64();
			save_type = br.ReadByte();
		}, (error) => {
			if(callback != null) { callback(false); }
			Reset();
		}, () => {
			if(callback != null) { callback(true); }
		}, isAsync);
	}

	/// <summary>
	/// Deletes the file and zeroes both ids, leaving save_type as it is.
	/// </summary>
	private void Reset() {
		if(FileManager.IsFileExists(SAVE_QUEST)) {
			FileManager.DeleteFile(SAVE_QUEST);
		}
		save_stage_id = 0;
		save_quest_id = 0;
	}


	/// <summary>
	/// Locks input for the tween; the completion method, PushEnd in every call here, unlocks it.
	/// </summary>
	private void AnimMenu(float from, float to, string oncomplete) {
		menuRoot.Lock();
		AnimTween(from);
		// Tweens the rate from 1 to 0 over 0.35 s, ignoring time scale, and calls AnimTween by
		// name on each update.
		iTween.ValueTo(gameObject, iTween.Hash(
				"from", from, "to", to, "time", 0.35f, "easeType", "easeOutQuart", "loopType", "none", "delay", 0.0f,
				"onupdatetarget", gameObject, "onupdate", "AnimTween",
				"oncompletetarget", gameObject, "oncomplete", oncomplete, 
				"ignoretimescale", true
				));
	}

	private void AnimTween(float rate) {
		if(null != lastMenu) {
			// At rate r the new page sits at width times r and the old page at width times (r
			// minus 1); with width 640 and r 0.5 they sit at 320 and -320.
			lastMenu.transform.localPosition = new Vector3(menuRoot.uiRoot.manualWidth * rate, 0.0f, 0.0f);
		}
		if(null != preLastMenu) {
			float dist = -menuRoot.uiRoot.manualWidth + menuRoot.uiRoot.manualWidth * rate;
			preLastMenu.transform.localPosition = new Vector3(dist, 0.0f, 0.0f);
		}
	}

	private void PushEnd() {
		menuRoot.Unlock();
		if(preLastMenu != null) {
			// Hides the page that slid out once the tween has finished.
			preLastMenu.SetActive(false);
		}
	}

}
