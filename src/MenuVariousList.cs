/*
 * Declares the fields for a possession list screen with three tabs: item, jewel and material. Each
 * tab group holds a row prefab, a tab button and label, a parent object, a MenuList, the data
 * list, and flags for whether that list and its atlas were built. The jewel group adds a sell
 * list, sell labels, selection totals and a list of selected rows.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ここでは所持リストの一覧を表示します。各倉庫毎に変わらないので共通化出来るなら共通化しました。
/// </summary>
public class MenuVariousList : MenuBehaviour
{

    /// <summary>
    /// Max follows the last tab, so its value 3 equals the number of tabs.
    /// </summary>
    private enum eTabMenu : int
    {
        Item = 0,
        Jewel,
        Material,
        Max,
    }

    /// <summary>
    /// ↓↓↓共通処理ここから↓↓↓
    /// </summary>
    [SerializeField]
    [Header("---共通パラメータ")]
    Transform listTop;                        //リストTransform: 上
    /// <summary>
    /// listTop and listBottomSell are the top and bottom transforms shared by the lists of every
    /// tab.
    /// </summary>
    [SerializeField]
    Transform listBottomSell;                 //リストTransform: 下

    /// <summary>
    /// アイテムリスト用
    /// </summary>
    [SerializeField]
    [Header("---アイテムリスト用アイテム")]
    MenuVariousItemListItem orgItemListItem;    // アイテムリストItemプレハブ参照
    [SerializeField]
    UIButton btnItem;                           // 所持アイテムボタン参照
    [SerializeField]
    UILabel lblBtnItem;                         // 所持アイテムの表示
    [SerializeField]
    GameObject objItem;                         // アイテムリスト部分の親GameObject
    [SerializeField]
    MenuList itemList;                          // アイテムリスト部分
    List<Data_item> itemDatalist = null;
    bool isInitItemList = false;
    [SerializeField]
    Transform detailParent;                           // 詳細画面部分
    bool isAlreadyCreateItemAtlas = false;


    /// <summary>
    /// ジュエルリスト用
    /// </summary>
    [SerializeField]
    [Header("---ジュエルリスト用アイテム")]
    MenuVariousJewelListItem orgJewelListItem;  // ジュエルリストItemプレハブ参照
    [SerializeField]
    UIButton btnJewel;                          // 所持ジュエルボタン参照
    [SerializeField]
    UILabel lblBtnJewel;                        // 所持ジュエルの表示
    [SerializeField]
    GameObject objJewel;                         // アイテムリスト部分の親GameObject
    [SerializeField]
    MenuList jewelList;                         // ジュエルリスト部分
    [SerializeField]
    UILabel lblBtnSell;                        // ジュエル売却
    [SerializeField]
    GameObject objJewelSell;                         // アイテムリスト部分の親GameObject
    [SerializeField]
    MenuList jewelSellList;                           // ジュエル売却リスト部分
    [SerializeField]
    UILabel lblHaveZill, valueHaveZill, lblSellTotal, valueSellTotal, lblSellCount, valueSellCount, lblBtnSellCalc;
    List<Data_jewel> jewelDatalist = null;     // ジュエルリストの所持リストデータ
    bool isInitJewelList = false;
    bool isInitJewelSellList = false;
    /// <summary>
    /// sellSelectCount and sellSelectZill are public running totals for the jewel sell selection,
    /// and both start at zero.
    /// </summary>
    public int sellSelectCount = 0;
    public uint sellSelectZill = 0;
    List<MenuVariousJewelListItem> selectedList = null;
    bool isAlreadyCreateJewelAtlas = false;
    bool isResetJewelList = false;

    /// <summary>
    /// マテリアルリスト用
    /// </summary>
    [SerializeField]
    [Header("---マテリアルリスト用アイテム")]
    MenuVariousMaterialListItem orgMaterialListItem;    // マテリアルリストItemプレハブ参照
    [SerializeField]
    UIButton btnMaterial;                                // 所持マテリアルボタン参照
    [SerializeField]
    UILabel lblBtnMaterial;                              // 所持マテリアルの表示
    [SerializeField]
    GameObject objMaterial;                              // マテリアルリスト部分の親GameObject
    [SerializeField]
    MenuList materialList;                               // マテリアルリスト部分
    List<Data_material> materialDatalist = null;
    bool isInitMaterialList = false;
    bool isAlreadyCreateMaterialAtlas = false;
}//MenuVariousList
