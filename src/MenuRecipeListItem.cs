/*
 * One row of the recipe list, showing the item to be made, its description and how many are held.
 * Initialize fills the labels and links the row to its MenuItemCreate. WaitAtlas, started
 * afterwards, sets the icon once the atlas and sprite are available. Clicks are forwarded back to
 * the MenuItemCreate.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// レシピリストのアイテム
/// </summary>
[AddComponentMenu("Scripts/Menu/MenuRecipeListItem")]
public class MenuRecipeListItem : MenuListItem
{
	/// <summary>
	/// アイコンUISprite
	/// </summary>
	[SerializeField, Header("---アイコンUISprite")]
	private UISprite spriteIcon = null;
	
	/// <summary>
	/// 作成アイテム名
	/// </summary>
	[SerializeField, Header("---作成アイテム名")]
	private UILabel itemNameLabel = null;
	
	/// <summary>
	/// 作成アイテム所持個数
	/// </summary>
	[SerializeField, Header("---作成アイテム所持個数")]
	private UILabel itemNumLabel = null;
	
	/// <summary>
	/// 作成アイテム説明
	/// </summary>
	[SerializeField, Header("---作成アイテム説明")]
	private UILabel itemDescriptionLabel = null;
	
	/// <summary>
	/// アイテムを制御するクラス
	/// </summary>
	private MenuItemCreate parent = null;
	
	/// <summary>
	/// 管理するレシピ
	/// </summary>
	public mst_factory_recipe recipe { get; private set; }
	
	/// <summary>
	/// 説明文の色
	/// </summary>
	public Color32 itemDescriptionColor;
	
	/// <summary>
	/// アイコンのwidthを取得
	/// </summary>
	public float iconWidth {
		// Zero when no icon sprite is assigned.
		get { return this.spriteIcon == null ? 0 : this.spriteIcon.width; }
	}
	
	/// <summary>
	/// アイコンのheightを取得
	/// </summary>
	public float iconHeight {
		get { return this.spriteIcon == null ? 0 : this.spriteIcon.height; }
	}
	
	/// <summary>
	/// 初期化を行う
	/// </summary>
	public void Initialize(UIAtlas atlas, MenuItemCreate parent, mst_factory_recipe recipe)
	{
        this.parent = parent;
        this.recipe = recipe;
        
        // 通常時の説明文の色を設定
        this.itemDescriptionColor = new Color32(191, 191, 191, 255);

		string title = recipe.GetPresentName();
        // The count suffix appears only for counts above one: count 3 gives "Name × 3", and count
        // 1 gives just the name.
        if (1 < recipe.present_count) {
            title = string.Format("{0} × {1}", title, recipe.present_count.ToString());
        }
		GuardiansUtil.SetLabelM(this.itemNameLabel, title);
		GuardiansUtil.SetLabelM(this.itemDescriptionLabel, recipe.GetPresentDescription(), this.itemDescriptionColor);
		GuardiansUtil.SetLabelM(this.itemNumLabel, parent.GetRecipeCurrentNum(recipe).ToString());
	}
    
    public IEnumerator WaitAtlas(UIAtlas _atlas) {
        while(_atlas == null) {
            yield return null;
        }
        
        this.spriteIcon.atlas = _atlas;
        // Reads recipe, so Initialize must run before this coroutine.
        string name = this.recipe.GetPresentTexItemName();
        // Polls each frame until the sprite name exists in the atlas, then assigns it.
        while(_atlas.GetSprite(name) == null) {
            yield return null;
        }
        this.spriteIcon.spriteName = name;
    }
	
	/// <summary>
	/// ボタン押下時処理
	/// </summary>
	public void OnRecipeItemClicked()
	{
		// Without a parent (Initialize not called), the click does nothing, not even the sound.
		if (null != this.parent) {
			SoundManager.PlaySE(ResourceID.SE_DEVICE_0005);
			this.parent.OnRecipeItemClicked(this);
		}
	}
	
	/// <summary>
	/// プレゼント所持数を更新する
	/// </summary>
	public void SetCurrentNum(uint num)
	{
		// Skipped without error when the count label is not assigned.
		if (null == this.itemNumLabel) {
			return;
		}
		
		GuardiansUtil.SetLabelM(this.itemNumLabel, num.ToString());
	}
}
