/*
 * Shows the owned jewels and collects a selection for selling. Start pushes the menu with a
 * completion callback, starts InitJewelList and creates the selection list. InitJewelList clears
 * equipped flags that no card backs in the shared mypage jewel list, builds the jewel atlas and
 * fills the MenuList. After a successful build, each later OnEnable rebuilds the list once the
 * object has scaled up. Selections go through OnClickJewelListSell, which keeps the count, the
 * zill total and the selected rows in step. The confirm popup sends jewel/sell, and the reply is
 * merged before a success popup moves to the MenuWarehouseJewelSell menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 倉庫管理
/// </summary>
public class MenuWarehouseJewel : MenuBehaviour
{
    [SerializeField]
    [Header("---共通パラメータ")]
    Transform listTop;                        //リストTransform: 上
    [SerializeField]
    Transform listBottomSell;                 //リストTransform: 下

    //ジュエル
    [SerializeField]
    [Header("---ジュエルリスト用アイテム")]
    MenuVariousJewelListItem orgJewelListItem;    // ジュエルリストItemプレハブ参照
    [SerializeField]
    UIButton btnJewel;                      // 所持ジュエルボタン参照
    [SerializeField]
    UILabel lblBtnJewel;                    // 所持ジュエルの表示
    [SerializeField]
    GameObject objJewel;                    // アイテムリスト部分の親GameObject
    [SerializeField]
    MenuList jewelList;                     // ジュエルリスト部分
    [SerializeField]
    UILabel lblBtnSell;                        // ジュエル売却
    [SerializeField]
    private GameObject objJewelSell;                   // アイテムリスト部分の親GameObject
    [SerializeField]
    MenuList jewelSellList;                 // ジュエル売却リスト部分
    [SerializeField]
    UILabel lblHaveZill, valueHaveZill, lblSellTotal, valueSellTotal, lblSellCount, valueSellCount, lblBtnSellCalc;
    [SerializeField]
    private GameObject sellParent;
    /// <summary>
    /// Assigned from mypage.jewel_list in InitJewelList; rows index into it by position.
    /// </summary>
    List<Data_jewel> jewelDatalist = null;     // ジュエルリストの所持リストデータ
    bool isInitJewelList = false;
    public int sellSelectCount = 0;
    public uint sellSelectZill = 0;
    /// <summary>
    /// Selected rows in selection order; created in Start and used both to number rows and to build
    /// the sell request.
    /// </summary>
    List<MenuVariousJewelListItem> selectedList = null;
    bool isAlreadyCreateJewelAtlas = false;
    bool isResetJewelList = false;

    // ボタン抑止
    bool isButtonPush = false;

    /// <summary>
    /// isInitEnd becomes true only after a non-empty list is built; isPushEnd is set by the
    /// PushMenu completion callback.
    /// </summary>
    bool isInitEnd =false;
    bool isPushEnd = false;

    void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        base.Start();

        // The callback marks the push as finished; InitJewelList waits on it before showing the
        // empty-list alert.
        menuRoot.PushMenu(this, () => { isPushEnd = true; });

#region クエリー
        {
            //初期化
            {
              // The flags are set so the condition below is true and the list is built once per
              // Start.
              isInitJewelList = false;
              isResetJewelList = true;
              isAlreadyCreateJewelAtlas = false;
              {
                  // ジュエル
                  if (!isInitJewelList||isResetJewelList)
                  {
                      isInitJewelList = true;
                      isResetJewelList = false;
                      StartCoroutine("InitJewelList");
                  }
              }//ジュエル
            }//初期化
            selectedList = new List<MenuVariousJewelListItem>();
        }//クエリー
#endregion
    }//Start()
    void Update()
    {
        //ボタン押下フラグOFF
        if (isButtonPush)
        {
            isButtonPush = false;
        }
    }//Update()

    void OnEnable()
    {
        // The first OnEnable runs before Start, while isInitEnd is still false, so only later
        // re-enables after a successful build trigger a rebuild.
        if (isInitEnd)
            StartCoroutine(Wait());
    }

    IEnumerator Wait()
    {
        // Polls once per frame until the x scale reaches 0.9, so during a scale-in from 0 to 1 the
        // rebuild starts near its end.
        while (transform.localScale.x < 0.9f)
        {
            yield return null;
        }
        StartCoroutine(InitJewelList());
    }

    void OnDestroy()
    {
    }

    IEnumerator InitJewelList()
    {
        //ジュエルリスト生成（というかもらいに行く）
        jewelDatalist = menuRoot.global.mypage.jewel_list.Where((a) => a.isEquiped == true).ToList();
        List<Data_card> card_list = menuRoot.global.mypage.card_list.Where((c) => c.usr_user_jewel_id != 0).ToList();
        for (int i = 0; i < jewelDatalist.Count; ++i)
        {
            Data_jewel jewel = jewelDatalist[i];
            if (card_list.Any((c) => c.usr_user_jewel_id == jewel.usr_user_jewel_id))
                continue;
            
            int index = menuRoot.global.mypage.jewel_list.IndexOf(jewel);
            menuRoot.global.mypage.jewel_list[index].isEquiped = false;
        }
        // Once the flags are corrected, the list shows every owned jewel, equipped or not.
        jewelDatalist = menuRoot.global.mypage.jewel_list;

        yield return StartCoroutine("CreateJewelAtlas");

        // The row callback passes the row index cnt on to the row, together with its atlas and
        // data.
        jewelList.Initialize<MenuVariousJewelListItem>(
            this,                               //Menu
            listTop,                            //List top
            listBottomSell,                     //List bottom
            orgJewelListItem,                   //リストの土台
            jewelDatalist.Count,                //リスト件数
            (item, cnt) =>
            {
                //所持アイテムのリストを作成
                var aa = atlasMgr.jewelAtlas.GetAtlas(GuardiansUtil.GetTexJewelName(jewelDatalist[cnt]));
                item.Initialize(cnt, aa, this, jewelDatalist[cnt], true);
            },                          //リスト初期化Action
            menuRoot.global.pointTop2, menuRoot.global.pointBottom2);
        // Waits one frame after building the list before checking for an empty list.
        yield return null;

        //リストがからっぽの場合はポップアップ
        if (jewelDatalist == null || jewelDatalist.Count == 0)
        {
            // The empty-list alert waits until the menu push has finished; isInitEnd stays false
            // in this case, so OnEnable will not rebuild.
            while (isPushEnd == false)
                yield return null;
            PopupAlert.CreateOk(UtilText.GetText("Common_Not_Applicable", "該当なし"), UtilText.GetText("Common_Not_Item", "該当するアイテムは存在しません。"), (_index) => { menuRoot.global.OnBackClicked(false); }, UtilText.GetText("PopUp_Back", string.Empty));
        }
        else
            isInitEnd = true;
    }//InitJewelList()

    /// <summary>
    /// Uses the same data and atlas as InitJewelList, but builds rows without the final true
    /// argument, uses listBottomSell as the last anchor instead of pointBottom2, and then sets
    /// isInitEnd.
    /// </summary>
    IEnumerator InitJewelSellList()
    {
        jewelSellList.Initialize<MenuVariousJewelListItem>(
            this,                               //Menu
            listTop,                            //List top
            listBottomSell,                     //List bottom
            orgJewelListItem,                   //リストの土台
            jewelDatalist.Count,                //リスト件数
            (item, cnt) =>
            {
                //所持アイテムのリストを作成
                var aa = atlasMgr.jewelAtlas.GetAtlas(GuardiansUtil.GetTexJewelName(jewelDatalist[cnt]));
                item.Initialize(cnt, aa, this, jewelDatalist[cnt]);
            },                          //リスト初期化Action
            menuRoot.global.pointTop2, listBottomSell);
        yield return null;
        isInitEnd = true;
    }


    /// <summary>
    /// 多重クリック抑止用
    /// </summary>
    /// <returns></returns>
    private bool IsButtonPush()
    {
        if (isButtonPush)
            return true;

        isButtonPush = true;
        return false;
    }

    /// <summary>
    /// セッションを売却モードに移行
    /// </summary>
    public void OnClickJewelSell()
    {
        //セッション移動
        menuRoot.LoadMenu("MenuWarehouseJewelSell");
    }

    /// <summary>
    /// 売却を選択
    /// </summary>
    public void OnClickJewelListSell(bool isSelected, MenuVariousJewelListItem jewelCell)
    {

        // Selecting adds the jewel's sell price and appends the row. Deselecting subtracts the
        // price, removes the row and renumbers the rest from 1. Example: with A, B, C selected,
        // deselecting B leaves A showing 1 and C showing 2.
        if (isSelected)
        {
            // 売却選択
            sellSelectZill += jewelCell.data.mst.sell_zill;
            sellSelectCount++;
            selectedList.Add(jewelCell);
        }
        else
        {
            // 売却選択解除
            sellSelectZill -= jewelCell.data.mst.sell_zill;
            sellSelectCount--;
            selectedList.Remove(jewelCell);
            for(int i = 0; i < selectedList.Count; i ++){
                MenuVariousJewelListItem cell = (MenuVariousJewelListItem)selectedList[i];
                cell.SetSelectIndex(i+1);
            }
        }
        //UI更新
        UpdateSellLabels();
    }

    public void OnClickJewelSellConfirm()
    {
        SoundManager.PlaySE(5);
        // With nothing selected, only an OK alert appears; otherwise an OK/NG popup routes the
        // choice to ConfirmCallback.
        if(sellSelectCount == 0) {
            PopupAlert.CreateOk(Global.GetText("PopUp_JewelSell_Title"), Global.GetText("PopUp_JewelSell_NoSelect"));
        } else {
            PopupAlert.CreateOkNg(
                Global.GetText("PopUp_JewelSell_Title"),
                Global.GetText("PopUp_JewelSell_Confirm"),
                ConfirmCallback,
                Global.GetText("PopUp_JewelSell_Sell")
            );
        }
    }

    IEnumerator CreateJewelAtlas()
    {
        // If the atlas already exists, the coroutine only waits one frame.
        if (isAlreadyCreateJewelAtlas)
        {
            yield return null;
        }
        else
        {
            // 使用するアトラスを重複しないようにチェックし取得してリスト化していく
            List<string> itemName = new List<string>(); // ここに使用するアトラスを重複しないように保持する
            // Names start with box_list01, then each distinct jewel texture name in list order,
            // skipping null entries.
            itemName.Add("box_list01");

            List<Data_jewel> itemList = new List<Data_jewel>();
            if (jewelDatalist != null)
            {
                itemList.AddRange(jewelDatalist);
            }

            if (itemList != null)
            {
                foreach (Data_jewel item in itemList)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    string name = GuardiansUtil.GetTexJewelName(item);

                    if (itemName.Contains(name) == false)
                    {
                        itemName.Add(name);
                    }
                }
            }
            atlasMgr.CreateJewelAtlas("jewelAtlas"); // アトラスを作成する
            yield return StartCoroutine(atlasMgr.AddTexJewelAtlas(itemName)); // アトラスにテクスチャを貼り付けていく
        }
    }//CreateJewelAtlas()

    public void ConfirmCallback(int index)
    {
        // Index 1 is the sell choice; 2 and any other index do nothing.
        switch (index) {
            case 1:
                var sblr = new System.Text.StringBuilder();
                foreach (var jewel in selectedList)
                {
                    sblr.Append(jewel.data.usr_user_jewel_id + ",");
                }
                // Drops the trailing comma, so ids 11 and 25 become 11,25. sellSelectCount and
                // selectedList change together and the popup opens only with a selection, so the
                // builder holds at least one id here.
                sblr.Remove(sblr.Length - 1, 1);
            	var param = new Hashtable();
            	param["usr_user_id"] = Global.user.id;
            	param["usr_user_jewel_ids"] = sblr.ToString();
               Api.Request("jewel/sell", param, ApiSuccessJewelSell);
                break;
            case 2:
                break;
            default:
                break;
        }
    }//ConfirmCallback()

    public void SuccessCallback(int index)
    {
        foreach (var jewelCell in selectedList)
        {
            // Removes the sold rows' data from jewelDatalist, then marks the list for reset and
            // loads MenuWarehouseJewelSell.
            jewelDatalist.Remove(jewelCell.data);
        }
        isResetJewelList = true;
        OnClickJewelSell();
    }//SuccessCallback()

    public void ApiSuccessJewelSell(object result)
    {
        DataBase res = new DataBase(result);
        if (res.Contains("total_sell_mana"))
        {
        }

        // user_data is merged and then pushed through updateMypage; the success popup's OK
        // afterwards runs SuccessCallback.
        if (res.Contains("user_data"))
        {
            menuRoot.global.mypage.UpdateData(res, Api_mypage.eUpdateType.User_data);
            menuRoot.global.updateMypage(menuRoot.global.mypage);
        }
        if (res.Contains("jewel_list"))
        {
            // A jewel_list key in the reply triggers the Jewel_list update type.
            menuRoot.global.mypage.UpdateData(res, Api_mypage.eUpdateType.Jewel_list);
        }

        PopupAlert.CreateOk(Global.GetText("PopUp_JewelSell_Title"), Global.GetText("PopUp_JewelSell_Success"),SuccessCallback);
    }//ApiSuccessJewelSell()


    void UpdateSellLabels()
    {
        // Shows the current zill from user data and the selected zill total. The count is
        // formatted text built from the selected count and Configuration.MAX_SELL_SELECT.
        GuardiansUtil.SetLabelS(valueHaveZill, GuardiansUtil.GetZill(SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.user_data.zill).ToString(), UtilColor.White);
        GuardiansUtil.SetLabelS(valueSellTotal, sellSelectZill.ToString(), UtilColor.White);
        GuardiansUtil.SetLabelS(valueSellCount, string.Format(Global.GetText("MenuVariousList_JewelSell_SelectValue"), sellSelectCount, Configuration.MAX_SELL_SELECT));
    }

    // 共通
    /// <summary>
    /// 色情報の変更(アクティブ)
    /// </summary>
    /// <returns>アクティブ時</returns>
    UnityEngine.Color32 GetTabColor(bool isActive)
    {
        // Active tabs use black text with a white outline; inactive tabs use white text with a red
        // outline.
        return isActive == false ? UtilColor.White : UtilColor.Black;
    }//GetTabColor()

    /// <summary>
    /// 枠線色の変更(アクティブ)
    /// </summary>
    /// <returns>アクティブ時</returns>
    UnityEngine.Color32 GetTabOutlineColor(bool isActive)
    {
        return isActive == false ? UtilColor.Red : UtilColor.White;
    }//GetTabOutlineColor()

    // 共通（机ベースに）
    public void ExitCallback(System.Action _end)
    {
        // Invokes _end only when it is non-null.
        if (_end != null)
        {
            _end();
        }
    }//ExitCallback()
}//MenuWarehouseJewel
