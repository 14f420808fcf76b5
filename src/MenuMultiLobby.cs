/*
 * Lobby screen that lists joinable multiplayer team rooms. Start resets Photon and fetches teams
 * through photon/search. It then builds a card atlas from each team's leader card and fills a
 * MenuList with one item per team. OnEnable, the update button and the search popup repeat the
 * same fetch with the current world and keyword. Joining goes through Photon and then loads the
 * room menu. When the player holds more cards than the box allows, a popup offers to expand the
 * box or go to the guardian list instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuMultiLobby : MenuBehaviour
{
    [SerializeField]
    private MenuList menuList = null;
    [SerializeField]
    private MenuMultiLobbyItem itemObj = null;
    [SerializeField]
    private GameObject popPrefab = default(GameObject);
    [SerializeField]
    private Transform topPoint = null, buttomPoint = null;
    [SerializeField]
    private UILabel nonRoomLabel = default(UILabel);

    /// <summary>
    /// Holds the latest search result. It is replaced on every fetch and is empty when no user
    /// exists.
    /// </summary>
    private List<Data_team> mTeamList;

    /// <summary>
    /// This is set only once Start has finished. OnEnable therefore skips the fetch on first
    /// activation, which Start already performs.
    /// </summary>
    private bool mIsStart;

    private CardAtlas atlas;

    /// <summary>
    /// The keyword and world id are sent with every fetch. Start resets them to empty and 0, and
    /// OnSetPass changes them.
    /// </summary>
    private string keyword;
    private int world_id;

    private void Awake()
    {
        base.Awake();
        this.mIsStart = false;
    }

    /// 開始
    private IEnumerator Start()
    {
        this.keyword = string.Empty;
        this.world_id = 0;

        MenuPhoton.Instance.Reset();

        // The menu root is locked while the first list is fetched and built.
        this.menuRoot.Lock();

        // Start waits for the whole fetch, atlas build and list build, with the loading indicator
        // on, before pushing the menu.
        yield return StartCoroutine(this.UpdateTeamList(true));

        base.Start();
        this.menuRoot.PushMenu(this, null, true);
        this.mIsStart = true;
        // The storage popup appears once the menu is pushed, only when the card count is above
        // max_card. Equal counts pass.
        if (this.menuRoot.@global.mypage.user_data.max_card < this.menuRoot.@global.mypage.card_list.Count)
            Streage();

    }

    private void OnDestroy()
    {
        if (this.atlas != null)
        {
            this.atlas.Destroy();
            this.atlas = null;
        }
    }

    // アクティブになった
    private void OnEnable()
    {
        if (this.mIsStart)
        {
            StartCoroutine(this.UpdateTeamList(false));
        }
    }

    public override void OnBack()
    {
    }

    /// チーム募集情報の更新
    public void OnUpdateClicked()
    {
        SoundManager.PlaySE(5);
        StartCoroutine(this.UpdateTeamList(false));
    }

    // ルームへの参加
    public void OnTeamClicked(Data_team team)
    {
        // The check request is sent without waiting for its reply, so the storage test below uses
        // the data already held.
        DownloadCheck();

        if (this.menuRoot.@global.mypage.user_data.max_card < this.menuRoot.@global.mypage.card_list.Count)
        {
            Streage();
            return;
        }

        var photon = MenuPhoton.Instance;
        photon.JoinRoom(team.trn_team_id, (joined) =>
        {
            if (joined)
            {
                var param = new Hashtable();
                param["data_team"] = team;
                // The team data is always passed to the room. A password is added only when a
                // keyword search is active.
                if (!string.IsNullOrEmpty(this.keyword))
                {
                    param["room_pass"] = this.keyword;
                }
                this.menuRoot.LoadMenu("MenuMultiRoom", param);
            }
        });
    }

    private void InitTeam()
    {
        // The empty-room label shows only when the fetch found no teams.
        this.nonRoomLabel.gameObject.SetActive(this.mTeamList.Count <= 0);
        // The same anchors serve as the bar anchors. Each item receives its team by row index and
        // the shared atlas, so CreateAtlas must finish before InitTeam runs.
        this.menuList.Initialize(this, this.topPoint, this.buttomPoint, this.itemObj, this.mTeamList.Count,
            (item, cnt) =>
            {
                item.Initialize(this, this.mTeamList[cnt], this.atlas);
            }, this.topPoint, this.buttomPoint);
    }

    /// Room一覧の在庫確認
    private IEnumerator UpdateTeamList(bool indicator, System.Action<bool> callback = null)
    {
        var user = Global.user;
        bool isend = false;
        if (user.isExists)
        {
            var hash = new Hashtable();
            hash["usr_user_id"] = Global.user.id;
            hash["mst_world_id"] = this.world_id;
            // The stage id is always 0. The world id comes from the last search type.
            hash["mst_stage_id"] = 0;
            hash["lv"] = this.menuRoot.@global.mypage.user_data.lv;
            hash["keyword"] = this.keyword;
            Api.Request("photon/search", hash, result =>
            {
                var w = new DataBase(result);
                this.mTeamList = w.CreateList<Data_team>("team_data_list");

                if (callback != null)
                {
                    // Only searches pass a callback. When a search finds nothing, the keyword is
                    // cleared so later refreshes fetch without it.
                    bool isFind = this.mTeamList.Count > 0;
                    callback(isFind);
                    if (!isFind)
                    {
                        this.keyword = string.Empty;
                    }
                }

                isend = true;
            }, null, null, indicator);
        }
        else
        {
            this.mTeamList = new List<Data_team>();
            isend = true;
        }
        while (!isend) yield return null;
        // The coroutine above polls once per frame until the request handler sets isend. It then
        // builds the atlas, started by name, before rebuilding the list.
        yield return StartCoroutine("CreateAtlas");

        InitTeam();
    }


    /// 表示するチームの確認
    public IEnumerator CreateAtlas()
    {
        // Any previous atlas is released first, so each fetch leaves a single atlas.
        if (this.atlas != null)
        {
            this.atlas.Destroy();
            this.atlas = null;
        }

        var cardName = new List<string>();
        foreach (var team in this.mTeamList)
        {
            var card = team.profile_data.card_data;
            var cname = GuardiansUtil.GetTexCardName(card.mst_card_id);

            // Texture names are de-duplicated, so two teams led by the same card load one texture.
            if (!cardName.Contains(cname))
            {
                cardName.Add(cname);                
            }
        }

        if (cardName != null)
        {
            // A new atlas is created even when no team was found, in which case the name list is
            // empty.
            this.atlas = new CardAtlas("CardAtlas", 123, 154);

            yield return StartCoroutine(this.atlas.AddTexture(cardName));
        }
    }

    /// ルーム検索UI表示
    public void OnSearch()
    {
        SoundManager.PlaySE(5);
        var title = Global.GetText("PopUp_InputRoomWord");
        var pop = GameObject.Instantiate(this.popPrefab) as GameObject;

        // The popup is attached under the global object rather than this menu, and it reports back
        // through OnSetPass.
        Util.Attach(menuRoot.@global.transform, pop.transform);
        pop.SetActive(true);
        pop.GetComponent<MenuQuestPassPop>().InitPop(title, MenuQuestPassPop.ePoptype.Serch, this.OnSetPass);
    }

    /// ルーム検索コールバック
    public void OnSetPass(string pass, int type, System.Action<bool> callback)
    {
        this.world_id = 0;
        var world = this.menuRoot.@global.mypage.world_list;
        // Type 1 picks the world of type MultiNormal and type 2 the one of type MultiEvent. First
        // throws InvalidOperationException if no such world exists. Any other type searches with
        // world id 0.
        switch (type)
        {
            case 1: //通常
                this.world_id = (int)world.First(n => n.world_type_cd == WorldTypeCd.MultiNormal).mst_world_id;
                break;
            case 2: //イベント
                this.world_id = (int)world.First(n => n.world_type_cd == WorldTypeCd.MultiEvent).mst_world_id;
                break;
            default:
                this.world_id = 0;
                break;
        }
        this.keyword = pass;
        // The popup's callback is passed on to UpdateTeamList, which tells it whether any team
        // matched.
        StartCoroutine(this.UpdateTeamList(false, callback));
    }

    //ダウンロードフラグのチェック
    public void DownloadCheck()
    {
        Hashtable hash = new Hashtable();
        hash["usr_user_id"] = Global.user.id;
        // The reply is ignored.
        Api.Request("mypage/check", hash, (obj) =>{}, null, null);
    }

    // ストレージオーバー
    private void Streage()
    {
        // ストレージあふれてますポップアップ
        var sb = new System.Text.StringBuilder();
        sb.Append(UtilText.GetText("Guardian_PossessionOver", "ガーディアンの所持数が\nガーディアンBOXの上限を超えています。\nガーディアンBOXを拡張するか\nガーディアンを整理してください。\n\n"));
        string text = UtilText.GetText("Guardian_Possession", "ガーディアンBOX  {0}\n所持数　　　　 [ff0000]{1}[-]");
        // The message is the over-limit notice followed by the box capacity and the current card
        // count, with the count coloured red.
        sb.Append(string.Format(text, this.menuRoot.@global.mypage.user_data.max_card, this.menuRoot.@global.mypage.card_list.Count));

        // Button 1 opens the expansion confirmation and button 2 goes to the guardian list. Any
        // other result does nothing.
        PopupAlert.CreateOkNg(UtilText.GetText("PopUp_Warning", "注意"), sb.ToString(), idx =>
        {
            switch (idx)
            {
                case 1: // 拡張するポップ
                    string message = string.Format(Global.GetText("Shop_Possession_Extension"), this.menuRoot.@global.mypage.user_data.max_card.ToString());
                    PopupAlert.CreateOkNg(UtilText.GetText("Common_Storage", "ガーディアンBOX拡張"), message, (index)=>
                    {
                        switch (index)
                        {
                            case 1: //APIで5増やす、
                                var param = new Hashtable();
                                param["usr_user_id"] = Global.user.id;
                                Api.Request("user/addMaxCard", param, obj =>
                                {
                                    var data = new DataBase(obj);
                                    // The mypage user data is updated and pushed to the global
                                    // state before max_card is read for the completion message.
                                    this.menuRoot.@global.mypage.UpdateData(data, Api_mypage.eUpdateType.User_data);
                                    this.menuRoot.@global.updateMypage(this.menuRoot.@global.mypage);

                                    var max_num = this.menuRoot.@global.mypage.user_data.max_card;
                                    // The earlier capacity shown is the new max_card minus 5. A
                                    // new max of 105 is shown as 100 to 105.
                                    string text_comp = string.Format(Global.GetText("Shop_Possession_Extension_Completion"),(max_num-5).ToString(), max_num.ToString());
                                    PopupAlert.CreateOk(UtilText.GetText("Common_Storage", "ガーディアンBOX拡張"), text_comp , null);
                                }, null, null);
                                break;
                            case 2:
                                break;
                        }
                    });
                    break;
                case 2: // 整理するポップ （ガーディアンリストへ遷移）
                    this.menuRoot.@global.changeBackObj(false);
                    this.menuRoot.LoadMenu("MenuGuardianMenuList", null);
                    break;
            }

        }, UtilText.GetText("Common_Extension", "拡張"), UtilText.GetText("Common_Reduction", "整理"));
    
    }

}
