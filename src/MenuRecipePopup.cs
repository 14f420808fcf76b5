/*
 * Shows a confirmation popup for producing a recipe's result from materials and zill, and lets the
 * user press the create button many times in a row. Open copies the owned zill and material counts
 * into local state, and each press takes the costs off those copies and adds to a pending count.
 * Each press also spawns a short effect and checks again whether one more creation fits. Update
 * commits the pending count in one batch through executionCallback once no press has come for
 * CONTINUE_TIME, and the return button commits it before closing. Open with a recipe must run
 * before the button handlers, which read factory_recipe and the costMaterial entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MenuRecipePopup : Popup
{
    /// <summary>精製確認画面 タイトル用Label</summary>
    [SerializeField]
    [Header("---精製確認画面 タイトル用Label")]
    private UILabel labelTitle;

    /// <summary>精製確認画面 精製物項目位置</summary>
    [Header("---精製確認画面 精製物項目位置")]
    [SerializeField]
    private Transform transformRecipe;

    /// <summary>精製確認画面 精製物アイコンSprite</summary>
    [Header("---精製確認画面 精製物アイコンSprite")]
    [SerializeField]
    private UISprite spriteRecipeIcon;

    /// <summary>精製確認画面 精製物名用Label</summary>
    [Header("---精製確認画面 精製物名用Label")]
    [SerializeField]
    private UILabel labelRecipeName;

    /// <summary>精製確認画面 精製物個数用Label</summary>
    [Header("---精製確認画面 精製物個数用Label")]
    [SerializeField]
    private UILabel labelRecipeNum;

    /// <summary>精製確認画面 精製物説明用Label</summary>
    [SerializeField]
    [Header("---精製確認画面 精製物説明用Label")]
    private UILabel labelRecipeDescription;

    /// <summary>精製確認画面 必要ジル用Label</summary>
    [Header("---精製確認画面 必要ジル用Label")]
    [SerializeField]
    private UILabel labelCostZill;

    /// <summary>精製確認画面 所持ジル用Label</summary>
    [Header("---精製確認画面 所持ジル用Label")]
    [SerializeField]
    private UILabel labelZill;

    /// <summary>精製確認画面 必要素材</summary>
    [SerializeField]
    [Header("---精製確認画面 必要素材")]
    private CostMaterial[] costMaterial = new CostMaterial[5];

	/// <summary>精製確認画面 必要素材Widget</summary>
	[SerializeField]
	[Header("---精製確認画面 必要素材Widget")]
	private UIWidget widgetMaterial;

    /// <summary>精製確認画面 精製Button</summary>
    [Header("---精製確認画面 精製Button")]
    [SerializeField]
    private UIButton buttonCreate;

    /// <summary>精製確認画面 精製ボタンlabel</summary>
    [Header("---精製確認画面 精製ボタンlabel")]
    [SerializeField]
    private UILabel labelButtonCreate;

    /// <summary>精製確認画面 精製精製エフェクトPrefab</summary>
    [Header("---精製確認画面 精製精製エフェクトPrefab")]
    [SerializeField]
    private GameObject prefCreateEffect;

    /// <summary>精製確認画面 精製加算数値エフェクトPrefab</summary>
    [SerializeField]
    [Header("---精製確認画面 精製加算数値エフェクトPrefab")]
    private GameObject prefAddNumEffect;

	/// <summary>オープン後の操作受付</summary>
	private bool isOpenEnd = false;

	/// <summary>
	/// buttonClickedCallback receives the running owned count after every press. executionCallback
	/// receives how many creations were batched since the last commit.
	/// </summary>
	private Action<uint> buttonClickedCallback = null;
	private Action<uint> executionCallback = null;
    private mst_factory_recipe factory_recipe = null;
	private MultiAtlas reciipeAtlas = null;
    /// <summary>
    /// A snapshot of the user's zill taken in Open. Only this popup's copy is lowered on each
    /// press, for display and checks.
    /// </summary>
    private uint currentZill = 0;
	private uint currentRecipeNum = 0;
	/// <summary>
	/// Counts presses not yet passed to executionCallback. It is reset to zero after every commit.
	/// </summary>
	private uint createNum = 0;
	/// <summary>
	/// Time of the last press, or of Open. Update measures CONTINUE_TIME from this value.
	/// </summary>
	private float continueTime = 0.0f;

    private static readonly Color32 trueColor = UtilColor.White;
    private static readonly Color32 falseColor = UtilColor.Red;

	/// <summary>
	/// Example: presses at t=1.0 and t=1.3 leave createNum at 2, and the first Update with
	/// Time.time at or past 1.8 commits both at once.
	/// </summary>
	private const float CONTINUE_TIME = 0.5f;				// 連続生産する間隔
	private const int MAX_EFFECT_NUM = 3;					// エフェクト同時発生数
	private const float EFFECT_DISP_TIME = 0.5f;			// エフェクト表示する時間
	/// <summary>
	/// Each entry pairs the time an effect group was spawned with its root object. Update destroys
	/// entries older than EFFECT_DISP_TIME, and a press evicts the oldest entries so no more than
	/// MAX_EFFECT_NUM remain.
	/// </summary>
	private List<KeyValuePair<float, GameObject>> effectList = new List<KeyValuePair<float, GameObject>>();	// エフェクトリスト

	void Start()
	{

	}

    void Update()
    {
		// Commits only when something is pending and the gap since the last press has reached
		// CONTINUE_TIME, so every press restarts the wait.
		if (createNum > 0 && Time.time - continueTime >= CONTINUE_TIME) {
			// 一定時間で精製確定
			if (executionCallback != null) {
				executionCallback(createNum);
			}
			createNum = 0;
		}
		// The index advances only when nothing was removed, because removing shifts the next entry
		// into the current slot.
		for (int i = 0; i < effectList.Count; ) {
			KeyValuePair<float, GameObject> eff = effectList[i];
			if (Time.time - eff.Key >= EFFECT_DISP_TIME) {
				DestroyImmediate(eff.Value);
				effectList.Remove(eff);
			} else {
				i++;
			}
		}
    }

	/// <summary>
	/// アニメーション付きのWindowを開く。
	/// </summary>
	public void Open()
	{
		OnOpen();
	}

	/// <summary>
	/// アニメーション付きのWindowを開く。
	/// </summary>
	public void Open(string title, string buttonString,
					 uint currentRecipeNum, mst_factory_recipe factory_recipe,
					 MultiAtlas reciipeAtlas,
					 Action<uint> buttonClickedCallback, Action<uint> executionCallback)
	{
        //各項目の値を差し込む
        this.factory_recipe = factory_recipe;
		this.currentRecipeNum = currentRecipeNum;
		this.reciipeAtlas = reciipeAtlas;
		this.executionCallback = executionCallback;
		this.buttonClickedCallback = buttonClickedCallback;
        string presentName = factory_recipe.GetPresentName();
        // Example: a present_count of 3 shows the name followed by " × 3". A count of 1 shows the
        // plain name.
        if (factory_recipe.present_count > 1) {
            presentName = string.Format("{0} × {1}", presentName, factory_recipe.present_count.ToString());
        }
        GuardiansUtil.SetLabelM(labelRecipeName, presentName);
        GuardiansUtil.SetLabelM(labelRecipeDescription, factory_recipe.GetPresentDescription());
		string spriteName = factory_recipe.GetPresentTexItemName();
		// The icon's atlas is chosen by the recipe's present category through the MultiAtlas
		// passed in.
		spriteRecipeIcon.atlas = reciipeAtlas.GetAtlas(factory_recipe.present_cd, spriteName);
		spriteRecipeIcon.spriteName = spriteName;
        currentZill = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.user_data.zill;

		labelTitle.text = title;
		GuardiansUtil.SetLabelM(labelButtonCreate, buttonString, UtilColor.Black);
		GuardiansUtil.SetLabelM(labelCostZill, factory_recipe.need_zill.ToString());

		// SetCostMaterial adds each visible row's height to this widget, so the height must start
		// from zero on every Open.
		widgetMaterial.height = 0;
        // The recipe has five material slots, and costMaterial needs at least five entries to
        // match.
        for (int i = 0; i < 5; i++)
        {
			SetCostMaterial(costMaterial[i], factory_recipe.GetMaterialId(i), factory_recipe.GetMaterialCount(i));
        }
		// Labels are filled from the fresh counts before CheckCreate colours them and sets the
		// button state.
		UpdateNumLabel();

        CheckCreate();
		// Any pending count left from an earlier opening is cleared here without being passed to
		// executionCallback.
		createNum = 0;
		continueTime = Time.time;

		OnOpen();
	}

	protected override void openEnd() {
		isOpenEnd = true;
	}

	protected override void closeEnd() {
	}

	public void OnCreateButtonClicked()
	{
		// Presses are ignored until the open animation has reached openEnd.
		if (isOpenEnd == false) {
			return;
		}
		SoundManager.PlaySE(SoundManager.eSE.TAB);
		// 各項目の値を減らす
		currentZill -= factory_recipe.need_zill;
		// Restarts the batching timer, so Update waits another CONTINUE_TIME before committing.
		continueTime = Time.time;
		for (int i = 0; i < 5; i++) {
			costMaterial[i].currentNum -= factory_recipe.GetMaterialCount(i);
		}
		createNum++;
		// Example: 10 owned and a present_count of 2 gives 12, which is shown and passed to
		// buttonClickedCallback.
		currentRecipeNum += factory_recipe.present_count;
		if (buttonClickedCallback != null) {
			buttonClickedCallback(currentRecipeNum);
		}
		// Effects are spawned only when both prefabs are assigned. The counting above happens
		// either way.
		if ((prefCreateEffect != null) && (prefAddNumEffect != null)) {
			// Both effects go under one group object, so a single DestroyImmediate removes them
			// together.
			GameObject groupObj = new GameObject();
			Util.Attach(transformRecipe, groupObj.transform);
			GameObject createObj = Instantiate(prefCreateEffect, transformRecipe.position, transformRecipe.rotation) as GameObject;
			GameObject addNumObj = Instantiate(prefAddNumEffect, labelRecipeNum.transform.position, labelRecipeNum.transform.rotation) as GameObject;
			createObj.transform.parent = groupObj.transform;
			addNumObj.transform.parent = groupObj.transform;
			// Scale is reset after reparenting, so the effects keep their own size under the
			// group.
			createObj.transform.localScale = Vector3.one;
			addNumObj.transform.localScale = Vector3.one;
			UILabel numLabel = addNumObj.GetComponentInChildren<UILabel>();
			numLabel.text = string.Format("+{0}", factory_recipe.present_count);
			// Evicts from the oldest end until there is room. With a limit of 3, a fourth press
			// within EFFECT_DISP_TIME destroys the first group at once.
			while (effectList.Count >= MAX_EFFECT_NUM) {
				DestroyImmediate(effectList[0].Value);
				effectList.Remove(effectList[0]);
			}
			effectList.Add(new KeyValuePair<float, GameObject>(Time.time, groupObj));
		}
		UpdateNumLabel();
		CheckCreate();
	}

	public void OnReturnButtonClicked()
	{
		SoundManager.PlaySE(SoundManager.eSE.CANCEL);
		// Commits presses still inside the CONTINUE_TIME wait, so they are passed on before the
		// popup closes.
		if (createNum > 0) {
			if (executionCallback != null) {
				executionCallback(createNum);
			}
			createNum = 0;
		}
		OnClose();
	}

    /// <summary>
    /// Shows a slot only when the material exists in the master data and its count is above zero.
    /// It adds the slot's height to widgetMaterial and loads the owned amount into the slot's
    /// currentNum.
    /// </summary>
    private void SetCostMaterial(CostMaterial cost, ulong id, uint num)
    {
		mst_material material = Global.master<mst_material>()[id];

		if (material != null && num > 0) {
            cost.widgetRoot.gameObject.SetActive(true);
            GuardiansUtil.SetLabelM(cost.labelMaterialName, material.material_name);
            GuardiansUtil.SetLabelM(cost.labelCostNum, num.ToString());
			// Example: two visible rows 40 high give a height of 80, and the bottom anchor is set
			// to -80 under a top anchor of 0.
			widgetMaterial.height = widgetMaterial.height + cost.widgetRoot.height;
			widgetMaterial.topAnchor.absolute = 0;
			widgetMaterial.bottomAnchor.absolute = -widgetMaterial.height;
			string spriteName = GuardiansUtil.GetTexMaterialName(material);
			cost.spriteMaterialIcon.atlas = reciipeAtlas.GetAtlas(3, spriteName);
			cost.spriteMaterialIcon.spriteName = spriteName;

            Data_material targetMaterial = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.material_list.Find(delegate(Data_material x)
            {
                return x.mst_material_id == material.mst_material_id;
            });
            // If the user owns none of the material, currentNum keeps whatever value it already
            // held.
            if (targetMaterial != null) {
				cost.currentNum = targetMaterial.count;
			}
        }
        else {
            cost.widgetRoot.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Colours each requirement white or red and enables the create button only when every check
    /// passes. The stock limit is checked against items when factory_cd is 1 and against jewels
    /// otherwise.
    /// </summary>
    public void CheckCreate()
    {
        bool possible = true;
		if (factory_recipe.factory_cd == 1) {
			// Example: 98 owned plus a present_count of 5 exceeds a limit of 99, which turns the
			// count label red and disables the button.
			if (currentRecipeNum + factory_recipe.present_count > Configuration.MAX_POSSESSION_ITEM)
			{
				possible = false;
            }
		}
		else {
			// 精製先のufh_idも加味してチェック
			uint jewelNum = (uint)SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.jewel_list.Count(n => n.mst_jewel_id != factory_recipe.present_id);
			// Example: 5 other jewels, 3 of this kind and a present_count of 1 give 9, which is
			// compared with MAX_POSSESSION_JEWEL.
			jewelNum += currentRecipeNum + factory_recipe.present_count;
			if (jewelNum > Configuration.MAX_POSSESSION_JEWEL)
			{
				possible = false;
			}
		}
		// The count label reflects only the stock-limit result, because possible is read before
		// the material and zill checks.
		SetTextColor(labelRecipeNum, possible);
        for (int i = 0; i < 5; i++)
        {
			bool check = false;
			// A slot with a required count of 0 always passes, so hidden slots never block
			// creation.
			check = factory_recipe.GetMaterialCount(i) <= costMaterial[i].currentNum;
			if (check == false)
			{
                possible = false;
            }
			SetTextColor(costMaterial[i].widgetRoot, check, true);
		}
        {
			bool check = false;
            check = factory_recipe.need_zill <= currentZill;
            if (check == false)
            {
                possible = false;
            }
			SetTextColor(labelZill, check);
        }

        // The button is enabled only when the stock, every material and the zill checks all
        // passed.
        buttonCreate.isEnabled = possible;
    }

	private void UpdateNumLabel()
	{
		GuardiansUtil.SetLabelM(labelRecipeNum, currentRecipeNum.ToString());
		GuardiansUtil.SetLabelS(labelZill, GuardiansUtil.GetZill(currentZill).ToString());
		for (int i = 0; i < 5; i++)
		{
			GuardiansUtil.SetLabelM(costMaterial[i].labelCurrentNum, costMaterial[i].currentNum.ToString());
		}
	}

	/// <summary>
	/// When isChild is true, every UILabel under the widget is recoloured, such as a whole material
	/// row. Otherwise only labels on the widget's own object are.
	/// </summary>
	private void SetTextColor( UIWidget widget, bool check, bool isChild = false )
	{
		if ( !isChild ) {
			foreach( UILabel l in widget.GetComponents<UILabel>())
			{
				l.color = check ? trueColor : falseColor;
			}
		}
		else {
			foreach( UILabel l in widget.GetComponentsInChildren<UILabel>())
			{
				l.color = check ? trueColor : falseColor;
			}
		}
	}

    /// <summary>
    /// CostMaterial is a class, so writes to currentNum through costMaterial[i] persist.
    /// NonSerialized keeps that runtime count out of the serialized inspector data.
    /// </summary>
    [Serializable]
    private class CostMaterial
    {
        public UIWidget widgetRoot;
        public UISprite spriteMaterialIcon;
        public UILabel labelMaterialName;
        public UILabel labelCostNum;
		public UILabel labelCurrentNum;
		[NonSerialized]
		public uint currentNum;
	}
}
