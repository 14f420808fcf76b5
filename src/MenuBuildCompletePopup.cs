using UnityEngine;

/// <summary>
/// 復興完了時にでるポップアップ
/// </summary>
[AddComponentMenu("Scripts/Menu/MenuBuildCompletePopup")]
public class MenuBuildCompletePopup : Popup {

    /// <summary>
    /// 復興完了 背景Sprite
    /// </summary>
    [SerializeField, Header("---復興完了 背景Sprite")]
    private UISprite spriteBg = null;

    /// <summary>
    /// 復興完了 本文Text
    /// </summary>
    [SerializeField, Header("---復興完了 本文Text")]
    private UILabel labelText = null;

    /// <summary>
    /// 背景のベースHeight
    /// </summary>
    private const int BASE_BG_HEIGHT = 650;

    /// <summary>
    /// Blocks the OK button until the open animation finishes, so closing cannot start mid-open.
    /// </summary>
    private bool isOpenEnd;
    
    private System.Action closeCallback;

    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {
    }
    
    /// <summary>
    /// ポップアップを開く
    /// </summary>
    public void Open()
    {
        OnOpen();
    }
    
    public void Open(string text, System.Action closeCallback)
    {
        this.closeCallback = closeCallback;
        
        // 本文テキストを設定する
        GuardiansUtil.SetLabelM(labelText, text);
        
        // Heightが360を超える場合（本文が背景からはみ出さない為の措置）
        if (labelText.height > 360) {
            // Grows the background by a fixed 290 margin over the text, e.g. a 400-high label
            // gives a 690-high background; shorter text keeps the prefab height.
            spriteBg.height = labelText.height + 290;
        }
        
        OnOpen();
    }
    
    /// <summary>
    /// オープンアニメーション終了時処理
    /// </summary>
    protected override void openEnd() {
        isOpenEnd = true;
    }
    
    /// <summary>
    /// クローズアニメーション終了時処理
    /// </summary>
    protected override void closeEnd() {
        // The callback is not cleared, so a second close runs it again.
        if(closeCallback != null) {
            closeCallback();
        }
    }

    /// <summary>
    /// 「OK」ボタン押下時処理
    /// </summary>
    public void OnCloseButtonClicked()
    {
        // Ignores taps before openEnd has run.
        if (!isOpenEnd) return;

		SoundManager.PlaySE(ResourceID.SE_DEVICE_0006);
        // ポップアップを閉じる
        OnClose();
    }
}
