/*
 * Runs the stage-select screen, which lists the stages of one world and, for the normal
 * single-player world, lights up its map markers and places the small character on the newest one.
 * Start waits for the mypage data, reads the saved quest file, registers the menu and starts
 * InitStage. InitStage decides between event and story mode, picks the world, filters and reverses
 * the stage list, and fills the scrolling list. Stage taps go to OnStageClicked, which stores the
 * chosen stage id in the quest file and opens the quest menu. The event, story and ordeal buttons
 * reload this same menu with a new world and a reset flag.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hashtable = System.Collections.Hashtable;
using System;

public class MenuStage : MenuBehaviour
{
    // Menu staff
    [SerializeField] UILabel worldName;
    [SerializeField] Transform stageMap;
    [SerializeField] Transform stageTop;
    [SerializeField] Transform stageBottom;
    [SerializeField] MenuList menuList;
    [SerializeField] MenuStageItem itemObj;
    [SerializeField] UITexture textureMap;
    [SerializeField] GameObject eventButton;
    [SerializeField] GameObject storyButton;
    [SerializeField] GameObject ordealButton;
    [SerializeField] GameObject[] stageObj;
    [SerializeField] UISprite[] stageMarkerSprite;
    [SerializeField] GameObject areaNameObj;
    [SerializeField] GameObject cloudObj;
    [SerializeField] GameObject cycloneObj;
    [SerializeField] UILabel noEventText;
    [SerializeField, Header("---ちびキャラSprite")] GameObject sdChara;
    [Header("---ちびキャラ、エフェクト配置用Panel"), SerializeField] UIPanel panelCenter;
    /// <summary>
    /// World being shown; set in InitStage and read by CharaConf, OnStageClicked and the button
    /// handlers.
    /// </summary>
    Data_world mWorld;
    WorldTypeCd mWorldTypeCd;
    /// <summary>
    /// Only created in InitStage in event mode; OnStageClicked reuses it to check event times
    /// again.
    /// </summary>
    UtilGetTime check;
    int nowWorld;
    /// <summary>
    /// Stays false until the first OnEnable, so that call does not repeat the Load and CharaConf
    /// that Start and InitStage already do.
    /// </summary>
    bool firstFlag = false;

    /// <summary>
    /// Key of the loaded world texture; zero means nothing is held, so OnDestroy unloads only a
    /// real key.
    /// </summary>
    ulong mWorldTexKey = 0ul;

    bool isTutorial;
    /*------------クエストに入った時に、次はどのクエストを始めるか記録しておくための変数------------*/
    string SAVE_QUEST;
    /// <summary>
    /// Only set by Load here; SaveQuest writes it back unchanged next to the stage id.
    /// </summary>
    ulong save_quest_id = 0;	// 選択したクエストID
    ulong save_stage_id = 0;
    /*------------ここまで------------*/
    void Awake()
    {
        base.Awake();
        // Full path of the small binary file that SaveQuest writes and Load and Reset read or
        // delete.
        SAVE_QUEST = Path.Combine(Util.GetDocumentPath(), "quest");
    }
    IEnumerator Start()
    {
        base.Start();
        // The steps below read menuRoot.global.mypage, so the coroutine yields one frame at a time
        // until it is set.
        while (menuRoot.global.mypage == null) { yield return null; }
        Load();
		
		object rs = menuRoot.LastData("reset");

        // The reset entry is true when ClickEvent, ClickStory or ClickOrdeal reloaded this menu;
        // back then goes through BackMenu to the my page menu.
        if (null != rs && (bool)rs)
        {
            insMenuCallback = BackMenu;
            menuRoot.ResetAndPushMenu(this);
        }
        else
        {
            menuRoot.PushMenu(this);
        }
		
        TutorialCheck();
        StartCoroutine(InitStage());
        menuRoot.global.SetBackButton(true);
        noEventText.enabled = false;

    }
    void Update()
    {
    }
    void OnDestroy()
    {
        if (mWorldTexKey != 0ul)
        {
            ResourcesLoad.Unload(mWorldTexKey);
            mWorldTexKey = 0ul;
        }
    }
    void OnEnable()
    {
        // Runs only on re-enables in the normal world, reloading the saved ids and redrawing the
        // markers.
        if (firstFlag && mWorldTypeCd == WorldTypeCd.SingleNormal)
        {
            Load();
            CharaConf();
        }
        firstFlag = true;
        // tapjoyの結果メッセージの処理
        object finishurl = menuRoot.LastData("event_result_url");
        // When the previous menu left an event result URL, a web view is created and that URL is
        // loaded into it.
        if (finishurl != null)
        {
            string _url = "";
            SingletonMonoBehaviour<WebviewManager>.Instance.Create(_url);
            SingletonMonoBehaviour<WebviewManager>.Instance.DirectLoadUrl((string)finishurl);
        }
    }
    IEnumerator InitStage()
    {
        // If the player holds more cards than max_card, the storage popup opens; the list is still
        // built after it.
        if (menuRoot.global.mypage.user_data.max_card < menuRoot.global.mypage.card_list.Count)
        {
            Streage();
        }
        yield return null;
        // Every marker and map decoration is hidden first; CharaConf turns them on again only for
        // the normal world.
        foreach (GameObject obj in stageObj)
        {
            obj.SetActive(false);
        }
        sdChara.SetActive(false);
        areaNameObj.SetActive(false);
        cloudObj.SetActive(false);
        cycloneObj.SetActive(false);


        bool eventFlag = false;
        noEventText.text = "現在開催されている\nイベントはありません";
        object flag = menuRoot.LastData("event_flag");

        // A flag passed by the previous menu wins; otherwise the global flag is used, and it is
        // cleared right after so it applies to one visit only.
        if (flag != null)
        {
            eventFlag = (bool)flag;
        }
        else
        {
            eventFlag = Global.isQuestEventFlag;
        }
        Global.isQuestEventFlag = false;

        // In event mode the event button is disabled and the story button enabled; outside it the
        // reverse holds.
        eventButton.GetComponent<UIButton>().isEnabled = !eventFlag;
        storyButton.GetComponent<UIButton>().isEnabled = eventFlag;
        ordealButton.SetActive(false);

        object world = menuRoot.LastData("data_world");
        if (world != null)
        {
            mWorld = world as Data_world;
        }
        else if (!eventFlag)
        {
            // Single throws unless exactly one world of that type is in world_list.
            mWorld = menuRoot.global.mypage.world_list.Single(w => w.world_type_cd == WorldTypeCd.SingleNormal);
        }
        else
        {
            mWorld = menuRoot.global.mypage.world_list.Single(w => w.world_type_cd == WorldTypeCd.SingleEvent);
        }
        // ワールド情報の設定
        #region worldName conf
        worldName.text = mWorld.mst.world_name;
        // The texture loads in a coroutine; the callback keeps the key so OnDestroy can unload it.
        StartCoroutine(ResourcesLoad.LoadBGTexture(GuardiansUtil.GetTexWorldName(mWorld), (key, tex2D) => {
            mWorldTexKey = key;
            textureMap.mainTexture = tex2D;
        }));
        if (mWorld.world_type_cd != WorldTypeCd.SingleNormal)
        {
            // Non-normal worlds show the map texture from 0.3 upward in the UV space.
            textureMap.uvRect = new Rect(0f, 0.3f, 1f, 1f);
        }
        #endregion
        mWorldTypeCd = mWorld.world_type_cd;
        CharaConf();

        List<Data_stage> slist = new List<Data_stage>();
        // In event mode only stages whose week codes, dates and hours pass EventStageCheck are
        // kept; stages without mst are skipped.
        if (eventFlag)
        {
            check = new UtilGetTime();
            // 取り出すDataStageリストの設定
            foreach (Data_stage stage in mWorld.stage_list.ToList())
            {
                if (stage.mst == null) { continue; }
                if (check.EventStageCheck(stage.mst.week_cds, stage.mst.start_date, stage.mst.end_date, stage.mst.hours))
                {
                    slist.Add(stage);
                }
            }
        }
        else
        {
            slist = mWorld.stage_list.ToList();
        }

        List<Data_stage> revStage = new List<Data_stage>();
        // The list is reversed, so stages A, B, C are shown as C, B, A with the last stage on top.
        for (int i = slist.Count - 1; 0 <= i; i--)
        {
            revStage.Add(slist[i]);
        }

        // 取り出すステージのデータリストが0だった時
        if (revStage.Count == 0)
        {
            noEventText.enabled = true;
        }

        // The item callback maps list index cnt to revStage[cnt], so each MenuStageItem gets one
        // stage in reversed order.
        menuList.Initialize(this, stageTop, stageBottom, itemObj, revStage != null ? revStage.Count : 0, (MenuStageItem item, int cnt) =>
        {
            item.Initialize(this, revStage[cnt]);
        }, null, menuRoot.global.pointBottom2);
        // リストアイテムを動かす
        float delay = 0;
        // Items slide in from the right with staggered starts: 0, 0.05, 0.10 seconds and so on.
        foreach (MenuListItem item in menuList.list)
        {
            UtilMove.enter(item.gameObject, UtilMove.SIDE.RIGHT, 0.5f, delay);
            delay += 0.05f;
        }
    }

    // ちびキャラの配置
    void CharaConf()
    {
        // ノーマルワールドの時にのみちびキャラの設置を行う
        if (mWorldTypeCd != WorldTypeCd.SingleNormal) { return; }

        // The last quest of the last stage gives the newest marker; marker ids are 1-based, so id
        // N uses stageObj[N - 1].
        Data_quest lastQuest = mWorld.stage_list.Last().quest_list.Last();
		int lastID = (int)lastQuest.mst.map_marker_id;

        // Each quest's marker is shown, and all but the newest are tinted gray. For example, with
        // quests on markers 1 to 5, markers 1 to 4 turn gray and 5 keeps its color.
        foreach (Data_stage tmpStage in mWorld.stage_list)
        {
            foreach (Data_quest tmpQ in tmpStage.quest_list)
            {
                int Id = (int)tmpQ.mst.map_marker_id;
                stageObj[Id - 1].SetActive(true);
                if (Id != lastID)
                {
                    stageMarkerSprite[Id - 1].color = Color.gray;
                }
            }
        }
        areaNameObj.SetActive(true);
        cloudObj.SetActive(true);
        cycloneObj.SetActive(true);
        // ちびキャラのPositionを設定する (最後のクエストに設定する)
        sdChara.SetActive(true);
        // The character takes the local position of the newest marker.
        sdChara.transform.localPosition = stageObj[lastID - 1].transform.localPosition;

        if (sdChara.activeSelf == false)
        {
            sdChara.SetActive(true);
            sdChara.transform.localPosition = stageObj[mWorld.stage_list.Count() - 1].transform.localPosition;
        }
    }
    void TutorialCheck()
    {
        // Stage tap handlers check isTutorial, which is set here when the tutorial is at quest
        // selection.
        if (MenuTutorial.isNowQuestSellect())
        {
            isTutorial = true;
            SingletonMonoBehaviour<MenuTutorial>.Instance.QuestSellect();
        }
        //メニューにきたらチュートリアル終了処理をする
        else if (TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.FirstTutorialEnd))
        {
            SingletonMonoBehaviour<MenuTutorial>.Instance.StartCoroutine(SingletonMonoBehaviour<MenuTutorial>.Instance.FinishTutorial());
        }
    }

    public void OnStageClicked(Data_stage data)
    {
		// Plays sound effect 6, the same one the event, story and ordeal buttons use.
		SoundManager.PlaySE(6u);

        if (isTutorial)
        {
            SingletonMonoBehaviour<MenuTutorial>.Instance.ActiveMarker(false);
        }

        //女神のガーディアン対応
        if (menuRoot.global.mypage.user_data.max_card < menuRoot.global.mypage.card_list.Count)
        {
            Streage();
            return;
        }
        // イベントステージのみ現在のプレイ時、開催期間内かを調べる
        switch (mWorldTypeCd)
        {
            case WorldTypeCd.SingleEvent:
            case WorldTypeCd.MultiEvent:
                // Event time is checked again at tap time, because it may have ended since the
                // list was built; if it has, OK takes the player back to my page with a reset.
                if (!check.EventStageCheck(data.mst.week_cds, data.mst.start_date, data.mst.end_date, data.mst.hours))
                {
                    // イベント機能時間外のクエストはプレイできない
                    string txt = Global.GetText("PopUp_Event_Time_Check");
                    PopupAlert.CreateOk("PopUp_Warning", txt, (a) =>
                    {
                        Hashtable table = new Hashtable();
                        table["reset"] = true;
                        menuRoot.LoadMenu("MenuMypage", table);
                    });
                    return;
                }
                break;
            case WorldTypeCd.SingleNormal:

                // In both normal world types the chosen stage id is written synchronously to the
                // quest file before the quest menu opens.
                save_stage_id = data.mst_stage_id;
                SaveQuest();

                break;

            case WorldTypeCd.MultiNormal:

                save_stage_id = data.mst_stage_id;
                SaveQuest();

                break;

            default:
                break;
        }
        Hashtable table2 = new Hashtable();
        table2["data_stage"] = data;
        table2["data_world"] = mWorld;

        // The menu is locked before the quest menu loads, which stops further taps during the
        // change.
        menuRoot.Lock();
        menuRoot.LoadMenu("MenuQuest", table2);
    }
    public override void OnBack()
    {
        base.OnBack();
        menuList.resetItemPos();
    }

    public void ClickEvent()
    {
		
		SoundManager.PlaySE(6u);

        if (isTutorial) { return; }

        Hashtable table = new Hashtable();
        // The current normal world type picks the event world to open; SingleOrDefault stores null
        // when none exists.
        if (mWorldTypeCd == WorldTypeCd.SingleNormal)
        {
            table["data_world"] = menuRoot.global.mypage.world_list.SingleOrDefault(w => w.world_type_cd == WorldTypeCd.SingleEvent);
        }
        else if (mWorldTypeCd == WorldTypeCd.MultiNormal)
        {
            table["data_world"] = menuRoot.global.mypage.world_list.SingleOrDefault(w => w.world_type_cd == WorldTypeCd.MultiEvent);
        }
        table["event_flag"] = true;
        table["reset"] = true;
        menuRoot.LoadMenu("MenuStage", table);
    }
    public void ClickStory()
    {
		
		SoundManager.PlaySE(6u);

        if (isTutorial) { return; }
        Hashtable table = new Hashtable();
        if (mWorldTypeCd == WorldTypeCd.SingleEvent)
        {
            table["data_world"] = menuRoot.global.mypage.world_list.SingleOrDefault(w => w.world_type_cd == WorldTypeCd.SingleNormal);
        }
        else if (mWorldTypeCd == WorldTypeCd.MultiEvent)
        {
            table["data_world"] = menuRoot.global.mypage.world_list.SingleOrDefault(w => w.world_type_cd == WorldTypeCd.MultiNormal);
        }
        table["event_flag"] = false;
        table["reset"] = true;
        menuRoot.LoadMenu("MenuStage", table);
    }

    public void ClickOrdeal()
    {
		
		SoundManager.PlaySE(6u);

        if (isTutorial) { return; }
        Hashtable table = new Hashtable();
        if (mWorldTypeCd == WorldTypeCd.SingleNormal)
        {
            table["data_world"] = menuRoot.global.mypage.world_list.SingleOrDefault(w => w.world_type_cd == WorldTypeCd.SingleEvent);
        }
        else if (mWorldTypeCd == WorldTypeCd.MultiNormal)
        {
            table["data_world"] = menuRoot.global.mypage.world_list.SingleOrDefault(w => w.world_type_cd == WorldTypeCd.MultiEvent);
        }
        table["event_flag"] = true;
        table["reset"] = true;
        menuRoot.LoadMenu("MenuStage", table);
    }
    /// <summary>
    /// Runs as insMenuCallback after a reset push; it loads my page, then disconnects and passes
    /// end along.
    /// </summary>
    public void BackMenu(System.Action end)
    {
        Hashtable table = new Hashtable();
        table["reset"] = true;
        menuRoot.LoadMenu("MenuMypage", table);
        // フレンドマルチ終了でマルチから移ってきた時にネットワークをきる処理
        Disconnect(end);
    }
    /// <summary>
    /// フレンドマルチ終了にマルチに移った後ネットワークを切る処理
    /// </summary>
    void Disconnect(System.Action end)
    {
        // When there is no MenuPhoton instance, end is called directly, so the caller's
        // continuation runs in both cases.
        if (null != MenuPhoton.Instance)
        {
            MenuPhoton.Instance.Disconnect(end);
        }
        else
        {
            end();
        }
    }

    void Streage()
    {
        string txt = Global.GetText("Guardian_PossessionOver");
        // The warning text gets the capacity and the current card count added to it.
        txt += string.Format(Global.GetText("Guardian_Possession"), menuRoot.global.mypage.user_data.max_card.ToString(), menuRoot.global.mypage.card_list.Count.ToString());
        PopupAlert.CreateOkNg(Global.GetText("PopUp_Warning"),
            txt, (idx) =>
            {
                // Button 1 (extend) opens a second confirmation, button 2 (reduce) goes to the
                // guardian list menu, and any other value does nothing.
                switch (idx)
                {
                    case 1:
                        // 拡張へ
                        string exp_txt = string.Format(Global.GetText("Shop_Possession_Extension"), menuRoot.global.mypage.user_data.max_card.ToString());
                        PopupAlert.CreateOkNg(UtilText.GetText("Common_Storage", "ガーディアンBOX拡張"),
                            exp_txt, (index) =>
                            {
                                switch (index)
                                {
                                    case 1:
                                        // ガーディアンBOX拡張
                                        Hashtable table = new Hashtable();
                                        table["usr_user_id"] = Global.user.id;
                                        // After the server call, the returned user data replaces
                                        // the cached mypage user data and the global mypage is
                                        // refreshed.
                                        Api.Request("user/addMaxCard", table, (obj) =>
                                        {
                                            DataBase data = new DataBase(obj);
											
                                            menuRoot.global.mypage.UpdateData(data, Api_mypage.eUpdateType.User_data);
                                            menuRoot.global.updateMypage(menuRoot.global.mypage);

                                            uint value = menuRoot.global.mypage.user_data.max_card;
                                            // The completion text shows max_card minus 5 and
                                            // max_card; a new max_card of 105 shows 100 and 105.
                                            string txt2 = string.Format(Global.GetText("Shop_Possession_Extension_Completion"), (value - 5).ToString(), value.ToString());
                                            
                                            PopupAlert.CreateOk(UtilText.GetText("Common_Storage", "ガーディアンBOX拡張"), txt2);
                                        });
                                        break;
                                    case 2:
                                        break;
                                    default:
                                        break;
                                }
                            }
                        );
                        break;
                    case 2:
                        // 整理へ
                        menuRoot.global.changeBackObj(false);
                        menuRoot.LoadMenu("MenuGuardianMenuList");
                        break;
                    default:
                        break;
                }
            },
            UtilText.GetText("Common_Extension", "拡張"),
            UtilText.GetText("Common_Reduction", "整理")
        );
    }

    public void SaveQuest(bool isAsync = false, System.Action<bool> callback = null)
    {
        // The file layout is two UInt64 values, quest id then stage id, plus a reserved Int32 that
        // Load does not read.
        FileManager.WriteBinary(SAVE_QUEST, (bw) =>
        {
            bw.Write(save_quest_id);
            bw.Write(save_stage_id);
            bw.Write((int)0); // reserve.
        },
        (error) =>
        {
            if (callback != null)
            {
                callback(false);
            }
        },
        () =>
        {
            if (callback != null)
            {
                callback(true);
            }
        },
        isAsync);
    }

    /// <summary>
    /// A missing file is treated as empty: the ids are zeroed and a fresh file is written, and
    /// callback gets the write's result.
    /// </summary>
    public void Load(bool isAsync = false, System.Action<bool> callback = null)
    {
        //読み込む
        if (!FileManager.IsFileExists(SAVE_QUEST))
        {
            Reset();
            SaveQuest(false, callback);
            return;
        }
        FileManager.ReadBinary(SAVE_QUEST, (br) =>
        {
            save_quest_id = br.ReadUInt64();
            save_stage_id = br.ReadUInt64();
        },
        (error) =>
        {
            if (callback != null)
            {
                callback(false);
            }
            Reset();
        },
        () =>
        {
            if (callback != null)
            {
                callback(true);
            }
        },
        isAsync);
    }
    /// <summary>
    /// Deletes the quest file when it exists and sets both saved ids to zero.
    /// </summary>
    private void Reset()
    {
        if (FileManager.IsFileExists(SAVE_QUEST))
        {
            FileManager.DeleteFile(SAVE_QUEST);
        }
        save_quest_id = 0;
        save_stage_id = 0;
    }

}
