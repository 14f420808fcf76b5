/*
 * Displays the player's materials from mypage in a scrolling list, one item per material, with its
 * texture taken from a material atlas. Start registers the menu with a callback that sets
 * isPushEnd, then starts InitMaterialList. InitMaterialList builds the atlas and fills the list,
 * and when there are no materials it waits for isPushEnd before showing a popup that leads back.
 * No selection or server request happens in this menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuWarehouseMaterial : MenuBehaviour
{
    #region EDITOR属性
    [Header("---共通パラメータ")]
    [SerializeField]
    private Transform listTop;
    [SerializeField]
    private Transform listBottomSell;

    [Header("---マテリアルリスト用アイテム")]
    [SerializeField]
    private MenuVariousMaterialListItem orgMaterialListItem;
    [SerializeField]
    private UIButton btnMaterial;
    [SerializeField]
    private UILabel lblBtnMaterial;
    [SerializeField]
    private GameObject objMaterial;
    [SerializeField]
    private MenuList materialList;
    #endregion

    /// <summary> 全マテリアルデータ </summary>
    private List<Data_material> materialDatalist = null;

    /// <summary> マテリアルリスト初期化フラグ </summary>
    private bool isInitMaterialList = false;

    // アトラスを作成済みか
    private bool isAlreadyCreateMaterialAtlas = false;

    /// <summary> 連続タップ防止フラグ </summary>
    private bool isButtonPush = false;

    /// <summary> ポップアップ終了フラグ </summary>
    private bool isPushEnd = false;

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
        this.menuRoot.PushMenu(this, () => { isPushEnd = true; }, true);

        // Both flags are cleared here, so the list is built each time Start runs.
        isInitMaterialList = false;

        isAlreadyCreateMaterialAtlas = false;

        // リストを初期化
        this.objMaterial.SetActive(true);

        if (this.isInitMaterialList == false)
        {
            // The flag is raised before the coroutine starts, which limits this block to one
            // build.
            this.isInitMaterialList = true;
            StartCoroutine(InitMaterialList());
        }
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
    /// <summary> マテリアルリスト初期化 </summary>
    private IEnumerator InitMaterialList()
    {
        // This is the mypage list itself, not a copy, so the items show that shared data.
        materialDatalist = menuRoot.global.mypage.material_list;

        // リスト作成
        yield return StartCoroutine(CreateMaterialAtlas());
        // The material list's count is read here, ahead of the null check below; a null list
        // counts as zero entries.
        materialList.Initialize<MenuVariousMaterialListItem>(this, listTop, listBottomSell, orgMaterialListItem, materialDatalist == null ? 0 : materialDatalist.Count,
                (item, cnt) =>
                {
                    // Each item takes the texture named for its material from the atlas built just
                    // before, bound by index cnt.
                    UIAtlas atlas = atlasMgr.materialAtlas.GetAtlas(GuardiansUtil.GetTexMaterialName(materialDatalist[cnt]));
                    item.Initialize(atlas, this, materialDatalist[cnt]);
                },
                menuRoot.global.pointTop2, menuRoot.global.pointBottom2, true);


        // データ無しの場合は終了
        if (materialDatalist == null || materialDatalist.Count == 0)
        {
            // The empty-list popup waits, checking once per frame, until the PushMenu callback
            // from Start sets isPushEnd.
            while (!isPushEnd)
            {
                yield return null;
            }
            // The popup's button returns to the previous menu through OnBackClicked.
            PopupAlert.CreateOk(UtilText.GetText("Common_Not_Applicable", "該当なし"), UtilText.GetText("Common_Not_Item", "該当するアイテムは存在しません。"), (_index) => menuRoot.global.OnBackClicked(false), UtilText.GetText("PopUp_Back", string.Empty));
            yield break;
        }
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

    private IEnumerator CreateMaterialAtlas()
    {
        // When the atlas flag is set, the coroutine ends after one frame without rebuilding.
        if (isAlreadyCreateMaterialAtlas)
        {
            yield return null;
            yield break;
        }

        List<string> itemName = new List<string>();
        // box_list01 is always requested alongside the material textures.
        itemName.Add("box_list01");

        // 画像名をリストにつめる
        List<Data_material> itemList = new List<Data_material>();
        if (materialDatalist != null)
        {
            itemList.AddRange(materialDatalist);
        }
        if (itemList != null)
        {
            foreach (var item in itemList)
            {
                if (item == null)
                {
                    continue;
                }
                string name = GuardiansUtil.GetTexMaterialName(item);
                // Duplicate texture names are skipped, so each one is requested once.
                if (!itemName.Contains(name))
                {
                    itemName.Add(name);
                }
            }
        }

        // アトラス生成
        atlasMgr.CreateMaterialAtlas("MaterialAtlas");

        // 画像追加
        yield return StartCoroutine(atlasMgr.AddTexMaterialAtlas(itemName));
    }
    #endregion

    #region UI関係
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
