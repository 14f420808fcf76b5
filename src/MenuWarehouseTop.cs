using UnityEngine;

/// <summary>
/// Warehouse top menu. Each button opens one storage submenu under this transform.
/// </summary>
public class MenuWarehouseTop : MenuKingdomBehaviour
{
    /// <summary> 各ラベルの種類 </summary>
    private enum eLabelKind
    {
        /// <summary>
        /// Values index the labels array, so its Inspector order must be item, jewel, material.
        /// </summary>
        ButtonItem,         // ボタン:アイテム
        ButtonJewel,        // ボタン:ジュエル
        ButtonMaterial,     // ボタン:マテリアル
    }

    /// <summary> ラベル </summary>
    [SerializeField]
    public UILabel[] labels;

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

        // ヘッダー設定
        header = Global.GetText("MenuWarehouseTop_Title");
        menuRoot.global.SetHeader(header);

        // ラベル設定
        GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonItem], Global.GetText("MenuWarehouseTop_ButtonLabel_Item"), UtilColor.Black);
        GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonJewel], Global.GetText("MenuWarehouseTop_ButtonLabel_Jewel"), UtilColor.Black);
        GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonMaterial], Global.GetText("MenuWarehouseTop_ButtonLabel_Material"), UtilColor.Black);
    }

    /// <summary> Update is called once per frame </summary>
    private void Update()
    {
        // ボタン連打防止
        if (isButtonPush)
        {
            isButtonPush = false;
        }
    }
    #endregion

    #region private method(ExternalUse)
    /// <summary> 連続タップ防止 </summary>
    private bool IsButtonPush()
    {
        if (isButtonPush)
        {
            return true;
        }
        isButtonPush = true;
        return false;
    }
    #endregion

    #region クリックイベント共通処理
    /// <summary> ボタン:ジュエル </summary>
    public void OnClickJewel()
    {
        // Drops a second tap in the same frame, so a double tap cannot load the submenu twice.
        if (IsButtonPush())
        {
            return;
        }
        SoundManager.PlaySE(6); // menu open

        // Shared kingdom UI is reparented under this menu before the submenu loads.
        kingdomCommon.SetParent(transform);
        menuRoot.LoadMenu("MenuWarehouseJewel");

        // 戻るメニュー無効化
        menuRoot.global.changeBackObj(false);
    }

    /// <summary> ボタン:アイテム </summary>
    public void OnClickItem()
    {
        if (IsButtonPush())
        {
            return;
        }
        SoundManager.PlaySE(6); // menu open

        kingdomCommon.SetParent(transform);
        menuRoot.LoadMenu("MenuWarehouseItem");

        // 戻るメニュー無効化
        menuRoot.global.changeBackObj(false);
    }

    /// <summary> ボタン:マテリアル </summary>
    public void OnClickMaterial()
    {
        if (IsButtonPush())
        {
            return;
        }
        SoundManager.PlaySE(6); // menu open

        kingdomCommon.SetParent(transform);
        menuRoot.LoadMenu("MenuWarehouseMaterial");

        // 戻るメニュー無効化
        menuRoot.global.changeBackObj(false);
    }
    #endregion
}
