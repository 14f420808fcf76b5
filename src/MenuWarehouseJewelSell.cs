/*
 * Shows the player's jewels in a selectable list for selling, keeps a running count and sell value
 * of the selection, and sends the selection to the server. Start gathers the sellable jewels and
 * builds the atlas and list in InitJewelList, and InitJewelSellList builds the sell list from the
 * same jewelDatalist. Item taps reach OnClickJewelListSell, which adjusts sellSelectCount,
 * sellSelectZill and selectedList, and OnClickJewelSellConfirm opens a confirmation whose OK path
 * posts jewel/sell. On success the mypage data is merged from the response, sold jewels are
 * removed from jewelDatalist and OnClickJewelSell rebuilds the list with an empty selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

public class MenuWarehouseJewelSell : MenuBehaviour
{
    #region EDITOR属性
    [Header("---共通パラメータ")]
    [SerializeField] private Transform listTop;
    [SerializeField] private Transform listBottomSell;
    [Header("---ジュエルリスト用アイテム")]
    [SerializeField] private MenuVariousJewelListItem orgJewelListItem;
    [SerializeField] private UIButton btnJewel;
    [SerializeField] private UILabel lblBtnJewel;
    [SerializeField] private GameObject objJewel;
    [SerializeField] private MenuList jewelList;
    [SerializeField] private UILabel lblBtnSell;
    [SerializeField] private GameObject objJewelSell;
    [SerializeField] private MenuList jewelSellList;
    [SerializeField] private UILabel lblHaveZill;
    [SerializeField] private UILabel valueHaveZill;
    [SerializeField] private UILabel lblSellTotal;
    [SerializeField] private UILabel valueSellTotal;
    [SerializeField] private UILabel lblSellCount;
    [SerializeField] private UILabel valueSellCount;
    [SerializeField] private UILabel lblBtnSellCalc;
    #endregion

    /// <summary> 全ジュエルデータ </summary>
    private List<Data_jewel> jewelDatalist = null;

    /// <summary> ジュエルリスト初期化フラグ </summary>
    private bool isInitJewelList = false;

    /// <summary> 選択数（売却） </summary>
    public int sellSelectCount = 0;

    /// <summary> 選択ゼニー（売却） </summary>
    public uint sellSelectZill = 0;

    /// <summary> 選択リスト </summary>
    private List<MenuVariousJewelListItem> selectedList = null;

    // アトラスを作成済みか
    private bool isAlreadyCreateJewelAtlas = false;

    /// <summary>
    /// Set true in Start and after a sale; Start reads it together with isInitJewelList to decide
    /// whether to build the jewel list.
    /// </summary>
    private bool isResetJewelList = false;

    /// <summary>
    /// Grey label color set in Start and used for the three caption labels.
    /// </summary>
    private UnityEngine.Color32 white2;

    // 共通
    private MenuWarehouseJewel warehouseJewel = null;

    /// <summary> 連続タップ防止フラグ </summary>
    private bool isButtonPush = false;

    #region CacheMonoBehaviour method(OverrideForInternalUse)
    /// <summary> Awake </summary>
    private void Awake()
    {
        // ベースAwake
        base.Awake();
    }

    /// <summary> Use this for initialization </summary>
    private void Start()
    {
        // ベースStart
        base.Start();

        // 戻れるメニューに登録
        this.menuRoot.PushMenu(this, null, true);

        this.isInitJewelList = false;
        this.isResetJewelList = true;

        this.isAlreadyCreateJewelAtlas = false;

        white2 = new UnityEngine.Color32(191, 191, 191, 255);


        // リストを初期化
        this.objJewel.SetActive(true);
        this.objJewelSell.SetActive(true);
        // Both flags are set just above, so this branch always runs from Start.
        if (this.isInitJewelList == false || this.isResetJewelList == true)
        {
            this.jewelList.gameObject.SetActive(false);
            this.jewelSellList.gameObject.SetActive(true);
            // StartCoroutine runs InitJewelList synchronously up to its first yield, which comes
            // after jewelDatalist is assigned. InitJewelSellList, started next, reads that list,
            // so the two must start in this order.
            StartCoroutine(InitJewelList());
        }
        StartCoroutine(InitJewelSellList());

        sellSelectCount = 0;
        sellSelectZill = 0;

        // selectedList must exist before any item tap, since OnClickJewelListSell adds to it
        // directly.
        selectedList = new List<MenuVariousJewelListItem>();

        GuardiansUtil.SetLabelS(lblHaveZill, Global.GetText("MenuVariousList_JewelSell_HaveZill"), white2);
        GuardiansUtil.SetLabelS(lblSellTotal, UtilText.GetText("Common_Sell_Total"), white2);
        GuardiansUtil.SetLabelS(lblSellCount, Global.GetText("MenuVariousList_JewelSell_SelectCount"), white2);
        UpdateSellLabels();

    }

    /// <summary> Update is called once per frame </summary>
    private void Update()
    {
        // ボタン連打防止
        if (isButtonPush)
        {
            // Clearing the flag every frame lets IsButtonPush accept one press per frame.
            isButtonPush = false;
        }
    }

    /// <summary> OnDestroy </summary>
    private void OnDestroy()
    {
    }
    #endregion

    #region private method(ExternalUse)
    /// <summary> ジュエルリスト初期化 </summary>
    private IEnumerator InitJewelList()
    {
        // This first pass keeps only jewels whose isEquiped flag is true; the result is used only
        // to build cardEquipList below.
        this.jewelDatalist = this.menuRoot.global.mypage.jewel_list.Where(
            (Data_jewel a) =>
            {
                bool isEquiped = true;
                return (a.isEquiped == isEquiped);
            }
        ).ToList();

        // Cards with a nonzero usr_user_jewel_id are the ones holding a jewel.
        List<Data_card> all_equip = this.menuRoot.global.mypage.card_list.Where(
            (Data_card c) =>
            {
                return (c.usr_user_jewel_id != 0);
            }
        ).ToList();

        List<Data_jewel> cardEquipList = new List<Data_jewel>();
        foreach (Data_jewel item in this.jewelDatalist)
        {
            // A flagged jewel counts as card-equipped when some card holds its usr_user_jewel_id.
            bool isCardEquip = all_equip.Any(
                (Data_card c) =>
                {
                    return (c.usr_user_jewel_id == item.usr_user_jewel_id);
                }
            );

            if (isCardEquip == true)
            {
                cardEquipList.Add(item);
            }
        }

        // The final list is rebuilt from the full jewel_list and keeps every jewel except the
        // flagged ones matched to a card. With jewels A (flagged, on a card), B (flagged, on no
        // card) and C (not flagged), the list becomes B and C.
        this.jewelDatalist = this.menuRoot.global.mypage.jewel_list.Where(
            (Data_jewel a) =>
            {
                return (cardEquipList.Contains(a) == false);
            }
        ).ToList();


        // 画像
        yield return StartCoroutine(CreateJewelAtlas());
        // The atlas is awaited first so the item callback can look up each jewel's texture in
        // atlasMgr.jewelAtlas, and item cnt is bound to jewelDatalist[cnt].
        jewelList.Initialize<MenuVariousJewelListItem>(this, listTop, menuRoot.global.pointBottom2, orgJewelListItem, jewelDatalist.Count,
            (item, cnt) =>
            {
                UIAtlas atlas = atlasMgr.jewelAtlas.GetAtlas(GuardiansUtil.GetTexJewelName(jewelDatalist[cnt]));
                item.InitializeSell(cnt, atlas, this, jewelDatalist[cnt], true);
            },
            menuRoot.global.pointTop2, menuRoot.global.pointBottom2, true);
    }

    /// <summary> ジュエルリスト初期化 </summary>
    private IEnumerator InitJewelSellList()
    {
        // リスト作成
        jewelSellList.Initialize<MenuVariousJewelListItem>(this, listTop, listBottomSell, orgJewelListItem, jewelDatalist.Count,
                (item, cnt) =>
                {
                    UIAtlas atlas = atlasMgr.jewelAtlas.GetAtlas(GuardiansUtil.GetTexJewelName(jewelDatalist[cnt]));
                    item.InitializeSell(cnt, atlas, this, jewelDatalist[cnt], false);
                },
                menuRoot.global.pointTop2, listBottomSell, true);

        // データ無しの場合は終了
        if (jewelDatalist == null || jewelDatalist.Count == 0)
        {
            // With no jewels, an OK popup is shown whose button returns to the previous menu
            // through OnBackClicked.
            PopupAlert.CreateOk(UtilText.GetText("Common_Not_Applicable", "該当なし"), UtilText.GetText("Common_Not_Item", "該当するアイテムは存在しません。"), (_index) => menuRoot.global.OnBackClicked(false), UtilText.GetText("PopUp_Back", string.Empty));
            yield break;
        }

        yield break;
    }

    /// <summary> 連続タップ防止 </summary>
    private bool IsButtonPush()
    {
        // Returns false for the first press since the last Update and true for any further press
        // before the flag is cleared.
        if (isButtonPush)
        {
            return true;
        }
        isButtonPush = true;
        return false;
    }
    #endregion

    #region クリックイベント共通処理
    public void OnClickJewelSell()
    {
        // The sound plays only when the sell list object is inactive.
        if (jewelSellList.gameObject.activeSelf == false)
        {
            SoundManager.PlaySE(5);
        }

        StartCoroutine(InitJewelSellList());

        // A rebuild starts a fresh selection list, and sellSelectCount and sellSelectZill are
        // reset with it.
        selectedList = new List<MenuVariousJewelListItem>();
        sellSelectCount = 0;
        sellSelectZill = 0;

        UpdateSellLabels();
    }

    public void OnClickJewelListSell(bool isSelected, MenuVariousJewelListItem jewelCell)
    {
        if (isSelected == true)
        {
            // Selecting adds the jewel's master sell price and appends the item, so selectedList
            // keeps selection order.
            sellSelectZill += jewelCell.data.mst.sell_zill;
            sellSelectCount++;
            selectedList.Add(jewelCell);
        }
        else
        {
            sellSelectZill -= jewelCell.data.mst.sell_zill;
            sellSelectCount--;
            selectedList.Remove(jewelCell);

            // After a removal, the remaining selections are renumbered from 1 in selection order:
            // deselecting B from A(1), B(2), C(3) leaves A as 1 and C as 2.
            for (int i = 0; i < selectedList.Count; i++)
            {
                MenuVariousJewelListItem jewel = selectedList[i];
                jewel.SetSelectIndex(i + 1);
            }
        }

        UpdateSellLabels();
    }

    public void OnClickJewelSellConfirm()
    {
        SoundManager.PlaySE(5);

        // With nothing selected, only an information popup appears; otherwise ConfirmCallback
        // receives the chosen button index.
        if (sellSelectCount == 0)
        {
            PopupAlert.CreateOk(Global.GetText("PopUp_JewelSell_Title"), Global.GetText("PopUp_JewelSell_NoSelect"), (Action<int>)null);
        }
        else
        {
            PopupAlert.CreateOkNg(Global.GetText("PopUp_JewelSell_Title"), Global.GetText("PopUp_JewelSell_Confirm"), ConfirmCallback, Global.GetText("PopUp_JewelSell_Sell"));
        }
    }

    private IEnumerator CreateJewelAtlas()
    {
        // When the atlas flag is set, the coroutine finishes after one frame without touching the
        // atlas.
        if (isAlreadyCreateJewelAtlas)
        {
            yield return null;
            yield break;
        }

        List<string> itemName = new List<string>();
        // box_list01 is always requested alongside the jewel textures.
        itemName.Add("box_list01");

        // 画像名をリストにつめる
        List<Data_jewel> itemList = new List<Data_jewel>();
        if (jewelDatalist != null)
        {
            itemList.AddRange(jewelDatalist);
        }
        if (itemList != null)
        {
            foreach (var item in itemList)
            {
                if (item == null)
                {
                    continue;
                }
                string name = GuardiansUtil.GetTexJewelName(item);
                // Duplicates are skipped, so each texture name is requested once even when several
                // jewels share it.
                if (!itemName.Contains(name))
                {
                    itemName.Add(name);
                }
            }
        }

        // アトラス生成
        atlasMgr.CreateJewelAtlas("jewelAtlas");

        // 画像追加
        yield return StartCoroutine(atlasMgr.AddTexJewelAtlas(itemName));
    }
    #endregion

    #region API
    /// <summary> 売却確認コールバック </summary>
    public void ConfirmCallback(int index)
    {
        switch (index)
        {
            // Index 1 sends the sale; every other index does nothing.
            case 1:
                {
                    StringBuilder targets = new StringBuilder();
                    foreach (var jewel in selectedList)
                    {
                        targets.Append(jewel.data.usr_user_jewel_id + ",");
                    }
                    // Drops the trailing comma left by the loop: ids 10 and 25 give "10,25," and
                    // then "10,25".
                    targets.Remove(targets.Length - 1, 1);

                    Hashtable hashtable = new Hashtable();
                    hashtable["usr_user_id"] = Global.user.id;
                    hashtable["usr_user_jewel_ids"] = targets.ToString();
                    // ApiSuccessJewelSell receives the response when the request succeeds.
                    Api.Request("jewel/sell", hashtable, ApiSuccessJewelSell);
                }
                break;
            case 2:
                {
                }
                break;
            default:
                {
                }
                break;
        }
    }

    /// <summary> 売却成功コールバック </summary>
    public void SuccessCallback(int index)
    {
        // Runs from the success popup. Sold jewels are removed from the local jewelDatalist before
        // OnClickJewelSell replaces selectedList, so this order must be kept.
        foreach (var item in selectedList)
        {
            jewelDatalist.Remove(item.data);
        }

        isResetJewelList = true;
        OnClickJewelSell();
    }

    /// <summary> API受信: Jewelの売却 </summary>
    public void ApiSuccessJewelSell(object result)
    {
        // Only the counters are cleared here; selectedList stays until SuccessCallback has used
        // it.
        sellSelectCount = 0;
        sellSelectZill = 0;

        DataBase res = new DataBase(result);
        // Only the sections present in the response are merged into mypage, and user data also
        // refreshes the shared mypage display through updateMypage.
        if (res.Contains("user_data"))
        {
            menuRoot.global.mypage.UpdateData(res, Api_mypage.eUpdateType.User_data);
            menuRoot.global.updateMypage(menuRoot.global.mypage);
        }
        if (res.Contains("jewel_list"))
        {
            menuRoot.global.mypage.UpdateData(res, Api_mypage.eUpdateType.Jewel_list);
        }

        PopupAlert.CreateOk(Global.GetText("PopUp_JewelSell_Title"), Global.GetText("PopUp_JewelSell_Success"), SuccessCallback);

        // Refreshes the labels with the cleared counters and the owned amount from the updated
        // user data.
        UpdateSellLabels();
    }
    #endregion

    #region private method
    /// <summary> ラベル表示 </summary>
    private void UpdateSellLabels()
    {
        // The owned amount is read from the MenuUIRoot singleton's mypage rather than through this
        // menu's menuRoot.
        GuardiansUtil.SetLabelS(valueHaveZill, GuardiansUtil.GetZill(SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.user_data.zill).ToString(), UtilColor.White);
        GuardiansUtil.SetLabelS(valueSellTotal, sellSelectZill.ToString(), UtilColor.White);
        // The count text is formatted with sellSelectCount and Configuration.MAX_SELL_SELECT as
        // arguments 0 and 1.
        GuardiansUtil.SetLabelS(valueSellCount, string.Format(Global.GetText("MenuVariousList_JewelSell_SelectValue"), sellSelectCount, Configuration.MAX_SELL_SELECT));
    }

    /// <summary> ボタンの文字色を取得 </summary>
    private UnityEngine.Color32 GetTabColor(bool isActive)
    {
        // Active tabs get black text and inactive ones white; the outline below is white when
        // active and red when inactive.
        return isActive ? UtilColor.Black : UtilColor.White;
    }

    private UnityEngine.Color32 GetTabOutlineColor(bool isActive)
    {
        return isActive ? UtilColor.White : UtilColor.Red;
    }

    /*
     * 終了前コールバック
     * @param _end 終了処理時コールバック
     */
    public void ExitCallback(Action _end)
    {
        // The end callback is invoked at once if one is given.
        if (_end != null)
        {
            _end();
        }
    }
    #endregion
}
