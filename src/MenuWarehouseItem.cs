/*
 * Shows the owned item list. Start registers the menu with menuRoot, activates the item area and
 * starts InitItemList. That coroutine reads item_list from the shared mypage data, waits for
 * CreateItemAtlas, then fills the MenuList with one row per item, using the atlas for each row's
 * texture. A null or empty list still initializes with zero rows and then shows an alert whose
 * button goes back. Update clears the click guard each frame for IsButtonPush.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 倉庫管理
/// </summary>
public class MenuWarehouseItem : MenuBehaviour
{
    [Header("---共通パラメータ")]
    [SerializeField]
    Transform listTop;                        //リストTransform: 上
    [SerializeField]
    Transform listBottomSell;                 //リストTransform: 下


    //アイテム
    [SerializeField]
    [Header("---アイテムリスト用アイテム")]
    MenuVariousItemListItem orgItemListItem;    // アイテムリストItemプレハブ参照
    [SerializeField]
    UIButton btnItem;                    // 所持アイテムボタン参照
    [SerializeField]
    UILabel lblBtnItem;                  // 所持アイテムの表示
    [SerializeField]
    GameObject objItem;                  // アイテムリスト部分の親GameObject
    [SerializeField]
    MenuList itemList;                   // アイテムリスト部分
    List<Data_item> itemDatalist = null;
    bool isInitItemList = false;
    [SerializeField]
    Transform detailParent;                           // 詳細画面部分
    bool isAlreadyCreateItemAtlas = false;


    /// <summary>ボタン抑止フラグ</summary>
    bool isButtonPush = false;

    void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        base.Start();

        menuRoot.PushMenu(this);
#region クエリー
        {
            //初期化
            {
                // Both flags are cleared first, so the check below always passes and the list is
                // built once per Start.
                isInitItemList = false;
                isAlreadyCreateItemAtlas = false;
                {
                    // アイテム
                    objItem.SetActive(true);
                    if (!isInitItemList)
                    {
                        isInitItemList = true;
                        // Started by name, so it runs as a coroutine on this component and can be
                        // stopped by the same name.
                        StartCoroutine("InitItemList");
                    }
                }
            }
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

    void OnDestroy()
    {
    }

    /// <summary>
    /// リスト：アイテム
    /// </summary>
    IEnumerator InitItemList()
    {
        // 元データの取得
        itemDatalist = menuRoot.global.mypage.item_list;
        
        yield return StartCoroutine("CreateItemAtlas");

        // The row count is 0 when itemDatalist is null. The row callback gets the row index cnt
        // and looks up that item's texture in the atlas built above.
        itemList.Initialize<MenuVariousItemListItem>(
        	this, 							//Menu
            listTop,					    //List top
            listBottomSell,                 //List bottom
            orgItemListItem,                //リストの土台
            itemDatalist != null ? itemDatalist.Count : 0,             //リスト件数
            (item, cnt) =>
            {
                //所持アイテムのリストを作成
                var aa = atlasMgr.itemAtlas.GetAtlas(GuardiansUtil.GetTexItemName(itemDatalist[cnt]));
                item.Initialize(aa, detailParent, itemDatalist[cnt]);
            },                          //リスト初期化Action
            menuRoot.global.pointTop2, menuRoot.global.pointBottom2);

        //リストがからっぽの場合はポップアップ
        if (itemDatalist == null || itemDatalist.Count == 0)
        {
            PopupAlert.CreateOk(UtilText.GetText("Common_Not_Applicable", "該当なし"), UtilText.GetText("Common_Not_Item", "該当するアイテムは存在しません。"), (_index) => { menuRoot.global.OnBackClicked(false); }, UtilText.GetText("PopUp_Back", string.Empty));
        }
    }//InitItemList()

    /// <summary>
    /// 多重クリック回避
    /// </summary>
    /// <returns></returns>
    private bool IsButtonPush()
    {
        if (isButtonPush)
            return true;

        // Claims the current frame; Update clears the flag again, so a second call in the same
        // frame returns true.
        isButtonPush = true;
        return false;
    }//IsButtonPush()

    /// <summary>
    /// 倉庫のアイテム用のアトラスを作成
    /// </summary>
    /// <returns></returns>
    IEnumerator CreateItemAtlas()
    {
        // When the atlas already exists, the coroutine only waits one frame.
        if (isAlreadyCreateItemAtlas)
        {
            yield return null;
        }
        else
        {
            // 使用するアイテムを重複しないようにチェックし取得してリスト化していく
            List<string> itemName = new List<string>();
            // box_list01 is always the first name, and item texture names follow in list order
            // without duplicates. Example: items with textures a, b, a give box_list01, a, b.
            itemName.Add("box_list01");

            List<Data_item> itemList = new List<Data_item>();
            if(itemDatalist != null)
            {
                // Copies into a local list, so a null itemDatalist just leaves the loop with
                // nothing to visit.
                itemList.AddRange(itemDatalist);
            }

            if(itemList != null)
            {
                foreach(var item in itemList)
                {
                    if(item == null)
                    {
                        continue;
                    }
                    string name = GuardiansUtil.GetTexItemName(item);

                    if(itemName.Contains(name) == false)
                    {
                        itemName.Add(name);
                    }
                }
            }
            // The atlas is created before textures are added, and the caller waits for both steps.
            atlasMgr.CreateItemAtlas("ItemAtlas"); // アトラスを作成する
            yield return StartCoroutine(atlasMgr.AddTexItemAtlas(itemName)); // アトラスにテクスチャを貼り付けていく
        }
    }//CreateItemAtlas()

    // 共通
    /// <summary>
    /// 色情報の変更(アクティブ)
    /// </summary>
    /// <returns>アクティブ時</returns>
    UnityEngine.Color32 GetTabColor(bool isActive)
    {
        // Tab text is black when active and white otherwise; the outline below is white when
        // active and red otherwise.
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
        // Runs the given action only if it is non-null; with null nothing happens.
        if (_end != null)
        {
            _end();
        }
    }//ExitCallback()
}//MenuWarehouseItem
