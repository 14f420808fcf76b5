/*
 * Shows a confirmation popup for raising a facility's level. Open fills the title, the level
 * change, the duration, the zill, the required materials and the required stage from one
 * mst_factory_level row. CheckReconstruction then colours each requirement and enables the
 * level-up button only when all of them pass. Pressing level-up runs executionCallback once and
 * closes, while closeCallback fires from closeEnd after any close, including the return button.
 * Open must run before the button handlers, which read factory_level.
 */
using UnityEngine;
using System;

public class MenuReconstructionPopup : Popup
{
    /// <summary>復興確認画面 タイトル用Label</summary>
    [SerializeField]
    [Header("---復興確認画面 タイトル用Label")]
    private UILabel labelTitle;

    /// <summary>復興確認画面 本文用Label</summary>
    [SerializeField]
    [Header("---復興確認画面 本文用Label")]
    private UILabel labelText;

    /// <summary>復興確認画面 施設レベル用Label</summary>
    [SerializeField]
    [Header("---復興確認画面 施設レベル用Label")]
    private UILabel labelFactoryLevel;

    /// <summary>復興確認画面 所要時間用Label</summary>
    [Header("---復興確認画面 所要時間用Label")]
    [SerializeField]
    private UILabel labelCostTime;

    /// <summary>復興確認画面 必要ジル用Label</summary>
    [SerializeField]
    [Header("---復興確認画面 必要ジル用Label")]
    private UILabel labelCostZill;

    /// <summary>復興確認画面 所持ジル用Label</summary>
    [Header("---復興確認画面 所持ジル用Label")]
    [SerializeField]
    private UILabel labelZill;

    /// <summary>復興確認画面 素材Widget</summary>
    [Header("---復興確認画面 素材Widget")]
    [SerializeField]
    private UIWidget widgetMaterial;

    /// <summary>復興確認画面 素材タイトルLabel</summary>
    [Header("---復興確認画面 素材タイトルLabel")]
    [SerializeField]
    private UILabel labelMaterialTitle;

    /// <summary>復興確認画面 必要ジルWidget</summary>
    [SerializeField]
    [Header("---復興確認画面 必要ジルWidget")]
    private UIWidget widgetCostZill;

    /// <summary>復興確認画面 必要条件Widget</summary>
    [Header("---復興確認画面 必要条件Widget")]
    [SerializeField]
    private UIWidget widgetStageId;

    /// <summary>復興確認画面 必要条件用Label</summary>
    [Header("---復興確認画面 必要条件用Label")]
    [SerializeField]
    private UILabel labelStageId;

    /// <summary>復興確認画面 LvアップButton</summary>
    [SerializeField]
    [Header("---復興確認画面 LvアップButton")]
    private UIButton buttonLevelup;

    /// <summary>復興確認画面 必要素材</summary>
    [SerializeField]
    [Header("---復興確認画面 必要素材")]
    private CostMaterial[] costMaterial = new CostMaterial[5];

    /// <summary>オープン後の操作受付</summary>
    private bool isOpenEnd = false;

    private Action executionCallback = null;
    private Action closeCallback = null;
    private mst_factory_level factory_level = null;

    private static readonly Color32 trueColor = UtilColor.White;

	private static readonly Color32 falseColor = new Color32(238, 78, 21, 255);

	void Start()
    {
	}

