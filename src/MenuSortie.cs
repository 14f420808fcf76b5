/*
 * Drives the quest departure screen: it reads the chosen quest, step and stage from the menu's
 * last data, shows AP before and after the step's cost, and lets the player pick a deck (each copy
 * carrying the supporter's card), items and a recording setting. Two binary files persist the last
 * quest, stage and world type, and a comma-joined list of five item ids. Start builds the
 * selectors and hands End to the deck selector, which balances the loading count and plays the
 * enter animation. Sortie checks event hours, posts quest/start, then GotoBattle saves, animates
 * out, fades and loads Story or Battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using static FileIO;

public class MenuSortie : MenuBehaviour
{
	[SerializeField] Transform sortieRoot;
	[SerializeField] UILabel	apLabel;
	[SerializeField] UIButton	sortieButton;
	[SerializeField] MenuDeckSelect deckSelect;
	[SerializeField] MenuItemSelect itemSelect;
	[SerializeField] UIButton	lobiRecButton;
	[SerializeField] UILabel	lobiRecOnOffLabel;
	[SerializeField] UILabel	questName;
	[SerializeField] UILabel	costLabel;
	[SerializeField] UILabel	questStartBtn;
	[SerializeField] GameObject Lock;
	[SerializeField] GameObject	lineDeco;
	[SerializeField] SortieEffect sortieEffect;
	[SerializeField] GameObject	robiRecConfigPopPrefab;
	
	//----チュートリアル用----
	[SerializeField][Header("チュートリアル用")] UICenterOnChild centerChild;

	Data_stage	mStage;
	Data_quest	mQuest;
	Data_quest_step	mStep;
	/// <summary>
	/// Zero-based index into mypage.deck_list, while deck_no is one-based, hence the deck_no-1
	/// conversions.
	/// </summary>
	int mDeckIdx;
	/// <summary>
	/// Item slots, null meaning empty; passed both to the item selector and to Api_quest_start on
	/// success.
	/// </summary>
	List<Data_item> itemList;
	Data_supporter dSupp;
	WorldTypeCd	worldCd;
	PopupRobiRecConfig	mRecPop;
	/// <summary>
	/// Set through the deck selector's callback; when true, the next OnEnable rebuilds the deck
	/// list and resets the selector.
	/// </summary>
	bool isDetailcall = false;
	/// <summary>
	/// Becomes true only at the end of End, so OnEnable does nothing until the first setup has
	/// finished.
	/// </summary>
	bool isInitEnd = false;
	
	private string SAVE_QUEST;
	private string SAVE_ITEM;

	private ulong save_quest_id;
	private ulong save_stage_id;
	private byte save_type;
	private List<string> save_item_id;

	void Awake()
	{
		base.Awake();
		SAVE_QUEST	= System.IO.Path.Combine(Util.GetDocumentPath(), "quest");
		SAVE_ITEM	= System.IO.Path.Combine(Util.GetDocumentPath(), "item");
		// Recording flags are zeroed each time this menu wakes, so Start always shows the OFF
		// label.
		PlayerPrefs.SetInt("RecConfig_isRec",0);
		PlayerPrefs.SetInt("RecConfig_isVoice",0);
	}

	void Start()
	{
		base.Start();
		
		Global.archive = false;
		
		menuRoot.global.DrawSubNo("");

		exitCallback = (action)=>{ 
			menuRoot.global.questNameObj.SetActive(false);

			menuRoot.global.DrawCardCount(false);
			menuRoot.global.DrawTitle(false, "");
			if( SingletonMonoBehaviour<MenuTutorial>.isInstance){
				SingletonMonoBehaviour<MenuTutorial>.Instance.ObjectActive(false);
			}

			if( action != null){
				action();
			}
		};

		// Starts one UI width to the right, off-screen, until the menu is pushed.
		transform.localPosition = new Vector3(menuRoot.uiRoot.manualWidth,0,0);

		// Matched by Loading.SubCount in End, which the deck selector receives as its callback.
		Loading.AddCount();

		// Both files must be loaded before the item slots below read save_item_id.
		Load(SAVE_QUEST);
		Load(SAVE_ITEM);
		
		InitStep();
		if (menuRoot.global.mypage != null)
		{
			object data_support = menuRoot.LastData ("data_support");
			List<Data_deck>	list = new List<Data_deck>();
			// Deck copies are built only when a supporter was passed; otherwise the selector gets
			// an empty list.
			if (data_support != null) {
				dSupp = data_support as Data_supporter;
				foreach (Data_deck deck in menuRoot.global.mypage.deck_list)
				{
					deck.SetSubCard (null);
					// Each copy has one slot more than a deck, with the supporter's card in the
					// last index, leaving the original deck's card array unchanged.
					Data_card[] card_list = new Data_card[Data_deck.CARD_NUM + 1];
					Data_deck data = new Data_deck();
					for (int i = 0; i < Data_deck.CARD_NUM; i++) {
						card_list [i] = deck.card [i];
					}
					card_list [card_list.Length - 1] = dSupp.card_data; 
					data.usr_user_deck_id = deck.usr_user_deck_id;
					data.deck_no	= deck.deck_no;
					data.deck_name	= deck.deck_name;
					data.card		= card_list;
					data.sub		= deck.sub;
					list.Add (data);
				}
			}
			
			deckSelect.Initialize(list, OnDeckSelect, (uint)menuRoot.global.mypage.user_data.deck_no-1, End, DeckDrawPattern.Single, menuRoot.global.mypage.user_data.max_cost
				, (_isDetailcall)=> {
					isDetailcall =_isDetailcall;
				});

			itemList = new List<Data_item>();
			// Builds up to five slots: "0" or an item that fails the filters adds null, while an
			// id missing from item_list is only logged and adds nothing, so the list can end
			// shorter than five.
			for(int i=0; i < 5;i++){
				if (save_item_id == null) {
					itemList.Add (null);
				}else if (save_item_id [i] == "0") {
					itemList.Add (null);
				}else{
					Data_item tempData = System.Linq.Enumerable.SingleOrDefault(menuRoot.global.mypage.item_list, ite => ite.mst_item_id.ToString() == save_item_id[i]);
					if (tempData == null) {
						Debug.Log (save_item_id [i]);
					}else{
						// Only items with single_multi_cd 0 or 1 and item_cd 1 stay in their slot.
						if( tempData.mst.single_multi_cd != 0 && tempData.mst.single_multi_cd != 1 ){
							itemList.Add (null);
						}else if( tempData.mst.item_cd != 1 ){
							itemList.Add (null);
						}else{
							itemList.Add(tempData);
						}
					}
				}
			}

			// During tutorial quest selection the saved items are replaced by a single item: id
			// "201" if owned, otherwise the first owned item.
			if (MenuTutorial.isNowQuestSellect()) {
				itemList.Clear ();
				Data_item tempItem = System.Linq.Enumerable.SingleOrDefault (menuRoot.global.mypage.item_list, ite => ite.mst_item_id.ToString () == "201");
				if(tempItem == null){
					tempItem = menuRoot.global.mypage.item_list[0];
				}
				itemList.Add (tempItem);
			}

			itemSelect.Initialize(itemList, MenuItemData.eItemType.Lobby, OnItemSelect);

			// Shows the AP or cost-over state for the user's current deck.
			OnDeckSelect((int)menuRoot.global.mypage.user_data.deck_no-1);

			bool isItemConfig = PlayerPrefs.GetInt("RecConfig_isRec")==0? false : true;
			lobiRecOnOffLabel.text = isItemConfig? Global.GetText("Quest_Rec_ON") : Global.GetText("Quest_Rec_OFF");
		}
	}

	public void End()
	{
		Loading.SubCount();

		menuRoot.PushMenu(this, ()=>{
			if( MenuTutorial.isNowQuestSellect()){
				SingletonMonoBehaviour<MenuTutorial>.Instance.QuestStart(sortieButton.gameObject);
				centerChild.enabled = false;//解除
			}
			// True only for quest 1002 at step 1005; passed to the tutorial's ItemSetDic.
			bool isdakara1009teigi = mQuest.mst_quest_id == 1002 && mStep.mst_quest_step_id == 1005;
			if( SingletonMonoBehaviour<MenuTutorial>.isInstance ){
				StartCoroutine( SingletonMonoBehaviour<MenuTutorial>.Instance.ItemSetDic(isdakara1009teigi));
			}
		}, false);

		menuRoot.SetPosY(sortieRoot, menuRoot.global.pointTop2);
		enter();
		isInitEnd = true;
	}

	void enter()
	{
		float time = 0.5f;

		// Decks and decoration slide in from the top and items and recording button from the
		// bottom over 0.5 s; the sortie effect leaves 1100 units downward after a 0.5 s delay.
		UtilMove.enter(deckSelect.gameObject, UtilMove.SIDE.TOP, time, 0);
		UtilMove.enter(lineDeco, UtilMove.SIDE.TOP, time, 0);
		UtilMove.enter(itemSelect.gameObject, UtilMove.SIDE.BOTTOM, time, 0);
		UtilMove.enter(lobiRecButton.gameObject, UtilMove.SIDE.BOTTOM, time, 0);

		UtilMove.leave(sortieEffect.gameObject, new Vector2(0, -1100), time, 0.5f);

		StartCoroutine(doorEnterSound(time));
	}

	IEnumerator doorEnterSound(float time)
	{
		yield return new WaitForSeconds(time);
		SoundManager.PlaySE(1011);
	}

	void leave()
	{
		// Reverse of enter over 1 s, with the sortie effect opening and its sound half a second
		// in.
		menuRoot.global.whiteBack();

		float time = 1.0f;

		UtilMove.leave(deckSelect.gameObject, UtilMove.SIDE.TOP, time);
		UtilMove.leave(lineDeco, UtilMove.SIDE.TOP, time);
		UtilMove.leave(menuRoot.global.questNameObj, UtilMove.SIDE.TOP, time);
		UtilMove.leave(sortieButton.gameObject, UtilMove.SIDE.BOTTOM, time, 0, iTween.EaseType.easeInCubic);
		UtilMove.leave(itemSelect.gameObject, UtilMove.SIDE.BOTTOM, time, 0, iTween.EaseType.easeInCubic);
		UtilMove.leave(lobiRecButton.gameObject, UtilMove.SIDE.BOTTOM, time, 0, iTween.EaseType.easeInCubic);

		sortieEffect.open();

		StartCoroutine(doorOpenSound(0.5f));
	}

	IEnumerator doorOpenSound(float time)
	{
		yield return new WaitForSeconds(time);
		SoundManager.PlaySE (117);
	}

	void Update()
	{

	}
	/// <summary>
	/// Runs when returning from other menus; the item file is reread and each saved id mapped to
	/// its owned item, or null, without the filters Start applies.
	/// </summary>
	void OnEnable()
	{
		if (!isInitEnd)
		{
			return;
		}
		Load(SAVE_ITEM);
		itemList = new List<Data_item>();
		for(int cnt=0; cnt < save_item_id.Count;cnt++){
			itemList.Add(System.Linq.Enumerable.SingleOrDefault(menuRoot.global.mypage.item_list, ite => ite.mst_item_id.ToString() == save_item_id[cnt]));
		}
		itemSelect.Initialize(itemList, MenuItemData.eItemType.Lobby, OnItemSelect);

		menuRoot.global.questNameObj.SetActive(true);
		menuRoot.global.DrawDeckNo((int)menuRoot.global.mypage.user_data.deck_no);
		menuRoot.global.DrawSubNo("");

		if( SingletonMonoBehaviour<MenuTutorial>.isInstance ){
			StartCoroutine( SingletonMonoBehaviour<MenuTutorial>.Instance.ItemSetDic(false));
		}

		// After the deck detail view, decks are rebuilt with the supporter's card and the selector
		// reset at the current deck.
		if (isDetailcall) {
			isDetailcall = false;
			List<Data_deck>	list = new List<Data_deck>();
			foreach (Data_deck deck in menuRoot.global.mypage.deck_list)
			{
				Data_card[] card_list = new Data_card[Data_deck.CARD_NUM + 1];
				Data_deck data = new Data_deck();
				for (int i = 0; i < Data_deck.CARD_NUM; i++) {
					card_list [i] = deck.card [i];
				}
				card_list [card_list.Length - 1] = dSupp.card_data; 
				data.usr_user_deck_id = deck.usr_user_deck_id;
				data.deck_no	= deck.deck_no;
				data.deck_name	= deck.deck_name;
				data.card		= card_list;
				data.sub		= deck.sub;
				list.Add (data);

			}
			StartCoroutine(deckSelect.ResetDeck(list, (uint)mDeckIdx, (_isDetailcall) => {
				isDetailcall =_isDetailcall;
			}, true));
		}
	}
	void OnDisable()
	{		
		menuRoot.global.questNameObj.SetActive(false);
		if( SingletonMonoBehaviour<MenuTutorial>.isInstance){
			SingletonMonoBehaviour<MenuTutorial>.Instance.ObjectActive(false);
		}
	}

	//-----------------------

	void InitStep()
	{
		// The quest step, stage and AP display are set only when quest data and mypage both exist;
		// without stage data an empty Data_stage is used.
		object data_quest = menuRoot.LastData("data_quest");
		if (data_quest != null && menuRoot.global.mypage != null)
		{
			mQuest	= data_quest as Data_quest;
			mStep	= mQuest.GetLastStep();

			object data_stage = menuRoot.LastData("data_stage");
			mStage = new Data_stage();
			if (data_stage != null) {
				mStage = data_stage as Data_stage;
			}

			// Single throws unless exactly one world in world_list matches the stage's world id.
			ulong mstWorldId = menuRoot.global.mypage.world_list.Single(w => w.mst_world_id == mStage.mst.mst_world_id).mst_world_id;
			UtilGetTime utilGetTime = new UtilGetTime();
			uint useAP = utilGetTime.CampaignCheckApBp(mStep.mst.use_ap,menuRoot.global.mypage.campaign_list,mstWorldId,mStage.mst_stage_id,mQuest.mst_quest_id);
			int apCnt = (int)menuRoot.global.mypage.user_data.ap_now;
			// int minus uint is computed as long, so it can go negative: 10 AP against a cost of
			// 12 gives -2 and disables the sortie button.
			long after = apCnt - useAP;

			apLabel.text = Global.GetText("Quest_Start_DeckSelect");
			apLabel.text = apLabel.text.Replace("%BEFORE%", apCnt.ToString());
			apLabel.text = apLabel.text.Replace("%AFTER%", after.ToString());
			menuRoot.global.SetQuestName(mQuest.mst.quest_name+"\n[sub]Chapter"+mStep.mst.step_no.ToString());

			if (after < 0) {
				sortieButton.isEnabled = false;
			}
		}
		worldCd = menuRoot.global.mypage.world_list.Single(w => w.mst_world_id == mStage.mst.mst_world_id).world_type_cd;
	}

	void OnDeckSelect(int idx)
	{
		Api_mypage	a = menuRoot.global.mypage;
		mDeckIdx = idx;
		// When the deck's cost exceeds max_cost, the AP label is hidden and the cost-over label
		// and Lock are shown instead; otherwise the reverse.
		bool check = a.deck_list[mDeckIdx].CalculateCost() > a.user_data.max_cost ? true : false;

		apLabel.gameObject.SetActive(!check);
		costLabel.gameObject.SetActive(check);
		costLabel.text = Global.GetText("Quest_Start_CostOver");
		Lock.SetActive(check);
	}

	public void OnSortieClicked()
	{
		if (!Global.user.isExists ) {
			return;
		}

		if (menuRoot.global.mypage == null) {
			return;
		}

		SoundManager.PlaySE(6);

		// The menu stays locked until Faild or the end of GotoBattle unlocks it.
		menuRoot.Lock();

		if( !TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End)){
			SingletonMonoBehaviour<MenuTutorial>.Instance.QuestStartClick(sortieButton.gameObject);
		}

		//期限切れでないか確認する

		UtilGetTime	utilGetTime = new UtilGetTime();

		// A single-event stage outside its weekdays, dates or hours shows an alert whose OK
		// reloads MyPage with a reset flag, and no request is sent.
		if (worldCd == WorldTypeCd.SingleEvent && !utilGetTime.EventStageCheck (mStage.mst.week_cds, mStage.mst.start_date, mStage.mst.end_date, mStage.mst.hours)) 
		{
			string text = Global.GetText ("PopUp_Event_Time_Check");
			PopupAlert.CreateOk(Global.GetText("PopUp_Warning"),text,(int button) => { 
				Hashtable args = new Hashtable();
				args["reset"] = true;
				menuRoot.LoadMenu("MenuMypage", args);
				return;
			} );
			return;
		}

		Api_mypage	a = menuRoot.global.mypage;

		Hashtable	req = new Hashtable();
		req["usr_user_id"]				= Global.user.id;
		req["sub_usr_user_card_ids"]	= GetSubDataRequest();
		req["deck_no"]					= a.deck_list[mDeckIdx].deck_no;
		req["mst_quest_step_id"]		= mStep.mst_quest_step_id;
		req["helper_usr_user_id"]		= dSupp.usr_user_id;

		// On success the response and the chosen items become Global.quest_start before the battle
		// sequence starts.
		Api.Request("quest/start", req, (object result) => {
			Global.quest_start = new Api_quest_start(result, itemList);

			Global.team_data	= null;
			Global.quest_name	= mQuest.mst.quest_name;
			StartCoroutine(GotoBattle());
		}, Faild);
	}

	/// <summary>
	/// Request failure path: unlocks the menu and tells the tutorial the click did not go through.
	/// </summary>
	IEnumerator Faild()
	{
		menuRoot.Unlock();
		if( !TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End)){
			SingletonMonoBehaviour<MenuTutorial>.Instance.QuestStartClick(sortieButton.gameObject,true);
		}
		yield return null;
	}

	/// <summary>
	/// Builds CARD_NUM lists of CARD_SUB_NUM sub card ids, 0 for empty slots, as JSON; with two sub
	/// slots, a deck whose first card has one sub gives [[id,0],[0,0],...].
	/// </summary>
	string GetSubDataRequest()
	{
		Api_mypage a = menuRoot.global.mypage;
		Data_card[][] sub = a.deck_list[mDeckIdx].sub;

		List<object> data = new List<object>();
		for (int i = 0; i < Data_deck.CARD_NUM; ++i)
		{
			List<object> subList = new List<object>();

			for (int j = 0; j < Data_deck.CARD_SUB_NUM; ++j)
			{
				ulong subId = 0;
				if (sub[i] != null && j < sub[i].Length) {
					subId = sub[i][j].usr_user_card_id;
				}
				subList.Add(subId);
			}
			data.Add(subList);
		}
		return MiniJSON.Json.Serialize(data);
	}

	/// <summary>
	/// The quest file is written synchronously before the scene change, then the screen animates
	/// out, fades white over 1 s, waits for the fade, and switches to black before loading.
	/// </summary>
	IEnumerator GotoBattle()
	{
		save_type = (byte)worldCd;
		save_quest_id = mQuest.mst_quest_id;
		save_stage_id = mStage.mst_stage_id;
		SaveData(SAVE_QUEST, false, null);

		Global.quest_world_type = (byte)worldCd;

		Data_quest_step step = mQuest.GetLastStep();
		Global.isQuestStepClear = step.clear_flag;
		BattleManager.BattleSaveQuestData(false);

		SoundManager.StopBGM();
		menuRoot.global.DrawCardCount(false);

		if( SingletonMonoBehaviour<TutorialManager>.isInstance){
			SingletonMonoBehaviour<MenuTutorial>.Instance.QuestStartApiSuccess();
		}

		leave ();
		yield return new WaitForSeconds(1.5f);

		float time = 1.0f;
		Fade.Out(time, Color.white);

		menuRoot.Exit(time);
		while (Fade.isFade) {
			yield return null;
		}

		Fade.Out(0.5f, Color.black);

		menuRoot.Unlock();

		// Must run before the scene load so Global holds the current highest cleared step.
		setTelleRixaxQuestStepId();// globalの最大クリアクエストID保存する

		// An uncleared step with a start scenario plays Story first; its callback clears itself
		// and the story id, then loads Battle.
		if (!step.clear_flag && step.mst.start_scenario_id != "")
		{
			Global.storyId = mQuest.GetLastStep().mst.start_scenario_id;
			Story.SetCallback(() => {
				Global.storyId = "";
				Fade.Out(0, Color.black);
				if( !TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End)){
					SingletonMonoBehaviour<MenuTutorial>.Instance.QuestBeforeStoryEnd();
				}
				App.LoadLevel("Battle");
				Story.SetCallback(null);
			});
			menuRoot.Exit(0);
			App.LoadLevel("Story");
		}
		else
		{
			if( !TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.End)){
				SingletonMonoBehaviour<MenuTutorial>.Instance.QuestBeforeStoryEnd();
			}

			App.LoadLevel("Battle");
		}
	}

	public void OnItemSelect(int a = 0)
	{
		SoundManager.PlaySE(6);

		Hashtable args = new Hashtable();
		// Opens the item setting menu with room_type 1; on return OnEnable rereads the item file.
		args["room_type"] = 1;
		menuRoot.LoadMenu("MenuItemSet", args);

		menuRoot.global.questNameObj.SetActive(false);


		if( SingletonMonoBehaviour<MenuTutorial>.isInstance){
			SingletonMonoBehaviour<MenuTutorial>.Instance.ObjectActive(false);
		}
	}

	public void OnRobiRecConfig()
	{
		SoundManager.PlaySE(6);

		// The popup is created only if none exists; its callback clears mRecPop so the next press
		// builds a new one.
		if(mRecPop == null)
		{
			GameObject recObj = Instantiate(robiRecConfigPopPrefab) as GameObject;
			Util.Attach(transform, recObj.transform);
			mRecPop = recObj.GetComponent<PopupRobiRecConfig>();
		}
		if(mRecPop != null)
		{
			mRecPop.Initialize( (bool isRec) => {
				mRecPop = null;

				lobiRecOnOffLabel.text = isRec? Global.GetText("Quest_Rec_ON") : Global.GetText("Quest_Rec_OFF");
				deckSelect.enabled = true;
			});
			// Deck selection is disabled while the popup is open and re-enabled by its callback.
			deckSelect.enabled = false;
		}
	}


	/// <summary>
	/// globalの最大クリアクエストIDをセットします
	/// </summary>
	void setTelleRixaxQuestStepId(){
		// Only world 1 is scanned; the result is the largest cleared step id, 0 if none, e.g.
		// cleared 1001 and 1003 give 1003.
		ulong tempID = 0;//IDは１からなので
		foreach (Data_world world in menuRoot.global.mypage.world_list) {
			if (world.mst_world_id != 1) {
				continue;
			}
			foreach (Data_stage stage in world.stage_list) {
				foreach (Data_quest quest in stage.quest_list) {
					foreach (Data_quest_step step in quest.quest_step_list) {
						if (step.mst_quest_step_id > tempID && step.clear_flag) {
							tempID = step.mst_quest_step_id;
						}
					}
				}
			}
		}
		Global.max_clear_story_quest_step_id = tempID;
	}

	public void OnSubClicked()
	{
		SoundManager.PlaySE(6);

		if( SingletonMonoBehaviour<MenuTutorial>.isInstance){
			SingletonMonoBehaviour<MenuTutorial>.Instance.ObjectActive(false);
		}


		// The index comes from the button's name after the first underscore, e.g. "Sub_2" gives 2;
		// a name without one throws.
		uint buttonId = UInt32.Parse(UIButton.current.name.Split('_') [1]);
		Debug.Log ("buttonId : "+buttonId);
		Hashtable args = new Hashtable();
		args["buttonNo"] = (uint)buttonId;
		args["deckNo"] = (uint)menuRoot.global.mypage.deck_list[mDeckIdx].deck_no-1;

		// Cards with no sub cards do not open the confirmation menu, though the sound has already
		// played.
		if (menuRoot.global.mypage.deck_list [mDeckIdx].sub [buttonId] == null) {
			return;
		}
		
		menuRoot.LoadMenu ("MenuGuardianSubConfirmation", args);
		
	}

	/// <summary>
	/// Quest file: two ulongs then save_type written as a four-byte int; item file: the ids joined
	/// with commas as one length-prefixed string.
	/// </summary>
	public void SaveData(string fileType, bool isAsync = false, Action<bool> callback = null)
	{
		FileManager.WriteBinary(fileType, (bw) => {
			if(fileType == SAVE_QUEST){
				bw.Write(save_quest_id);
				bw.Write(save_stage_id);
				// Load reads back only the first byte, which in BinaryWriter's little-endian
				// output is the low byte, so values up to 255 round-trip.
				bw.Write((int)save_type);
			}else if(fileType == SAVE_ITEM){
				bw.Write(string.Join(",", save_item_id.ToArray()));
			}
		},
			(error) => { 
				if(callback != null){
					callback(false);
				}
			}, 
			() => {
				// Runs after either file is written, so the event flag follows whatever save_type
				// currently holds.
				Global.isQuestEventFlag = save_type == 2;
				if(callback != null){
					callback(true);
				}
			}, 
			isAsync);
	}

	public void Load(string fileType, bool isAsync = false, Action<bool> callback = null)
	{
		// A missing file is replaced by defaults from Reset and written out at once.
		if (!FileManager.IsFileExists (fileType)) {
			this.Reset (fileType);
			this.SaveData (fileType, false, callback);
			return;
		}

		FileManager.ReadBinary(fileType, (br) => {
			if(fileType == SAVE_QUEST){
				save_quest_id = br.ReadUInt64();
				save_stage_id = br.ReadUInt64();
				save_type = br.ReadByte();
			}else if(fileType == SAVE_ITEM){
				save_item_id = new List<string>();
				string tempText = br.ReadString();
				// Splits at commas into exactly five ids; when fewer than five fields exist the
				// last one repeats, e.g. "5,7" gives 5,7,7,7,7.
				for(int cnt=0;cnt < 5;cnt++){
					if(tempText.IndexOf(',') == -1){
						save_item_id.Add(tempText);
					}else{
						save_item_id.Add(tempText.Substring(0,tempText.IndexOf(',')));
						tempText = tempText.Remove(0,tempText.IndexOf(',')+1);
					}
				}
			}
		}, 
			(error) => { 
				if(callback != null){
					callback(false);
				}
				// On a read error the caller gets false first, then the fields fall back to
				// defaults.
				this.Reset(fileType);
			}, 
			() => {
				if(callback != null){
					callback(true);
				}
			}, 
			isAsync);
	}

	private void Reset(string fileType)
	{
		// save_type is left unchanged when the quest fields are reset.
		if(fileType == SAVE_QUEST){
			save_quest_id = 0;
			save_stage_id = 0;
		}else if(fileType == SAVE_ITEM){
			save_item_id = new List<string>();
			for(int cnt=0;cnt < 5;cnt++){
				save_item_id.Add ("0");
			}
		}
	}
}
