/*
 * Shows a scrolling list of players (the ones the user follows, the ones following the user, or
 * the results of a search) and lets the user follow or unfollow any of them. Start reads the list
 * type from menuRoot's last data, fills friendList and the header, and pushes the menu.
 * InitFriendSelect then loads card and jewel textures into atlases before the pooled list is
 * built. Each frame, while no atlas load is running, Update refreshes rows and works out which
 * textures they need, loading the difference. In search mode, scrolling near the bottom fetches
 * the next page and appends it to both friendList and the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class MenuFriendList : MenuBehaviour
{
    [SerializeField]
    [Header("---メニューリスト")]
    private PoolMenuList menuList;
    [SerializeField]
    [Header("---メニュー項目")]
    private MenuFriendListItem itemObj;
    [SerializeField]
    [Header("---フォロー確認Pop")]
    private GameObject confirmPopPrefab;
    [SerializeField]
    [Header("---リストのスクロールバー")]
    private UIScrollBar scrollBar;
    [SerializeField]
    [Header("---リストのテーブル")]
    private UITable table;

    [SerializeField]
    private Transform top, bottom;

    /// <summary>
    /// Chosen once in Start; decides how friendList is filled, whether paging runs and whether a
    /// row is removed or relabelled after a follow change.
    /// </summary>
    private eFriendListType listType;

    /// <summary>
    /// Row cnt always shows friendList[cnt], so every add or remove here must be mirrored in
    /// menuList in the same order.
    /// </summary>
    private List<Data_supporter> friendList;

    private string title;

    /// <summary>
    /// Card ids whose textures are in the card atlas now; compared with the ids the rows need to
    /// decide what to add or delete.
    /// </summary>
    private List<ulong> cardIds = new List<ulong>();
    private List<ulong> jewelIds = new List<ulong>();
    /// <summary>
    /// True while a search page request is pending, so Update cannot start a second one.
    /// </summary>
    private bool searchWaitFlag;

    private string searchPlayerName;
    private uint searchPlayerId;

    private const int MAX_CARD_ATLAS_SIZE = 30;
    private const int MAX_JEWEL_ATLAS_SIZE = 30;
    /// <summary>
    /// Page size of follow/search: a page with fewer entries means there are no more results, e.g.
    /// 12 results ends paging.
    /// </summary>
    private const int MAX_SEARCH_API_USER_NUM = 30;
    /// <summary>
    /// Starts at 0 for the page already passed in, and is incremented before each further request.
    /// </summary>
    private uint searchPage;
    private bool isSearchEnd;
    /// <summary>
    /// While true, Update neither refreshes rows nor starts another atlas update, so rows are not
    /// bound against atlases that are changing.
    /// </summary>
    private bool isAtlasLoading;
    /// <summary>
    /// Rows bound while their card or jewel texture was missing; UpdateAtlas redraws them after
    /// loading and then empties the list.
    /// </summary>
    private readonly List<MenuFriendListItem> waitAtlasUpdateItems = new List<MenuFriendListItem>();
    /// <summary>
    /// Set by the PushMenu callback; the empty-list alert waits for it before showing.
    /// </summary>
    private bool isPushEnd;

    private void Awake()
    {
        base.Awake();
    }

    private void OnDestroy()
    {
    }

    private IEnumerator Start()
    {
        listType = (eFriendListType)menuRoot.LastData("FriendListType");

        switch (listType)
        {
            case eFriendListType.FollowList:
                title = UtilText.GetText("Friend_Follow_List", "フォロー");
                friendList = menuRoot.global.mypage.profile_list.FindAll(x => x.CheckFollow());
                break;

            case eFriendListType.FollowerList:
                friendList = menuRoot.global.mypage.profile_list.FindAll(x => x.CheckFollower());
                title = UtilText.GetText("Friend_Follower_List", "フォロワー");
                break;

            case eFriendListType.SearchList:
                title = UtilText.GetText("Friend_Friend_Search", "フレンド検索");
                friendList = menuRoot.LastData("SearchList") as List<Data_supporter>;
                searchPlayerName = menuRoot.LastData("SearchName") as string;
                // The cast unboxes, so the stored SearchId must be a boxed uint.
                searchPlayerId = (uint)menuRoot.LastData("SearchId");
                // The first page came from the caller; if it is shorter than a full page, no
                // further pages are requested.
                if (friendList.Count < MAX_SEARCH_API_USER_NUM)
                {
                    isSearchEnd = true;
                }
                break;
        }

        header = title + UtilText.GetText("Kingdom_Warehouse_List", "一覧");

        base.Start();

        menuRoot.PushMenu(this, () => isPushEnd = true, false);

        yield return StartCoroutine("InitFriendSelect");
    }

    private IEnumerator InitFriendSelect()
    {
        // With nothing to show, waits for the push to finish, then shows a not-found alert whose
        // button goes back.
        if (friendList == null || friendList.Count == 0)
        {
            while (!isPushEnd) { yield return null; };
            PopupAlert.CreateOk(UtilText.GetText("Common_Not_Applicable", "該当なし"), 
                                UtilText.GetText("Friend_Not_Player", "該当するプレイヤーは存在しません。"), 
                                _index => menuRoot.global.OnBackClicked(false),
                                UtilText.GetText("PopUp_Back", string.Empty));
            yield break;
        }

        atlasMgr.CreateCardAtlas("CardAtlas");
        atlasMgr.CreateJewelAtlas("JewelAtlas");

        // Blocks Update's row refresh and atlas check until the initial textures are loaded.
        isAtlasLoading = true;

        // The card ids are cut at the first 30 distinct ones; the jewel ids are not capped.
        yield return StartCoroutine(UpdateCardAtras(InitCardAtrasList(friendList)));
        yield return StartCoroutine(UpdateJewelAtras(InitJewelAtrasList(friendList)));

        isAtlasLoading = false;

        // The list is built only after the atlases exist, so the first rows can find their
        // textures.
        InitFollowList();
        yield break;
    }

    private IEnumerator FriendSearch()
    {
        // Requests page searchPage with the same name and ID, appends the results, and returns
        // only once the success or failure handler clears searchWaitFlag.
        searchWaitFlag = true;
        var hash = new Hashtable();
        hash["usr_user_id"] = Global.user.id;
        hash["user_name"] = searchPlayerName;
        hash["player_id"] = searchPlayerId;
        hash["page"] = searchPage;

        Api.Request("follow/search", hash, (obj) =>
        {
            var dataBase = new DataBase(obj);

            List<Data_supporter> newDatas = dataBase.CreateList<Data_supporter>("profile_list");

            if (newDatas.Count < MAX_SEARCH_API_USER_NUM)
            {
                isSearchEnd = true;
            }

            friendList.AddRange(newDatas);
            // New rows are appended after the existing ones, so their indexes match the entries
            // just added to friendList.
            menuList.AddListItem(this, itemObj, newDatas.Count, UpdateListItemCallback);

            searchWaitFlag = false;
        }, 
        SearchFailed);

        while (searchWaitFlag)
        {
            yield return null;
        }
    }

    private IEnumerator SearchFailed()
    {
        // Also ends paging for this screen, so a failing request is not retried every frame.
        searchWaitFlag = false;
        isSearchEnd = true;
        yield break;
    }

    private void InitFollowList()
    {
        // The serialized top and bottom anchors are used when assigned; otherwise the global ones
        // are.
        menuList.Initialize(this, top != null ? top : menuRoot.global.pointTop1, bottom != null ? bottom : menuRoot.global.pointBottom1, itemObj, friendList.Count, UpdateListItemCallback, menuRoot.global.pointTop2, menuRoot.global.pointBottom2);
    }
    
    // Update is called once per frame
	private void Update ()
    {
        if (!isAtlasLoading)
        {
            // A row counts as current when its mData is the same object as friendList at its
            // index; any other row is rebuilt through UpdateListItemCallback.
            menuList.UpdateViewObject<MenuFriendListItem>(UpdateListItemCallback, (item, cnt) => (item.mData != null && item.mData == friendList[cnt]));
            table.Reposition();

            UpdateAtlasId();
        }

        if (listType == eFriendListType.SearchList)
        {
            if (!isSearchEnd && !searchWaitFlag)
            {
                // Near the bottom of the scroll, e.g. value 0.92 with no request pending and
                // paging not ended, searchPage goes from 0 to 1 and FriendSearch starts.
                if (scrollBar.value >= 0.9f)
                {
                    searchPage++;
                    StartCoroutine(FriendSearch());
                }
            }
        }
	}

    private void UpdateListItemCallback(MenuFriendListItem item, int cnt)
    {
        // Rebinds only when the row holds a different supporter object, so unchanged rows keep
        // their state.
        if (item.mData != friendList[cnt])
        {
            UIAtlas acard = atlasMgr.cardAtlas.GetAtlas(GuardiansUtil.GetTexCardName(friendList[cnt].card_data));
            UIAtlas ajewel = atlasMgr.jewelAtlas.GetAtlas(GuardiansUtil.GetTexJewelName(friendList[cnt].card_data.mst_jewel_id));

            item.Initialize(OnFriendClicked, friendList[cnt], acard, ajewel, cnt);

            // A row with either texture missing is still shown, and is queued so UpdateAtlas can
            // redraw it later.
            if (acard == null || ajewel == null) 
            {
                waitAtlasUpdateItems.Add(item);
            }
        }
    }

    private void UpdateAtlasId()
    {
        // Collects distinct ids from active rows first and pooled rows after, each capped at 30,
        // so visible rows take the atlas slots first.
        var newCardIds = new List<ulong>();
        var newJewelIds = new List<ulong>();

        foreach (var item in menuList.activeItems)
        {
            var listItem = item as MenuFriendListItem;
            if (listItem.mData != null)
            {
                if (!newCardIds.Contains(listItem.mData.card_data.mst_card_id)
                 && newCardIds.Count < MAX_CARD_ATLAS_SIZE)
                {
                    newCardIds.Add(listItem.mData.card_data.mst_card_id);
                }

                if (!newJewelIds.Contains(listItem.mData.card_data.mst_jewel_id)
                 && newJewelIds.Count < MAX_JEWEL_ATLAS_SIZE)
                {
                    newJewelIds.Add(listItem.mData.card_data.mst_jewel_id);
                }
            }
        }

        foreach (var item in menuList.poolItems)
        {
            var listItem = item as MenuFriendListItem;
            if (listItem.mData != null)
            {
                if (!newCardIds.Contains(listItem.mData.card_data.mst_card_id)
                 && newCardIds.Count < MAX_CARD_ATLAS_SIZE)
                {
                    newCardIds.Add(listItem.mData.card_data.mst_card_id);
                }

                if (!newJewelIds.Contains(listItem.mData.card_data.mst_jewel_id)
                 && newJewelIds.Count < MAX_JEWEL_ATLAS_SIZE)
                {
                    newJewelIds.Add(listItem.mData.card_data.mst_jewel_id);
                }
            }
        }

        // A load starts only when rows need an id that is not loaded yet; if ids only drop out,
        // nothing happens until a new one appears.
        if (newCardIds.Except(cardIds).Count() == 0)
        {
            newCardIds = null;
        }
        if (newJewelIds.Except(jewelIds).Count() == 0)
        {
            newJewelIds = null;
        }

        if (newCardIds != null || newJewelIds != null)
        {
            StartCoroutine(UpdateAtlas(newCardIds, newJewelIds));
        }
    }

    private IEnumerator UpdateAtlas(List<ulong> newCardIds, List<ulong> newJewelIds)
    {
        // Card textures load before jewel textures; the queued rows are then looked up again and
        // redrawn.
        isAtlasLoading = true;

        if (newCardIds != null)
        {
            yield return StartCoroutine(UpdateCardAtras(newCardIds));
        }
        if (newJewelIds != null)
        {
            yield return StartCoroutine(UpdateJewelAtras(newJewelIds));
        }
        
        isAtlasLoading = false;

        foreach (var item in waitAtlasUpdateItems)
        {
            UIAtlas acard   = atlasMgr.cardAtlas.GetAtlas(GuardiansUtil.GetTexCardName(item.mData.card_data));
            UIAtlas ajewel  = atlasMgr.jewelAtlas.GetAtlas(GuardiansUtil.GetTexJewelName(item.mData.card_data.mst_jewel_id));

            item.UpdateData(item.mData, acard, ajewel);
        }

        // Rows whose ids were past the cap still get a null atlas here, and UpdateData hides their
        // card.
        waitAtlasUpdateItems.Clear();
    }

    private List<ulong> InitCardAtrasList(List<Data_supporter> frilist)
    {
        // Skips entries without card_data and stops at the first 30 distinct card ids.
        var newCardIds = new List<ulong>();
        foreach (var fri in frilist)
        {
            if (fri.card_data != null
            &&  !newCardIds.Contains(fri.card_data.mst_card_id)) 
            {
                newCardIds.Add(fri.card_data.mst_card_id);
            }
            
            if (newCardIds.Count >= MAX_CARD_ATLAS_SIZE) 
            {
                break;
            }
        }

        return newCardIds;
    }

    //カード画像順設定
    private IEnumerator UpdateCardAtras(List<ulong> newCardIds)
    {
        atlasMgr.CreateCardAtlas("CardAtlas");

        // Only ids not loaded yet are added, e.g. cardIds {1,2} with newCardIds {2,3} adds {3}.
        var addIds = new List<ulong>(newCardIds.Except(cardIds));
        if (addIds.Count > 0)
        {
            List<string> addNames = addIds.ConvertAll(id => GuardiansUtil.GetTexCardName(id));
            yield return StartCoroutine(atlasMgr.AddTexCardAtlas(addNames));
        }

        // Under the cap the new ids are just appended, e.g. 2 loaded plus 1 added is 3. Otherwise
        // textures no longer requested are deleted and cardIds becomes the passed list itself.
        if ((cardIds.Count + addIds.Count) < MAX_CARD_ATLAS_SIZE)
        {
            cardIds.AddRange(addIds);
            yield break;
        }

        var delIds = new List<ulong>(cardIds.Except(newCardIds));
        if (delIds.Count > 0)
        {
            List<string> delNames = delIds.ConvertAll(id => GuardiansUtil.GetTexCardName(id));
            atlasMgr.cardAtlas.DelTexture(delNames);
        }

        cardIds = newCardIds;
    }

    //ジュエル画像順設定
    private List<ulong> InitJewelAtrasList(List<Data_supporter> frilist)
    {
        // Collects every distinct nonzero jewel id in the whole list with no cap; 0 means the card
        // has no jewel, and the row hides its jewel UI for it.
        var newJewelIds = new List<ulong>();
        foreach (var fri in frilist)
        {
            if (fri.card_data.mst_jewel_id != 0
            && !newJewelIds.Contains(fri.card_data.mst_jewel_id))
            {
                newJewelIds.Add(fri.card_data.mst_jewel_id);
            }
        }

        return newJewelIds;
    }

    private IEnumerator UpdateJewelAtras(List<ulong> newJewelIds)
    {
        // Same steps as UpdateCardAtras, applied to the jewel atlas and jewelIds.
        atlasMgr.CreateJewelAtlas("JewelAtlas");

        var addIds = new List<ulong>(newJewelIds.Except(jewelIds));
        if (addIds.Count > 0)
        {
            List<string> addNames = addIds.ConvertAll(id => GuardiansUtil.GetTexJewelName(id));
            yield return StartCoroutine(atlasMgr.AddTexJewelAtlas(addNames));
        }

        if ((jewelIds.Count + addIds.Count) < MAX_JEWEL_ATLAS_SIZE)
        {
            jewelIds.AddRange(addIds);
            yield break;
        }

        var delIds = new List<ulong>(jewelIds.Except(newJewelIds));
        if (delIds.Count > 0)
        {
            List<string> delNames = delIds.ConvertAll(id => GuardiansUtil.GetTexJewelName(id));
            atlasMgr.jewelAtlas.DelTexture(delNames);
        }

        jewelIds = newJewelIds;
    }


    //フレンド選択した時の動作
    public void OnFriendClicked(MenuFriendListItem friendItem)
    {
        // Taps are ignored while an iTween component is attached to the row.
        if (friendItem.gameObject.GetComponent<iTween>() != null) return;

        var popObj = (Instantiate(confirmPopPrefab) as GameObject);
        Util.Attach(menuRoot.transform, popObj.transform);
        
        var panel   = popObj.GetComponent<UIPanel>();
        // Gives the popup panel depth 1100 so NGUI draws it above panels with a lower depth.
        panel.depth = 1100;
        var friend  = friendItem.mData;

        // The follow state at tap time picks the texts and the endpoint together, so an unfollow
        // prompt is always paired with follow/unFollow.
        var cmstr   = friendItem.CheckFollow() ? UtilText.GetText("Friend_UnFollow_Confirmation", "このプレイヤーのフォローを外しますか？") : UtilText.GetText("Friend_Follow_Confirmation", "このプレイヤーをフォローしますか？");
        var ptitle  = friendItem.CheckFollow() ? UtilText.GetText("Friend_UnFollow_Completion", "フォロー解除完了") : UtilText.GetText("Friend_Follow_Completion", "フォロー完了");
        var pmstr   = friendItem.CheckFollow() ? UtilText.RemoveBBCode(friend.user_name) + "\n" + UtilText.GetText("Friend_UnFollow_Completion_Text", "のフォローを外しました") : UtilText.RemoveBBCode(friend.user_name) + "\n" + UtilText.GetText("Friend_Follow_Completion_Text", "をフォローしました！");
        var apiurl  = friendItem.CheckFollow() ? "follow/unFollow" : "follow/follow";

        popObj.GetComponent<MenuFriendConfirmationPopup>().InitPop(title + UtilText.GetText("SubMenu_Config", "設定"), cmstr, friend, friendItem.gameObject, (idex) =>
        {
            // The popup passes the index of the pressed button: 1 sends the request; 2 and any
            // other value close it with no request.
            switch (idex)
            {
                //選択したフレンドのフォロー状態を切り替える
                case 1:
                    var hash = new Hashtable();
                    hash["usr_user_id"]       = Global.user.id;
                    hash["follow_user_id"]    = friend.usr_user_id;
                    Api.Request(apiurl, hash, (obj) =>
                    {
                        // Refreshes the shared mypage profile list from the response, so other
                        // screens see the new follow state.
                        menuRoot.global.mypage.UpdateData(new DataBase(obj), Api_mypage.eUpdateType.Profile_list);

                        PopupAlert.CreateOk(ptitle, pmstr, (a) =>
                        {
                            //フォローリストの場合はリストから削除する
                            if (listType == eFriendListType.FollowList)
                            {
                                // In the follow list the row is removed and the rows after it are
                                // renumbered, e.g. removing index 2 of 5 turns rows 3 and 4 into 2
                                // and 3.
                                friendList.RemoveAt(friendItem.listIndex);
                                menuList.RemoveListItem<MenuFriendListItem>(this, friendItem.listIndex, (item, cnt) => item.SetIndex(cnt));
                            }
                            else
                            {
                                // In the other lists the row stays and only its follow state is
                                // toggled locally.
                                if (friendItem.CheckFollow())
                                {
                                    friendItem.UnFollow();
                                }
                                else
                                {
                                    friendItem.Follow();
                                }
                            }

                            // Removing the last followed player empties the list, so the not-found
                            // alert is shown and leads back.
                            if (friendList == null || friendList.Count == 0)
                            {
                                PopupAlert.CreateOk(UtilText.GetText("Common_Not_Applicable", "該当なし"),
                                                    UtilText.GetText("Friend_Not_Player", "該当するプレイヤーは存在しません。"),
                                                    _index => menuRoot.global.OnBackClicked(false),
                                                    UtilText.GetText("PopUp_Back", string.Empty));
                            }
                        });
                    });
                    break;

                //リスト画面に戻る
                case 2:
                    break;
                default:
                    break;
            }
        });
    }

}