    void Update()
    {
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
	public void Open(string title, string text, mst_factory_level factory_level, Action executionCallback, Action closeCallback)
	{
        // 各項目の値を差し込む
        this.factory_level = factory_level;
        this.executionCallback = executionCallback;
        this.closeCallback = closeCallback;
        uint zill = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.user_data.zill;

        labelTitle.text = title;
		GuardiansUtil.SetLabelM(labelText, text);
        // Shows the previous and new level. Example: lv 3 with the default format gives "2→3".
        GuardiansUtil.SetLabelM(labelFactoryLevel, string.Format(UtilText.GetText("Common_Before_After", "{0}→{1}"), factory_level.lv - 1u, factory_level.lv));
        this.SetCostTime(factory_level.need_second);
        GuardiansUtil.SetLabelM(labelCostZill, factory_level.need_zill.ToString());
        GuardiansUtil.SetLabelS(labelZill, GuardiansUtil.GetZill(zill).ToString());
		// SetCostMaterial adds each visible row's height to this widget, so the height starts from
		// zero on every Open.
		widgetMaterial.height = 0;
        for (int i = 0; i < 5; i++)
        {
			SetCostMaterial(costMaterial[i], factory_level.GetMaterialId(i), factory_level.GetMaterialCount(i));
        }
		string requiredStage;
		mst_stage stagedata = Global.master<mst_stage>()[(ulong)factory_level.mst_stage_id];
		if (stagedata != null) {
            string strClearAfter = UtilText.GetText("Kingdom_Reconstruction_Clear_Chapter", "章");
            // Example: a stage name with the chapter marker at index 2 keeps its first three
            // characters, ending at the marker, before the clear text is appended.
            int clearIdx = stagedata.stage_name.IndexOf(strClearAfter);
            // A marker not found, or at index 0, leaves the whole stage name.
            if (clearIdx > 0)
            {
                requiredStage = stagedata.stage_name.Substring(0, clearIdx + 1);
            }
			else {
				requiredStage = stagedata.stage_name;
			}
            requiredStage += UtilText.GetText("Kingdom_Reconstruction_Clear", "クリア");
		}
		else {
			// Shows the empty-data text when the stage id has no master row.
			requiredStage = UtilText.GetText("Common_Data_Empty");
		}
		GuardiansUtil.SetLabelM(labelStageId, requiredStage);

        this.CheckReconstruction();

		OnOpen();
	}

	protected override void openEnd() {
		isOpenEnd = true;
	}

	protected override void closeEnd() {
		if (closeCallback != null) {
			closeCallback();
		}
	}

    public void OnLevelUpButtonClicked()
    {
		if (isOpenEnd == false) {
			return;
		}
		// Cleared before the callback runs, so a second press before the close finishes is
		// ignored.
		isOpenEnd = false;
		SoundManager.PlaySE(SoundManager.eSE.TAB);
		if (executionCallback != null) {
            executionCallback();
        }
        //ダイアログを閉じる。
        OnClose();
    }

    public void OnReturnButtonClicked()
    {
		SoundManager.PlaySE(SoundManager.eSE.CANCEL);
        OnClose();
    }

	private void SetCostTime(ulong second)
	{
		// Only Hours, Minutes and Seconds are read, so whole days are not shown. Example: 3725
		// seconds gives 1 hour, 2 minutes and 5 seconds, each with its unit text.
		TimeSpan timeSpan = new TimeSpan(0, 0, (int)second);
        string timeStr = string.Empty;
        // Parts equal to zero are skipped, and a total of zero leaves the label empty.
        if (0 < timeSpan.Hours)
        {
            timeStr = timeStr + timeSpan.Hours.ToString() + UtilText.GetText("Common_DataTime_House", "時間");
        }
        if (0 < timeSpan.Minutes)
        {
            timeStr = timeStr + timeSpan.Minutes.ToString() + UtilText.GetText("Common_DataTime_Minutes", "分");
        }
        if (0 < timeSpan.Seconds)
        {
            timeStr = timeStr + timeSpan.Seconds.ToString() + UtilText.GetText("Common_DataTime_Second", "秒");
        }
		GuardiansUtil.SetLabelM(labelCostTime, timeStr);
    }

	/// <summary>
	/// Shows a row only when the material exists and the count is above zero, growing
	/// widgetMaterial by the row height. Owned amounts are checked through MenuKingdomCommon
	/// instead of being shown.
	/// </summary>
	private void SetCostMaterial(CostMaterial cost, ulong id, uint num)
	{
		mst_material material = Global.master<mst_material>()[id];

		if (material != null && num > 0) {
			cost.rootWidget.gameObject.SetActive(true);
			GuardiansUtil.SetLabelM(cost.labelMaterialName, material.material_name);
			GuardiansUtil.SetLabelM(cost.labelMaterialNum, num.ToString());
			widgetMaterial.height = widgetMaterial.height + cost.rootWidget.height;
			widgetMaterial.topAnchor.absolute = 0;
			widgetMaterial.bottomAnchor.absolute = -widgetMaterial.height;
		}
		else {
			cost.rootWidget.gameObject.SetActive(false);
		}
	}

    public void CheckReconstruction()
    {
		bool possible = true;
		bool check = false;
		// 素材
		for (int i = 0; i < 5; i++)
		{
			check = MenuKingdomCommon.CheckCostMaterial(factory_level.GetMaterialId(i), factory_level.GetMaterialCount(i));
			if (check == false) {
				possible = false;
			}
			SetTextColor(costMaterial[i].rootWidget, check, true);
		}
		// The title reflects the materials only, because possible covers just the loop at this
		// point.
		SetTextColor(labelMaterialTitle, possible);
		// 金額
		check = MenuKingdomCommon.CheckCostZill(factory_level.need_zill);
		if (check == false) {
			possible = false;
		}
		SetTextColor(widgetCostZill, check, true);
		// クリアステージ
		check = MenuKingdomCommon.CheckStageId(factory_level.mst_stage_id);
		if (check == false) {
			possible = false;
		}
		SetTextColor(widgetStageId, check, true);
		// The button is enabled only when materials, zill and the cleared stage all pass.
		buttonLevelup.isEnabled = possible;
    }

	private void SetTextColor( UIWidget widget, bool check, bool isChild = false )
	{
		if ( isChild == false ) {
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
	
	[Serializable]
    private struct CostMaterial
    {
        public UIWidget rootWidget;
        public UILabel labelMaterialName;
        public UILabel labelMaterialNum;
    }
}
