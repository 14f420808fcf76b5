/*
 * Popup listing the items obtained, with up to five material slots and a separate row for zill.
 * Open sets the title and assigns valid drops to consecutive slots. It sums drops with present
 * code 8 into one zill total for the zill row, hides unused slots, then plays the open animation.
 * The end callback runs once, when the close animation finishes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 入手素材確認ポップアップ
/// </summary>
[AddComponentMenu("Scripts/Menu/MenuMaterialCorrectPopup")]
public class MenuMaterialCorrectPopup : Popup
{
	/// <summary>
	/// Widgets for one material slot, assigned in the inspector. The array holds MAX_CORRECT_NUM of
	/// these.
	/// </summary>
	[System.Serializable]
	private class CorrectMaterial {
		public UIWidget widgetRoot = null;
		public UISprite spriteMaterialIcon = null;
		public UILabel labelMaterialName = null;
		public UILabel labelNum = null;
	}

	/// <summary>
	/// 入手素材確認画面 背景Sprite
	/// </summary>
	[SerializeField, Header("---入手素材確認画面 背景Sprite")]
	private UISprite spriteBg = null;
	
	/// <summary>
	/// 入手素材確認画面 タイトル用Label
	/// </summary>
	[SerializeField, Header("---入手素材確認画面 タイトル用Label")]
	private UILabel labelTitle = null;
	
	/// <summary>
	/// 入手素材確認画面 必要素材Widget
	/// </summary>
	[SerializeField, Header("---入手素材確認画面 必要素材Widget")]
	private UIWidget widgetMaterial = null;
	
	/// <summary>
	/// 入手素材確認画面 入手ジルルートWidget
	/// </summary>
	[SerializeField, Header("---入手素材確認画面 入手ジルルートWidget")]
	private UIWidget widgetZillRoot = null;
	
	/// <summary>
	/// 入手素材確認画面 入手ジルLabel
	/// </summary>
	[SerializeField, Header("---入手素材確認画面 入手ジルLabel")]
	private UILabel labelCorrectZill = null;
	
	/// <summary>
	/// 入手素材確認画面 入手素材
	/// </summary>
	[SerializeField, Header("---入手素材確認画面 入手素材")]
	private CorrectMaterial[] correctMaterial = new CorrectMaterial[MAX_CORRECT_NUM];

	/// <summary>
	/// 背景のベースHeight
	/// </summary>
	private const int BASE_BG_HEIGHT = 366;
	
	/// <summary>
	/// 素材の最大表示数
	/// </summary>
	private const int MAX_CORRECT_NUM = 5;

	/// <summary>
	/// アトラス管理クラス
	/// </summary>
	private MultiAtlas multiAtlas = null;

	/// <summary>
	/// ポップアップ終了時処理
	/// </summary>
	private System.Action callback;
	
	/// <summary>
    /// ジルドロップ数
	/// </summary>
	private int correctZill;

	/// <summary>
	/// ポップアップを開く
	/// </summary>
    public void Open()
    {
		OnOpen();
    }

	/// <summary>
	/// ポップアップを開く
	/// </summary>
    public void Open(string title, List<Data_drop> drop_list, MultiAtlas multiAtlas, System.Action endCallback)
    {
		this.multiAtlas = multiAtlas;
        this.callback = endCallback;

		// タイトルを設定する
		labelTitle.text = title;
		
		// ジルドロップを初期化
		this.correctZill = 0;
		
		int correctCount = 0;
		// Only the first five entries of drop_list are examined, and zill or empty entries among
		// them use up that budget without filling a slot. Example: [zill 100, herb ×2, ore ×0]
		// puts the herb in slot 0, adds 100 zill, skips the ore, and leaves correctCount at 1.
		for (int i=0; i<MAX_CORRECT_NUM; ++i) {
			if (i < drop_list.Count) {
				if (SetCorrectMaterial(correctMaterial[correctCount], drop_list[i])) {
					++correctCount;
				}
			}
		}

		// 非表示分を消す
		for (int i=correctCount; i<MAX_CORRECT_NUM; ++i) {
			this.correctMaterial[i].widgetRoot.gameObject.SetActive(false);
		}
		
		if (this.correctZill > 0) {
			// ジルの背景を表示
			this.widgetZillRoot.gameObject.SetActive(true);
			
			// 獲得ジルを表示
            GuardiansUtil.SetLabelM(this.labelCorrectZill, GuardiansUtil.GetZill((uint)this.correctZill).ToString());
		} else {
			// ジルの背景を非表示
			this.widgetZillRoot.gameObject.SetActive(false);
		}
		
		this.OnOpen();
    }
    
    /// <summary>
    /// 素材のセットを行う
    /// </summary>
    /// <returns>素材をセットしたか？</returns>
    /// <param name="correct">アイコン</param>
    /// <param name="drop">データ</param>
    private bool SetCorrectMaterial(CorrectMaterial correct, Data_drop drop)
    {
    	// Drops that are null or have a count of zero are ignored and return false.
    	if (drop != null && drop.present_count > 0) {
            if (drop.present_cd == 8)
            {
                // ジルの場合は獲得ジルに加算する
                this.correctZill += (int)drop.present_count;
            }
            else
            {
                // それ以外のの場合は通常表示
                correct.widgetRoot.gameObject.SetActive(true);
                GuardiansUtil.SetLabelM(correct.labelMaterialName, drop.GetPresentName());
                GuardiansUtil.SetLabelM(correct.labelNum, drop.present_count.ToString());
                var tex_item_name = drop.GetPresentTexItemName();
                // Both the atlas and the sprite name come from the drop's texture item name,
                // looked up through the MultiAtlas passed to Open.
                correct.spriteMaterialIcon.atlas = this.multiAtlas.GetAtlas(3u, tex_item_name);
                correct.spriteMaterialIcon.spriteName = tex_item_name;
                return true;
            }
        }
        
        return false;
    }
    
    /// <summary>
	/// オープンアニメーション終了時処理
	/// </summary>
	protected override void openEnd() { 
	}
    
    /// <summary>
	/// クローズアニメーション終了時処理
	/// </summary>
	protected override void closeEnd() {
		// Cleared after the call so a later close does not run the same callback again.
		if (this.callback != null) {
			this.callback();
            this.callback = null;
		}
	}

    /// <summary>
    /// 「OK」ボタン押下時処理
    /// </summary>
    public void OnClickedOk()
    {
		// Closes without waiting for the open animation to finish, since openEnd records nothing
		// here.
		SoundManager.PlaySE(ResourceID.SE_DEVICE_0006);
        // ポップアップを閉じる
        OnClose();
    }
}
