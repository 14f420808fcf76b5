/*
 * Shows the quest list for one stage and starts the chosen quest. Start pushes or resets the menu
 * stack. InitQuest then reads the world and stage from the menu root's last data, loads the stage
 * background with a fixed fallback texture, and fills the scrolling list with the stage's quests
 * in reverse order. Tapping a quest runs OnQuestClicked, which checks the event time window and AP
 * or BP against the quest's cost before calling ChangeMenu. Multiplayer world types request a room
 * and open the multi room menu, and other types open the supporter menu; a five-character password
 * from the password box is sent with the room request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuQuest : MenuBehaviour {
	[SerializeField] private UILabel stageName;
	[SerializeField] private Transform questMap;
	[SerializeField] private Transform questTop;
	[SerializeField] private Transform questBottom;
	[SerializeField] private UIPanel mapPanel;
	[SerializeField] private MenuList     menuList;
	[SerializeField] private MenuQuestItem    itemObj;
	[SerializeField] private UITexture     textureMap;
	[Header("--パスワードに関する設定")]
	[SerializeField] private GameObject		popPrefab;
	[SerializeField] private GameObject		passBox;
	[SerializeField] private UILabel		passLabel;
	private Data_world			mWorld;
	private Data_stage			mStage;
	private Data_quest			mData;
	/// <summary>
	/// Set from the passed world in InitQuest and left at None when no world was passed; it picks
	/// the AP or BP branch in OnQuestClicked and the target menu in ChangeMenu.
	/// </summary>
	public WorldTypeCd			mWorldTypeCd;
	/// <summary>
	/// Key of the loaded background texture; zero means nothing is held, so OnDestroy unloads only
	/// a non-zero key.
	/// </summary>
	private ulong				mStageTexKey;
	private bool				isTutorial = false;
	/// <summary>
	/// Background texture name loaded when the stage's own texture comes back null.
	/// </summary>
	string QuestBGTest = "stage_0001";
	//■
	//    機能説明      ：    開始処理
	//    処理          ：    1.
	//    引数          ：
	//    戻り値        ：
	//■

	private void Awake() {
		base.Awake();
		mStage = null;
		mData = null;
		mWorldTypeCd = WorldTypeCd.None;
		// An empty passLabel means ChangeMenu sends no room keyword until the password popup sets
		// one.
		passLabel.text = string.Empty;
		mStageTexKey = 0;
	}

	private IEnumerator Start( ) {
		//マルチの場合 Close状態にする
		if(null != MenuPhoton.Instance) MenuPhoton.Instance.Reset();

		base.Start();
		// A true "reset" entry replaces the whole menu stack and routes back presses to BackMenu;
		// otherwise this menu is pushed normally.
		object isreset = menuRoot.LastData("reset");
		Debug.Log("isreset : " + isreset);
		if(isreset != null && (bool)isreset) {
			insMenuCallback = BackMenu;
			menuRoot.ResetAndPushMenu(this, null);
		} else {
			menuRoot.PushMenu(this, null, true);
		}
		
		// The back button and the tutorial check run only after the quest list has been built.
		yield return StartCoroutine(InitQuest( ));
		menuRoot.global.SetBackButton(true);

		TutorialCheck();
	}

	private void Update ( ) {
	}

	private void OnDestroy( ) {
		if(mStageTexKey != 0) {
			ResourcesLoad.Unload(mStageTexKey);
			mStageTexKey = 0;
		}
	}

	//■
	//    機能説明      ：    バー初期化
	//    処理          ：    1.
	//    引数          ：
	//    戻り値        ：
	//■
	private IEnumerator InitQuest( ) {
			yield return null;

		object lstWorld = menuRoot.LastData("data_world");
		if(lstWorld != null) {
			mWorld = lstWorld as Data_world;
			mWorldTypeCd = mWorld.world_type_cd;
		}

		object lstStage = menuRoot.LastData("data_stage");
		if(lstStage != null) {
			mStage = lstStage as Data_stage;
		}	

		stageName.text = mStage.mst.stage_name;

		// The load finishes asynchronously; when the stage texture is null, a second load of
		// QuestBGTest replaces it, and that key becomes the one unloaded later.
		StartCoroutine(ResourcesLoad.LoadBGTexture( GuardiansUtil.GetTexStageName(mStage), (key, tex2D) => {
			if(tex2D != null) {
				mStageTexKey = key;
				//マップに描画するテクスチャを上書き
				textureMap.mainTexture = tex2D;
			}
			else{
				StartCoroutine(ResourcesLoad.LoadBGTexture( QuestBGTest, (key2, tex2D2) => {
					mStageTexKey = key2;
					//マップに描画するテクスチャを上書き
					textureMap.mainTexture = tex2D2;
			}));
			}

		}));

		// The password box is shown only when the stage's master world id is 3 or 4.
		bool multiFlag = (mStage.mst.mst_world_id == 4 || mStage.mst.mst_world_id == 3);
		passBox.SetActive(multiFlag);

		List<Data_quest> revStage = new List<Data_quest>();
		// Copies the quest list backwards, so quests A, B, C appear as rows C, B, A.
		for(int i = mStage.quest_list.Count - 1; i >= 0; i--) {
			revStage.Add(mStage.quest_list[i]);
		}
		// Keeps the map panel five depth steps above this menu's panel.
		mapPanel.depth = panel.depth + 5;

		// The row callback receives each list item with its index into revStage and binds that
		// quest to it.
		menuList.Initialize<MenuQuestItem>(this, questTop, questBottom, itemObj, revStage == null ? 0 : revStage.Count, (item, cnt) => {
			Data_quest d = revStage[cnt];
			item.Initialize(this, d);
		}, null, menuRoot.global.pointBottom2, true);

		// Staggers the slide-in from the right by 0.05 s per row, so the third row starts at 0.1
		// s; each slide lasts 0.5 s.
		float delay = 0.000f;
		foreach(var item in menuList.list) {
			UtilMove.enter(item.gameObject, UtilMove.SIDE.RIGHT, 0.5f, delay);
			delay += 0.05f;
		}
	}

	public void OnClickPassBox() {
	
		SoundManager.PlaySE(5);

		// The popup's callback only stores the entered password in passLabel and ignores its other
		// two arguments; nothing is sent until a quest is tapped.
		Action<string, int, Action<bool>> callback = (string pass, int a, Action<bool> b) => {
			passLabel.text = pass;
		};
		//パスワードを求めるポップアップ生成
		var prefab = Instantiate(popPrefab) as GameObject;
		Util.Attach(menuRoot.global.transform, prefab.transform);
		prefab.SetActive(true);
		MenuQuestPassPop popup = prefab.GetComponent<MenuQuestPassPop>();
		popup.InitPop(mStage.mst.stage_name, MenuQuestPassPop.ePoptype.Setting, callback);
	}
	private void TutorialCheck(){
		if(MenuTutorial.isNowQuestSellect ()){
			// isTutorial lets OnQuestClicked hide the tutorial marker later.
			isTutorial = true;
			SingletonMonoBehaviour<MenuTutorial>.Instance.QuestSellect();
		}
	}
	//クエスト花をタップした際のメニュー箇所
	public void OnQuestClicked(Data_quest qData) {
		//チュートリアルチェック
		if(isTutorial){
			SingletonMonoBehaviour<MenuTutorial>.Instance.ActiveMarker(false);
		}

		UtilGetTime getTime = new UtilGetTime();

		// Event worlds check the stage's week days, dates and hours; outside that window a warning
		// sends the user to my page with a reset stack, and the quest is not started.
		if(mWorldTypeCd == WorldTypeCd.MultiEvent || mWorldTypeCd == WorldTypeCd.SingleEvent){
			if(!getTime.EventStageCheck( mStage.mst.week_cds, mStage.mst.start_date, mStage.mst.end_date, mStage.mst.hours )){
				String mes = Global.GetText("PopUp_Event_Time_Check");
				PopupAlert.CreateOk( Global.GetText("PopUp_Warning"), mes, (a) => {
					Hashtable lastdata = new Hashtable();
					lastdata["reset"] = true;
					menuRoot.LoadMenu("MenuMypage", lastdata);
				});
				return;
			}
		
		}
		
			// Stored before the stamina check so that ChangeMenu uses the tapped quest.
			mData = qData;
			//AP or BPが足りないか確認する
			uint lmtAP = 0;
			// Despite the names, lmtBP holds the current stamina and lmtAP the maximum, for AP and
			// BP alike; needAP is the last step's cost after campaign adjustment for this world,
			// stage and quest.
			uint lmtBP = 0;
			uint needAP = 0;
			string type_Power = string.Empty;
			string conpTitle = string.Empty;

		switch(mWorldTypeCd) {
			case WorldTypeCd.MultiNormal:
			case WorldTypeCd.MultiEvent:
				//マルチだったらnowはBP
				lmtBP = menuRoot.global.mypage.user_data.bp_now;
				needAP = getTime.CampaignCheckApBp(
					mData.GetLastStep().mst.use_bp, menuRoot.global.mypage.campaign_list,
					mWorld.mst_world_id,
					mStage.mst_stage_id,
					mData.mst_quest_id);
				type_Power = Global.GetText("Menu_Header_BP");
				conpTitle = Global.GetText("Shop_BP_Recovery");
				lmtAP = menuRoot.global.mypage.user_data.bp_max;
				break;
			case WorldTypeCd.SingleNormal:
			case WorldTypeCd.SingleEvent:	//シングルだったらAP
				lmtBP = menuRoot.global.mypage.user_data.ap_now;
				lmtAP = menuRoot.global.mypage.user_data.ap_max;
				needAP = getTime.CampaignCheckApBp(
					mData.GetLastStep().mst.use_ap, menuRoot.global.mypage.campaign_list,
					mWorld.mst_world_id,
					mStage.mst_stage_id,
					mData.mst_quest_id);
				type_Power = Global.GetText("Menu_Header_AP");
				conpTitle = Global.GetText("Shop_AP_Recovery");
				break;
			// For any other world type all three values stay zero, so both checks pass and the
			// quest starts.
			default:
				break;
			}

			// A cost above the maximum can never be paid, so it shows a rank shortfall and offers
			// no recovery; for example, cost 30 against a maximum of 25.
			if(needAP > lmtAP){
				//指定ランク以上です
				PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), Global.GetText("Quest_Rank_Lack"));
				return;
			}

			// A cost above current stamina offers recovery: button 1 opens the shop sequence when
			// the user has no ore, and otherwise calls user/recover with the lowercased header
			// text as the apbp value.
			if(needAP > lmtBP) {
				PopupAlert.CreateOkNg( Global.GetText("PopUp_Warning"), string.Format(Global.GetText("PopUp_Stamina_Lack"), (type_Power)), (idx) => {
					switch(idx) {
					case 1:
						if(Global.user.ore <= 0) {
							GameObject prefab = Resources.Load("Popup/PopupSequenceShop") as GameObject;
							GameObject obj = Instantiate(prefab) as GameObject;
							Util.Attach(transform, obj.transform);
							PopupSequenceShop popup = obj.GetComponent<PopupSequenceShop>();
							popup.Open((id) => {
								switch(id) {
								case 1:
									menuRoot.LoadMenu("MenuShopCharges");
									break;
								case 2:
									break;
								}
							});
						} else {
							Hashtable request = new Hashtable();
							request["usr_user_id"] = Global.user.id;
							request["apbp"] = type_Power.ToString().ToLower();
							// On success the returned user data refreshes my page, the ore use is
							// tracked and a completion popup appears; the quest is not started
							// here, so the user must tap it again.
							Api.Request("user/recover", request, (obj) => {
								DataBase result = new DataBase(obj);

								menuRoot.global.mypage.UpdateData(result, Api_mypage.eUpdateType.User_data);
								menuRoot.global.updateMypage(menuRoot.global.mypage);
								Data_used_ore usedOre = new Data_used_ore();
								usedOre.Init(result.getValue<object>("used_ore"));
								TapjoyManager.TrackUseOreEvent("Recovery AP", usedOre);
								PopupAlert.CreateOk(conpTitle, string.Format(Global.GetText("Shop_Recivery_Completion"), type_Power));

							});
						}
						break;
					case 2:
						break;
					}
				});
				return;
			}

		menuRoot.Lock();
		// Passes the stored password, which stays empty unless the popup set one.
		ChangeMenu(passLabel.text);
	}
	
	public override void OnBack() {
		base.OnBack( );
		menuList.resetItemPos( );
	}
	
	public void BackMenu(System.Action end) {
		Hashtable lastdata = new Hashtable();
		lastdata["reset"] = true;
		// Returns to the stage menu of the same world, with event_flag true for either event type,
		// then calls end.
		lastdata["event_flag"] = (mWorld.world_type_cd == WorldTypeCd.SingleEvent || mWorld.world_type_cd == WorldTypeCd.MultiEvent);
		lastdata["data_world"] = mWorld;
		menuRoot.LoadMenu("MenuStage", lastdata);
		end( );
	}

	/// <summary>
	/// Only keyword is used; the extra parameters give this method the same shape as the popup
	/// callback.
	/// </summary>
	public void ChangeMenu(string keyword = "", int a = 0, Action<bool> b = null) {
        Hashtable lastdata = new Hashtable();
		lastdata["data_quest"] = mData;
		lastdata["data_stage"] = mStage;
        lastdata["world_type_cd"] = mWorldTypeCd;

        switch(mWorldTypeCd) {
        case WorldTypeCd.MultiNormal:
        case WorldTypeCd.MultiEvent:
            Hashtable request = new Hashtable();
            request["usr_user_id"] = Global.user.id;
            request["mst_quest_step_id"] = mData.GetLastStep().mst_quest_step_id;
			// Only a keyword of exactly five characters is sent and kept as room_pass; any other
			// length creates a room without one.
			if(keyword.Length == 5) {
				request["keyword"] = keyword;
				lastdata["room_pass"] = keyword;
			}
				
            // The reply carries the team data; the multi room menu loads only when CreateRoom
            // reports joined, and nothing happens otherwise.
            Api.Request("photon/create", request, (result) => {
                DataBase db = new DataBase(result);
                Data_team team = new Data_team(db.getValue<object>("team_data"));
                MenuPhoton MP = MenuPhoton.Instance;
                MP.CreateRoom(mData, team, keyword, (joined) => {
                    if (joined) {
                        lastdata["data_team"] = team;
                        menuRoot.LoadMenu("MenuMultiRoom", lastdata);
                    }
                });
            }, null, null, true);
            break;
        default:
            // Single-player and any other world type go to the supporter menu.
            menuRoot.LoadMenu("MenuSupporter", lastdata);
            break;
        }
    }
}
