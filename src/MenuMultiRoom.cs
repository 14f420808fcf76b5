/*
 * Runs the multiplayer lobby room screen from Photon player custom properties. Start loads the
 * saved quest and item-slot files, builds the deck, item and member-slot views, and hands End to
 * the deck selector as its completion callback; End then turns on the per-frame SetTeam loop
 * through mEnableUpdate. SetTeam redraws the member slots in a coroutine, enables the host's start
 * button once every player is ready, and reacts to the shared team status. The host's commit sets
 * the status to Quest, and each client then either leaves (if not ready) or requests the quest
 * start and loads the Battle scene. Leaving, expulsion, quest start and battle entry all clear
 * mEnableUpdate.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hashtable = System.Collections.Hashtable;

using static FileIO;

/// <summary>
/// メニュー マルチ 募集部屋
/// </summary>
public class MenuMultiRoom : MenuBehaviour
{
	[SerializeField] Transform roomRoot;
	[SerializeField] MenuDeckSelect deckSelect;
	[SerializeField] UITable menuTable;
	[SerializeField] MenuMultiRoomMember memberObj;
	[SerializeField] Transform memberTop;
	[SerializeField] UIButton readyButton;
	[SerializeField] UILabel readyButtonLabel;
	[SerializeField] UILabel bpLabel;
	[SerializeField] MenuItemSelect itemSelect;
	[SerializeField] UILabel lobiRecOnOffLabel;
    [SerializeField] GameObject Lock;
	[SerializeField] GameObject deckTable;
	[SerializeField] UIPanel preparationPanel;

	[SerializeField] GameObject popupPre;
	[SerializeField] GameObject robiRecConfigPopPrefab;
	/// <summary>
	/// Recording-config popup; it is cleared in the popup's callback, so the next tap builds a new
	/// one.
	/// </summary>
	PopupRobiRecConfig mRecPop;
	MenuPhoton mPhoton;
	Data_team mTeam;
	/// <summary>
	/// Zero-based index into mypage.deck_list; the server-side deck_no is this plus one.
	/// </summary>
	int mDeckIdx;
	/// <summary>
	/// Gates SetTeam in Update and the refresh in OnEnable; it is set only in End.
	/// </summary>
	bool mEnableUpdate;
	List<MenuMultiRoomMember> mMemberList;
	/// <summary>
	/// Non-null while a SetTeamMember run is in progress; SetTeam starts a new run only when this
	/// is null.
	/// </summary>
	Coroutine mMemberCoroutine;
	/// <summary>
	/// Waiting popup shown to a non-host while its ready flag is nonzero; its presence also keeps
	/// deck swiping off after the stamp selector closes.
	/// </summary>
	MenuMultiRoomPopup mPopup;
	StampSelect mStampSelect;
	string mSearchPass;
    /// <summary>
    /// Set through the deck selector's callback; OnEnable resets the deck view when it is true.
    /// </summary>
    private bool isDetailcall = false;

    /// <summary>
    /// Both paths are also compared as keys in SaveData, Load and Reset to choose which record to
    /// read or write.
    /// </summary>
    private string SAVE_QUEST;
    private string SAVE_ITEM;

    /// <summary>
    /// Card texture names queued for adding to the card atlas before member slots are drawn; a name
    /// is queued only if the atlas lacks it.
    /// </summary>
    private List<string> cardName = new List<string>();

    //-------

    private ulong save_quest_id;
    private ulong save_stage_id;
    private byte save_type;
    /// <summary>
    /// Five item id strings, one per lobby item slot, where "0" marks an empty slot; Load and Reset
    /// always fill exactly five.
    /// </summary>
    private List<string> save_item_id;

    /// <summary>
    /// 幕開け
    /// </summary>
	void Awake()
	{
		base.Awake();
		mPhoton = MenuPhoton.Instance;
		// Registers this screen on the shared MenuPhoton instance.
		mPhoton.multiRoom = this;
		mDeckIdx = 0;
		SAVE_QUEST = System.IO.Path.Combine(Util.GetDocumentPath(), "quest");
        SAVE_ITEM = System.IO.Path.Combine(Util.GetDocumentPath(), "item");
        // Both recording flags are cleared each time the screen is created, so the label that
        // Start reads from them shows OFF.
        PlayerPrefs.SetInt("RecConfig_isRec", 0);
        PlayerPrefs.SetInt("RecConfig_isVoice", 0);
        mEnableUpdate = false;
    }

    // Use this for initialization
    void Start ()
	{
		mPhoton.Reset();
        deckTable.GetComponent<UICenterOnChild>().enabled = true;
        
        // A missing file is replaced by defaults (see Load), so save_item_id holds five entries
        // before InitItem runs.
        Load(SAVE_QUEST);
        Load(SAVE_ITEM);

        // The room password from the previous menu is shown as the search word; without one the
        // text "OFF" is shown.
        object searWord = menuRoot.LastData("room_pass");
		if (searWord != null)
		{
			mSearchPass = searWord as string;
		}
		else
		{
			mSearchPass = "OFF";
		}
		menuRoot.global.DrawSearchWord(true, mSearchPass);

		exitCallback = ExitConfirm;

		base.Start();

		// Starts the screen one UI width to the right, off-screen; End later pushes the menu and
		// positions the room root.
		transform.localPosition = new Vector3(menuRoot.uiRoot.manualWidth, 0, 0);
		// Matched by Loading.SubCount in End, which the deck selector calls once its setup is
		// done.
		Loading.AddCount();

		// deck_no is one-based; for example deck_no 3 gives index 2.
		mDeckIdx = (int)menuRoot.global.mypage.user_data.deck_no - 1;
		// InitTeam must run after this point because it needs mPhoton.room for the slot count and
		// LastData for the team.
		InitDeck();
		InitItem();
		InitTeam();
        
		preparationPanel.depth = 0; //表示中だとmask部分以外の操作受付なし

		bool isRec = (PlayerPrefs.GetInt("RecConfig_isRec") == 0) ? false : true;
		lobiRecOnOffLabel.text = (isRec) ? Global.GetText("Quest_Rec_ON") : Global.GetText("Quest_Rec_OFF");
    }

	void Update ()
	{
		// While an alert is up SetTeam is skipped, so the status switch does not open a new alert
		// every frame.
		if (mEnableUpdate && !PopupAlert.isAlert) {
			SetTeam();
		}
	}

	void OnDestroy()
	{
		// Cancels an open stamp selector so its callbacks do not run against a destroyed screen.
		if (null != mStampSelect) {
			mStampSelect.Cancel();
			mStampSelect = null;
		}
		menuRoot.global.DrawCustomButton(false);
		menuRoot.global.DrawCardCount(false);
		menuRoot.global.DrawSearchWord(false, string.Empty);
	}

	void OnEnable()
	{
		// Skipped until End has run; the first activation is set up by Start instead.
		if (!mEnableUpdate) { return; }

        // Re-reads the item file and rebuilds the selector. Unlike InitItem, there is no multi or
        // item_cd filter here: an id of "0" or one no longer held gives a null slot.
        Load(SAVE_ITEM);

        List<Data_item> items = new List<Data_item>();

        for(int cnt = 0; cnt < save_item_id.Count; cnt++)
        {
            // SingleOrDefault throws if more than one held item has the same mst_item_id.
            items.Add(menuRoot.global.mypage.item_list.SingleOrDefault((ite) => ite.mst_item_id.ToString() == save_item_id[cnt]));
        }

        itemSelect.Initialize(items, MenuItemData.eItemType.Lobby, OnItemSelect);

		//ロボリコデッキ番号
		menuRoot.global.DrawDeckNo((int)menuRoot.global.mypage.user_data.deck_no);
		menuRoot.global.DrawSearchWord(true, mSearchPass);

        // A pending detail call from the deck selector redraws the deck list at the current index
        // and clears the flag through the callback.
        if (isDetailcall)
        {
            isDetailcall = false;
            StartCoroutine(deckSelect.ResetDeck(menuRoot.global.mypage.deck_list, (uint)mDeckIdx, (value) => { isDetailcall = value; }, false));
        }
    }

	void OnDisable()
	{
        menuRoot.global.questNameObj.SetActive(false);
        menuRoot.global.DrawSearchWord(false, string.Empty);
    }

	/// <summary>
	/// Completion callback from deckSelect.Initialize: it releases the loading count from Start,
	/// pushes this menu and only then starts the per-frame team loop.
	/// </summary>
	void End()
	{
		Loading.SubCount();
        menuRoot.PushMenu(this,null, true);
        menuRoot.SetPosY(roomRoot, menuRoot.global.pointTop2);
		//
		mEnableUpdate = true;
	}

	public void OnStampClicked()
	{
		// Deck swiping is disabled while the stamp picker is open; on close it is re-enabled only
		// when no waiting popup is shown.
		SoundManager.PlaySE(5);
		mStampSelect = StampSelect.Create(
			(stamp) =>
			{
				mPhoton.SendStamp(stamp);
			},
			() =>
			{
				if (mPopup == null)
				{
					deckSelect.enabled = true;
				}
			});
		deckSelect.enabled = false;
	}

	public void OnReadyClicked()
	{
		// The host commits the whole team to the server, while a non-host only toggles its own
		// ready flag.
		if (mPhoton.isMaster)
		{
			deckSelect.enabled = false;
			SoundManager.PlaySE(8);
			Hashtable parameters = new Hashtable();
			parameters["usr_user_id"] = Global.user.id;
			parameters["trn_team_id"] = mTeam.trn_team_id;

			// The host's id comes first, then each other player's name, which holds a user id; for
			// example, host 100 with players "200" and "300" gives "100,200,300".
			string ids = Global.user.id.ToString();
			foreach (var x in mPhoton.playerList)
			{
				if (x.isMasterClient) { continue; }
				ids += "," + x.name;
			}
			parameters["usr_user_ids"] = ids;

			Api.Request("photon/commit", parameters, result =>
			{
				DataBase data = new DataBase(result);
				int ready = data.getValue<int>("ready");
				// A nonzero ready sets the shared status to Quest, and every client's SetTeam acts
				// on that next frame; on failure TeamFailed leaves the room.
				if (ready != 0)
				{
					//募集完了に変更
					mPhoton.SetTeamStatus(Priratix.TeamStatus.Quest);
				}

			}, TeamFailed);
		}
		else
		{
			SoundManager.PlaySE(6);
			ExitGames.Client.Photon.Hashtable teamCondition = mPhoton.player.customProperties;
			string tc = Priratix.PlayerProperties.ready.ToString();
			// The ready flag is stored as the string "0" or "1"; XOR with 1 flips it, so "0"
			// becomes 1 and "1" becomes 0.
			int ready = int.Parse((string)teamCondition[tc]);
			ready ^= 1;
			deckSelect.enabled = (ready == 0);
			// When ready, the deck is locked and the preparation panel is raised to depth 1010;
			// when not ready both are restored.
			preparationPanel.depth = (ready == 0) ? 0 : 1010;

			teamCondition[tc] = ready.ToString();
			mPhoton.player.SetCustomProperties(teamCondition);
		}
	}

	void OnDeckSelect(int idx)
	{
		Api_mypage page = menuRoot.global.mypage;

		// An index past the end is clamped to the last deck; a repeated index returns early, so no
		// properties are resent.
		if (page.deck_list.Count <= idx) { idx = page.deck_list.Count - 1; }
		if(idx == mDeckIdx) { return; }
		mDeckIdx = idx;
        Data_deck deck = page.deck_list[mDeckIdx];
        
        ExitGames.Client.Photon.Hashtable player = mPhoton.player.customProperties;

        // Publishes the deck to the room. Empty card slots become "0"; for example, cards 11, none
        // and 13 give "11,0,13". SetTeamMember parses these back into numbers.
        player[Priratix.PlayerProperties.deck_no.ToString()]          = deck.deck_no.ToString();
        player[Priratix.PlayerProperties.card_lv.ToString()]          = deck.card[0].lv.ToString();
        player[Priratix.PlayerProperties.mst_card_ids.ToString()]     = String.Join(",", deck.card.Select(c => c == null ? "0" : c.mst_card_id.ToString() ).ToArray() );
        player[Priratix.PlayerProperties.mst_jewel_ids.ToString()]    = String.Join(",", deck.card.Select(c => c == null ? "0" : c.mst_jewel_id.ToString()).ToArray() );

        mPhoton.player.SetCustomProperties(player);

        // The lock overlay is shown when the deck's multi-play cost is above the user's max_cost.
        bool isLock = ((long)page.deck_list[mDeckIdx].CalculateCost(eCostCalcType.Multi) > page.user_data.max_cost) ? true : false;
		Lock.SetActive(isLock);

        //フラグをリセット
        page.deck_list[idx].SetSubCard(null);
    }

	public void OnRobiRecConfig()
	{
		SoundManager.PlaySE(6);
		// The popup is created once and reused until its callback clears mRecPop.
		if (mRecPop == null)
		{
			var obj = Instantiate(robiRecConfigPopPrefab) as GameObject;
			Util.Attach(transform, obj.transform);
			mRecPop = obj.GetComponent<PopupRobiRecConfig>();
		}

		if (mRecPop != null)
		{
			// The callback updates the ON/OFF label from the chosen value and re-enables deck
			// swiping, which stays off while the popup is open.
			mRecPop.Initialize((bool isRec) =>
			{
				mRecPop = null;
				lobiRecOnOffLabel.text = (isRec) ? Global.GetText("Quest_Rec_ON") : Global.GetText("Quest_Rec_OFF");
				deckSelect.enabled = true;
			});
			deckSelect.enabled = false;
		}
	}

	void OnItemSelect(int a = 0)
	{
		SoundManager.PlaySE(6);
		// Opens the item-set menu with the current team and room_type 2, and hides the quest name
		// and search word as OnDisable does.
		Hashtable param = new Hashtable();
		param["team_data"] = mTeam;
        param["room_type"] = 2;
        menuRoot.LoadMenu("MenuItemSet", param);
        menuRoot.global.questNameObj.SetActive(false);
        menuRoot.global.DrawSearchWord(false, string.Empty);
    }

	void OnGuardian()
	{
		Hashtable param = new Hashtable();
		param["team_data"] = mTeam;
	}

	void InitDeck()
	{
		// Without mypage data nothing is set up, and End, which is passed only here, is never
		// called.
		if (menuRoot.global.mypage == null) { return; }

        List<Data_deck> deck_list = menuRoot.global.mypage.deck_list.ToList();

		// End is passed as the completion callback that starts the per-frame loop.
		deckSelect.Initialize(deck_list, OnDeckSelect, (uint)mDeckIdx, End, DeckDrawPattern.Multi, (value) => { isDetailcall = value; });

        //Loadしていない分をもってくる
        Api_mypage page = menuRoot.global.mypage;
        // Uses deck_no directly; this is the same deck as mDeckIdx at this point, because Start
        // derives mDeckIdx from it.
        page.deck_list[(int)(page.user_data.deck_no-1)].SetSubCard(null);
    }

    void InitItem()
    {
        List<Data_item> items = new List<Data_item>();

        // There are always exactly five item slots; a slot stays empty when nothing was saved,
        // when it is "0", when the item is no longer held, when the item does not allow multi, or
        // when item_cd is not 1.
        for (int cnt = 0; cnt < 5; cnt++)
        {
            if (save_item_id == null)
            {
                items.Add(null);
                continue;
            }

            if (save_item_id[cnt] == "0")
            {
                items.Add(null);
                continue;
            }
            
            Data_item item = menuRoot.global.mypage.item_list.SingleOrDefault((ite) => ite.mst_item_id.ToString() == save_item_id[cnt]);

            // By operator precedence the test reads item == null || (cd != 0 && cd != 2), so only
            // codes 0 and 2 keep the item.
            if (item == null || item.mst.single_multi_cd != 0 && item.mst.single_multi_cd != 2)
            {
                items.Add(null);
                continue;
            }

            if(item.mst.item_cd != 1)
            {
                items.Add(null);
                continue;
            }
            
            items.Add(item);
        }

        itemSelect.Initialize(items, MenuItemData.eItemType.Lobby, OnItemSelect);
    }

    void InitTeam()
	{
		// On a rebuild, the old slots are destroyed at once, so the new ones are not laid out
		// beside them.
		if (mMemberList != null)
		{
			foreach (var x in mMemberList)
			{
				DestroyImmediate(x.gameObject);
			}
			mMemberList.Clear();
		}
		else
		{
			mMemberList = new List<MenuMultiRoomMember>();
		}

		menuTable.padding = new Vector2(0,-1);
		// One slot per room capacity, named with a three-digit suffix such as "_000" and "_001";
		// each slot is moved back by 1 on z.
		for (int i = 0; i < mPhoton.room.maxPlayers; ++i)
		{
			MenuMultiRoomMember member = Instantiate(memberObj) as MenuMultiRoomMember;
			Util.Attach(menuTable.transform, member.transform);
			member.transform.localPosition -= new Vector3(0, 0, 1);
			member.gameObject.SetActive(true);
			member.gameObject.name = member.gameObject.name + "_" + i.ToString("000");
			mMemberList.Add(member);
		}
		menuTable.Reposition();

		// If the previous menu passed no team, mTeam keeps its earlier value.
		object team_data = menuRoot.LastData("data_team");
		if (team_data != null) { mTeam = team_data as Data_team; }

		UtilGetTime utilTime = new UtilGetTime();

		// BP cost of the step after any campaign adjustment that applies to this world, stage and
		// quest.
		uint ApBp = utilTime.CampaignCheckApBp(mTeam.mstStep.use_bp,menuRoot.global.mypage.campaign_list, mTeam.mst_world_id, mTeam.mst_stage_id, mTeam.mst_quest_id);
		//ホストじゃない場合は必要BPを表示しない
		if (mPhoton.isMaster == false)
		{
			bpLabel.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			if (mTeam != null && menuRoot.global.mypage != null)
			{
				// Fills the label placeholders; for example, bp_now 50 and a cost of 10 give
				// BEFORE 50 and AFTER 40.
				int b_bp = (int)menuRoot.global.mypage.user_data.bp_now;
				int bp = b_bp - (int)ApBp;

				bpLabel.text = bpLabel.text.Replace("%BEFORE%", b_bp.ToString());
				bpLabel.text = bpLabel.text.Replace("%AFTER%", bp.ToString());
			}
		}
	}

	/// <summary>
	/// チーム所属状況
	/// </summary>
	void SetTeam()
	{
		PhotonPlayer[] playerList = mPhoton.playerList;
		// The player list is captured when the run starts; later changes are picked up by the next
		// run after this one finishes.
		if (mMemberCoroutine == null)
		{
			mMemberCoroutine = StartCoroutine(SetTeamMember(playerList));
		}

		//準備完了を反映させる
		if (mPhoton.isMaster)
		{
			string tc = Priratix.PlayerProperties.ready.ToString();
			// The host always marks itself ready, so it counts toward the all-ready check below.
			if (!"1".Equals(mPhoton.player.customProperties[tc].ToString()))
			{
				mPhoton.player.customProperties[tc] = "1";
				mPhoton.player.SetCustomProperties(mPhoton.player.customProperties);
			}
		}

		if (mPhoton.room != null)
		{
            UtilGetTime TimeUtil = new UtilGetTime();

            //時間外判定
            if (mTeam.mstWorld.world_type_cd == WorldTypeCd.MultiEvent && !TimeUtil.EventStageCheck(mTeam.mstStage.week_cds, mTeam.mstStage.start_date, mTeam.mstStage.end_date, mTeam.mstStage.hours) && mPhoton.isMaster)
            {
                PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), Global.GetText("PopUp_Event_Time_Check"), (idx) => {
                    mPhoton.LeaveRoom(() =>
                    {
                        if (null != mStampSelect)
                        {
                            mStampSelect.Cancel(true);
                            mStampSelect = null;
                        }

                        Hashtable param = new Hashtable();
                        param["reset"] = true;
                        menuRoot.LoadMenu("MenuMypage", param);
                    });
                });
                return;
            }




            readyButton.gameObject.SetActive(true);
			if (mPhoton.isMaster)
			{
				// Counts players whose ready flag is nonzero; for example, 3 players with 2 ready
				// leave the start button disabled.
				int cnt = playerList.Where((p) => !int.Parse((string)p.customProperties[Priratix.PlayerProperties.ready.ToString()]).Equals(0)).Count();
				if (cnt >= playerList.Length)
				{
                    readyButton.isEnabled = true;
				}
				else
				{
					readyButton.isEnabled = false;
				}

				readyButtonLabel.text = "クエスト開始";
			}
			else
			{
				readyButtonLabel.text = "準備完了";
				if (!readyButton.isEnabled)
				{
					readyButton.isEnabled = true;
				}

				// A ready non-host gets the waiting popup, whose button calls OnReadyClicked to
				// toggle back; un-readying destroys the popup.
				if (!int.Parse((string)mPhoton.player.customProperties[Priratix.PlayerProperties.ready.ToString()]).Equals(0))
				{
					if (null == mPopup)
					{
						GameObject obj = Instantiate(popupPre) as GameObject;
						mPopup = obj.GetComponent<MenuMultiRoomPopup>();
						if(mPopup.gameObject.activeSelf == false)
						{
                            Util.Attach(transform, mPopup.transform);
                            mPopup.gameObject.SetActive(true);
                            mPopup.InitPop(mTeam.mstQuest.quest_name, OnReadyClicked);
                        }
                    }
				}
				else
				{
					if (null != mPopup)
					{
						Destroy(mPopup.gameObject);
						mPopup = null;
                        Debug.Log("");

                    }
				}
			}

			Priratix.TeamStatus teamStatus = mPhoton.GetTeamStatus();
			switch (teamStatus)
			{
				case Priratix.TeamStatus.Joinable:
				case Priratix.TeamStatus.Full:
					break;
				case Priratix.TeamStatus.Quest:
					{
						// 募集完了
						bool ready = !int.Parse((string)mPhoton.player.customProperties[Priratix.PlayerProperties.ready.ToString()]).Equals(0);
						// A player who is not ready when the host commits is shown an alert and
						// removed from the room.
						if (!ready)
						{
							// 未準備
							#region 準備未完了でロビーを抜けた場合
							PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), Global.GetText("PopUp_Multi_CantJoin"), delegate (int idx) {
							});
							TeamExpelled();
							#endregion
						}
						else
						{
							#region クエスト開始
							// 準備完了
							Hashtable parameters = new Hashtable();
							parameters["usr_user_id"] = Global.user.id;
							parameters["trn_team_id"] = mTeam.trn_team_id;
							// The server expects the one-based deck number.
							parameters["deck_no"] = mDeckIdx + 1;

                            Api.Request("photon/start", parameters, result =>
							{
								DataBase data = new DataBase(result);
								if (data.getBool("ready"))
								{
									//クエストの開始
									if (null != mStampSelect)
									{
										mStampSelect.Cancel(true);
										mStampSelect = null;
									}
                                    FoxManager.SendEvent(FoxManager.eFoxEvent.MultiGamePlay);
                                    // The quest start data also carries the items currently in the
                                    // selector.
                                    Global.quest_start = new Api_quest_start(result, itemSelect.dataList);
									Global.team_data = mTeam;
									StartCoroutine(GotoBattle());
								}
							}, TeamFailed);
							#endregion
							// Cleared right after the request, so the start request is sent only
							// once.
							mEnableUpdate = false;
						}
					}
					break;
				case Priratix.TeamStatus.End:
					// TeamExpelled runs when the alert's OK is pressed; Update pauses while the
					// alert is up.
					PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), Global.GetText("PopUp_Multi_End"), TeamExpelled);
					break;
				case Priratix.TeamStatus.Disbanded:
					PopupAlert.CreateOk(Global.GetText("PopUp_Warning"), Global.GetText("PopUp_Multi_Expelled"), TeamExpelled);
					break;
			}
		}
		else
		{
			// Without a room, the ready button is hidden.
			readyButton.gameObject.SetActive(false);
		}
	}

	IEnumerator SetTeamMember(PhotonPlayer[] playerList)
	{
		// Waits a frame first: a run that finished inside StartCoroutine would clear
		// mMemberCoroutine before SetTeam stores it, and no refresh would start again.
		yield return null;
        // Ensures the card atlas exists before entries are looked up in it.
        atlasMgr.CreateCardAtlas("CardAtlas");

        if(atlasMgr.cardAtlas.GetAtlas("blank_card") == null)
        {
            cardName.Add("blank_card");
        }

        List<MenuMultiRoomMember.MemberData> memlist = new List<MenuMultiRoomMember.MemberData>();
        // Slots past the player count get empty data with user id 0 and ready -1; user id 0 later
        // selects the blank card.
        for (int cnt = 0; cnt < mPhoton.room.maxPlayers; cnt++)
		{
			MenuMultiRoomMember.MemberData data;
			if (cnt < playerList.Length)
			{
				ExitGames.Client.Photon.Hashtable cp = playerList[cnt].customProperties;

				// A player's name holds the numeric user id.
				data.usr_user_id = ulong.Parse(playerList[cnt].name);
				data.user_name = (string)cp[Priratix.PlayerProperties.user_name.ToString()];
				data.lv = uint.Parse((string)cp[Priratix.PlayerProperties.lv.ToString()]);
				data.deck_no = uint.Parse((string)cp[Priratix.PlayerProperties.deck_no.ToString()]);
				data.card_lv = uint.Parse((string)cp[Priratix.PlayerProperties.card_lv.ToString()]);
				data.mst_card_ids = ((string)cp[Priratix.PlayerProperties.mst_card_ids.ToString()]).ToString().Split(',').Select(c=> ulong.Parse(c)).ToArray();
				data.mst_jewel_ids = ((string)cp[Priratix.PlayerProperties.mst_jewel_ids.ToString()]).ToString().Split(',').Select(c => ulong.Parse(c)).ToArray();
				data.ready = int.Parse((string)cp[Priratix.PlayerProperties.ready.ToString()]);
				data.isMaster = playerList[cnt].isMasterClient;
				data.comment = (string)cp[Priratix.PlayerProperties.comment.ToString()];

                // Each member is drawn with the texture of its first deck card; a name is queued
                // only if it is not queued already and the atlas lacks it.
                string name = GuardiansUtil.GetTexCardName(data.mst_card_ids[0]);

                if (!cardName.Contains(name) && !(bool)atlasMgr.cardAtlas.GetAtlas(name))
                {
                    cardName.Add(name);
                }
			}
			else
			{
				data.usr_user_id = 0;
				data.user_name = string.Empty;
				data.lv = 0;
				data.deck_no = 0;
				data.card_lv = 0;
				data.mst_card_ids = null;
				data.mst_jewel_ids = null;
				data.ready = -1;
				data.isMaster = false;
				data.comment = string.Empty;
			}

        	memlist.Add(data);
        }
        
		if (cardName.Count > 0) { 
			// Waits until the queued textures are in the atlas before the slots use them.
			yield return StartCoroutine(atlasMgr.AddTexCardAtlas(cardName));
		}

		if (mPhoton.room == null) { mMemberCoroutine = null; yield break; } //プレイヤー数が減ると こっちを通ることになる

        for (int cnt = 0; cnt < mPhoton.room.maxPlayers; cnt++)
		{
            string cname;

            // Empty slots show the blank card, which is queued above when the atlas lacks it.
            if (memlist[cnt].usr_user_id == 0)
            {
                cname = "blank_card";
            }
            else
            {
                cname = GuardiansUtil.GetTexCardName(memlist[cnt].mst_card_ids[0]);
            }

			mMemberList[cnt].Initialize(memlist[cnt], atlasMgr.cardAtlas.GetAtlas(cname));
        }

		// Clearing this lets the next SetTeam start another refresh.
		mMemberCoroutine = null;
    }

	/// <summary>
	/// ロビー離脱
	/// </summary>
	void ExitConfirm(System.Action end)
	{
		// Index 1 confirms leaving and index 2 cancels; the host and non-hosts see different
		// confirmation texts.
		PopupAlert.CreateOkNg(Global.GetText("Common_Confirmation"), mPhoton.isMaster ? Global.GetText("PopUp_Multi_Leave_Confirm1") : Global.GetText("PopUp_Multi_Leave_Confirm2"), (idx) => {
			switch (idx) {
			case 1:
				menuRoot.global.questNameObj.SetActive(false);//クエスト名
                menuRoot.global.DrawCardCount(false);//カード上限表示
                mEnableUpdate = false;
				// Without an existing user, end is called directly and the room is not left.
				if (!Global.user.isExists)
				{
					if(end != null)
					{
						end();
					}
					return;
				}
				mPhoton.LeaveRoom(()=>
				{
					// After leaving, the ready flag is reset to "0" so a later room does not start
					// out ready.
					ExitGames.Client.Photon.Hashtable teamCondition = mPhoton.player.customProperties;
					teamCondition[Priratix.PlayerProperties.ready.ToString()] = "0";
					mPhoton.player.SetCustomProperties(teamCondition);
					if(end != null)
					{
						end();
					}
				});
                menuRoot.global.DrawCustomButton(false, string.Empty, string.Empty);
                menuRoot.global.DrawTitle(false, string.Empty);
                break;
            case 2:
                //ロボリコデッキ番号
                menuRoot.global.DrawDeckNo((int)menuRoot.global.mypage.user_data.deck_no);
                break;
            default:
				break;
			}
		});
	}

	/// <summary>
	/// チーム編成失敗
	/// </summary>
	IEnumerator TeamFailed()
	{
		// Wraps TeamExpelled as a coroutine so it can serve as an API failure callback.
		TeamExpelled();
		yield break;
	}
	/// <summary>
	/// The unused idx parameter lets this serve as a PopupAlert callback. It stops the loop, clears
	/// the ready flag and leaves the room if in one, then pops the menu.
	/// </summary>
	void TeamExpelled(int idx=0)
	{
        menuRoot.global.DrawCustomButton(false, string.Empty, string.Empty);
        menuRoot.global.questNameObj.SetActive(false);//クエスト名
        menuRoot.global.DrawCardCount(false);//カード上限表示
        menuRoot.global.DrawTitle(false, string.Empty);
        mEnableUpdate = false;
		ExitGames.Client.Photon.Hashtable teamCondition = mPhoton.player.customProperties;
		teamCondition[Priratix.PlayerProperties.ready.ToString()] = "0";
		mPhoton.player.SetCustomProperties(teamCondition);
		//退室
		if (mPhoton.inRoom)
		{
			mPhoton.LeaveRoom(()=>
			{
				menuRoot.PopMenu();
                
            });
		}
		else
		{
			menuRoot.PopMenu();
        }
    }

	IEnumerator GotoBattle()
	{
		// Waits for the one-second black fade before setting the battle globals and loading the
		// scene.
		float time = 1.0f;
		mEnableUpdate = false;
		Fade.Out(time, Color.black);
		menuRoot.Exit(time);
        menuRoot.global.questNameObj.SetActive(false);//クエスト名
        menuRoot.global.DrawCardCount(false);//カード上限表示
        while (Fade.isFade) { yield return null; }

		Global.quest_name = mTeam.mstQuest.quest_name;
		Global.quest_world_type = (byte)mTeam.mstWorld.world_type_cd;
        save_type = (byte)mTeam.mstWorld.world_type_cd;
        // Only the host of a normal multi world records the quest and stage it started.
        if (mPhoton.isMaster && mTeam.mstWorld.world_type_cd == WorldTypeCd.MultiNormal)
        {
            save_quest_id = mTeam.mst_quest_id;
            save_stage_id = mTeam.mst_stage_id;
            SaveData(SAVE_QUEST);
        }

		// autoDisconnect is turned off before the Battle scene loads.
		mPhoton.autoDisconnect = false;
		App.LoadLevel("Battle");
	}
	public void SetStamp(string name, string stamp)
	{
		// name holds the sender's user id; a stamp from a user with no slot is ignored.
		ulong user_id = ulong.Parse(name);
		MenuMultiRoomMember member = mMemberList.FirstOrDefault((m) => m.memData.usr_user_id == user_id);
		if (null != member)
		{
			member.SetStamp(stamp);
		}
	}


    //-------セーブ

    public void SaveData(string fileType, bool isAsync = false ,Action<bool> callback = null)
    {
        // The file path passed in selects the record: the quest file holds two ulongs and the type
        // written as an int, and the item file holds one comma-joined string.
        FileManager.WriteBinary(fileType, (IFileWriter bw) =>
        {
            if(fileType == SAVE_QUEST)
            {
                bw.Write(save_quest_id);
                bw.Write(save_stage_id);
                bw.Write((int)save_type);
            }
            else if (fileType == SAVE_ITEM)
            {
                //文字列にする
                bw.Write(String.Join(",", save_item_id.ToArray()));
            }
        }, (error) =>
        {
            // The error handler runs only when a callback was given, and then reports false.
            if (callback != null)
            {
                menuRoot.global.questNameObj.SetActive(false);//クエスト名
                menuRoot.global.DrawCardCount(false);//カード上限表示
                callback(false);
            }
        }, () =>
        {
            if (callback != null)
            {
                callback(true);
            }
        }, isAsync);
    }

    public void Load(string fileType, bool isAsync = false, Action<bool> callback = null)
    {
        // A missing file is filled with defaults from Reset and written synchronously.
        if (!FileManager.IsFileExists(fileType))
        {
            Reset(fileType);
            SaveData(fileType, false, callback);
            return;
        }

        FileManager.ReadBinary(fileType, (IFileReader br) =>
        {
            if (fileType == SAVE_QUEST)
            {
                save_quest_id = br.ReadUInt64();
                save_stage_id = br.ReadUInt64();
                save_type = br.ReadByte();
            }
            else if (fileType == SAVE_ITEM)
            {
                save_item_id = new List<string>();
                var str = br.ReadString(); 
                // Splits off exactly five values. With fewer than four commas the last value
                // repeats, so "12,7" gives 12, 7, 7, 7, 7.
                for (int cnt = 0; cnt < 5 ; cnt++)//5個 決め打ち
                {
                    if (str.IndexOf(',') == -1)
                    {
                        save_item_id.Add(str);
                    }
                    else
                    {
                        save_item_id.Add(str.Substring(0, str.IndexOf(',')));
                        str = str.Remove(0, str.IndexOf(',') + 1);
                    }
                }
            }
        }, (error) =>
        {
            if (callback != null)
            {
                menuRoot.global.questNameObj.SetActive(false);//クエスト名
                menuRoot.global.DrawCardCount(false);//カード上限表示
                callback(false);
            }
            // A failed read leaves defaults in place of partly read values.
            Reset(fileType);
        }, () =>
        {
            if (callback != null)
            {
                callback(true);
            }
        }, isAsync);
    }

    void Reset(string fileType)
    {
        if (fileType == SAVE_QUEST)
        {
            // Zero ids mean no quest has been saved.
            save_quest_id = 0;
            save_stage_id = 0;
            save_type = 0;
        }
        else if (fileType == SAVE_ITEM)
        {
            // Five "0" entries mean five empty item slots, matching the fixed count that InitItem
            // and Load expect.
            save_item_id = new List<string>();
            for(int i = 0; i < 5; i++)
            {
                save_item_id.Add("0");
            }
        }
    }
}
