/*
 * A confirmation popup shown before a gacha draw is run. One of three setup methods (tutorial,
 * premium ore, or friend point) fills the labels, picks which buttons show and stores the
 * callbacks; the premium and friend point setups then open the popup. The execute button either
 * sends the exec request or, when ore is short, closes the popup so the purchase flow runs. A
 * successful response is saved into new-flag storage and appended to a result list, and the popup
 * closes. closeEnd then runs executionCallback if a draw or purchase was chosen, or
 * closeEndCallback otherwise; the flags that choose between them are only ever set to true here.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MenuGachaConfirmation : Popup
{

	[Header("---タイトル用UILabel")]
	[SerializeField]
	private UILabel labelTitle = null;

	[Header("---本文用UILabel")]
	[SerializeField]
	private UILabel labelMainText = null;

	
	[Header("---フレンドポイントガチャベースGameObject")]
	[SerializeField]
	private GameObject gobjFriendPointGacha = null;
	
	[Header("------所持ポイントUILabel")]
	[SerializeField]
	private UILabel labelPossessionPoint = null;
	
	[Header("------１回時の消費ポイントUILabel")]
	[SerializeField]
	private UILabel labelConsumptionPoint = null;
	
	[Header("------連続時のテキストベースGameObject")]
	[SerializeField]
	private GameObject gobjContinuity = null;
	
	[Header("---------連続回数UILabel")]
	[SerializeField]
	private UILabel labelContinuityCount = null;
	
	[Header("---------連続時の消費ポイントUILabel")]
	[SerializeField]
	private UILabel labelConsumptionPointContinuity = null;
	
	[Header("------警告文UILabel")]
	[SerializeField]
	private UILabel labelWarning = null;


	[Header("---プレミアムガチャベースGameObject")]
	[SerializeField]
	private GameObject gobjPremiumGacha = null;
	
	[Header("------所持鉱石UILabel")]
	[SerializeField]
	private UILabel labelPossessionOre = null;
	
	[Header("------消費鉱石UILabel")]
	[SerializeField]
	private UILabel labelConsumptionOre = null;
	
	[Header("------残り回数&警告文UILabel")]
	[SerializeField]
	private UILabel labelCountAndWarning = null;


	[Header("---中央閉じるUIButton")]
	[SerializeField]
	private UIButton buttonCenterClose;
	[SerializeField]
	private UILabel buttonCenterLabel;

	[Header("---左側閉じるUIButton")]
	[SerializeField]
	private UIButton buttonLeftClose;

	[Header("---右側UIButton")]
	[SerializeField]
	private UIButton buttonRight;
	
	[Header("------右側UILabel")]
	[SerializeField]
	private UILabel labelRight;

	/// <summary>
	/// Invoked from closeEnd when isCallbackExec is true; OpenPremium swaps it for the ore charge
	/// callback when the player lacks ore.
	/// </summary>
	Action executionCallback;
	/// <summary>
	/// Receives the DataBase built from the exec response, after the close has been requested.
	/// </summary>
	Action<DataBase> successCallback;
	/// <summary>
	/// Run on close only when nothing was executed; OpenTutorial never assigns it, so it keeps any
	/// earlier value or stays null.
	/// </summary>
	Action closeEndCallback;

	bool isgachaPremium = false;
	/// <summary>
	/// True after OpenTutorial or OpenPremium, false after OpenFriendPoint; also decides whether
	/// the rare gacha event is sent on success.
	/// </summary>
	public bool  is_gachaPremium
	{
		get
		{
			return isgachaPremium;
		}
	}
	ulong execGachaID = 0;
	/// <summary>
	/// Sent as continuity_flag, converted to 1 or 0; the friend point setup always sets it to true.
	/// </summary>
	bool continuity = false;
	/// <summary>
	/// When true, the execute button skips the request and only closes, letting closeEnd run the
	/// purchase callback.
	/// </summary>
	bool isOreMissing = false;
	bool isCallbackExec = false;

	/// <summary>
	/// Grows with each successful response and is never cleared here, so results from several draws
	/// on one instance pile up.
	/// </summary>
	List<Data_gacha_result> gacha_result_list = new List<Data_gacha_result>();
	void Start()
	{
	}

	void Update()
	{
		
	}

	/// <summary>
	/// Opens the popup without configuring anything, showing whatever state a previous setup left.
	/// </summary>
	public void Open()
	{
		OnOpen();
	}
	
	/// <summary>
	/// Configures the tutorial draw but does not call OnOpen, so the caller must open the popup;
	/// only the center button is shown, and it is rewired to execute rather than close.
	/// </summary>
	public void OpenTutorial(Data_gacha data, Action _executionCallback, Action<DataBase> _successCallback)
	{
		isgachaPremium = true;
		uint nowOre = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.user_data.ore;

		buttonLeftClose.gameObject.SetActive(false);
		buttonRight.gameObject.SetActive(false);
		
		gobjFriendPointGacha.SetActive(false);

		buttonCenterClose.gameObject.SetActive(true);
		
		executionCallback = _executionCallback;
		successCallback = _successCallback;
		execGachaID = data.mst_gacha_id;
		
		labelMainText.text = data.gacha_desc;
		
		gobjPremiumGacha.SetActive(true);
		
		labelPossessionOre.text = Global.GetText("Cacha_Now_Orb") + GuardiansUtil.GetOre(nowOre) + Global.GetText("Common_Num");
		labelConsumptionOre.text = Global.GetText("Gacha_One_Turning") + GuardiansUtil.GetOre(data.currency_count) + Global.GetText("Common_Num");
		// The remaining count is fixed at 1 rather than computed from the player's ore.
		labelCountAndWarning.text = Global.GetText("Common_After") + "1" + Global.GetText("Gacha_Able_Summons_Num");
		labelCountAndWarning.color = Color.white;
		
		buttonCenterLabel.text = Global.GetText("Menu_Summons");
		// Edits the first entry of the button's onClick list, so the button needs at least one
		// entry set up in the inspector.
		buttonCenterClose.onClick[0].methodName = "OnGachaEcexClicked";
	}

	public void OpenPremium(Data_gacha data, bool isContinuity, Action _executionCallback, Action _oreChargeCallback, Action<DataBase> _successCallback, Action _endCallback)
	{
		isgachaPremium = true;
		int cardNum = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.card_list.Count;
		uint maxCardNum = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.user_data.max_card;
		uint nowOre = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.user_data.ore;

		buttonCenterClose.gameObject.SetActive(false);
		buttonLeftClose.gameObject.SetActive(false);
		buttonRight.gameObject.SetActive(false);

		gobjFriendPointGacha.SetActive(false);
		
		executionCallback = _executionCallback;
		successCallback = _successCallback;
		closeEndCallback = _endCallback;
		execGachaID = data.mst_gacha_id;
		continuity = isContinuity;
		
		if(isContinuity == true)
		{
			// The title comes from the matching button caption with line breaks removed, so a
			// two-line caption fits on one line.
			labelTitle.text = data.right_btn_txt_big.Replace("\n",string.Empty);
		}else
		{
			labelTitle.text = data.left_btn_txt_big.Replace("\n",string.Empty);
		}
		labelMainText.text = data.gacha_desc;
		
		gobjPremiumGacha.SetActive(true);


		labelPossessionOre.text = Global.GetText("Cacha_Now_Orb") + GuardiansUtil.GetOre(nowOre) + Global.GetText("Common_Num");
		uint ori_useOre;
		// A single draw costs currency_count, a continuous draw currency_count_n.
		if(continuity == false)
		{
			ori_useOre = data.currency_count;
		}else
		{
			ori_useOre = data.currency_count_n;
		}
		// Unlike the owned-ore line, the cost is shown as the raw number without GetOre
		// formatting.
		labelConsumptionOre.text = Global.GetText("Gacha_One_Turning") + ori_useOre + Global.GetText("Common_Num");

		// A full card box blocks drawing: for example, 100 cards with max_card 100 shows only a
		// close button and the red vacancy warning.
		if(maxCardNum <= cardNum)
		{
			buttonCenterClose.gameObject.SetActive(true);
			buttonCenterLabel.text = Global.GetText("Common_Close");
			
			labelCountAndWarning.text = Global.GetText("Gacha_Warning_Vacancy");
			labelCountAndWarning.color = Color.red;
		}else{
		
			buttonLeftClose.gameObject.SetActive(true);
			buttonRight.gameObject.SetActive(true);
			
			// Not enough ore turns the right button into a purchase button and replaces
			// executionCallback, so choosing it leads to charging instead of a draw.
			if (nowOre < ori_useOre)
			{
				labelCountAndWarning.text = Global.GetText("Gacha_Warning_NotOrb");
				labelCountAndWarning.color = Color.red;
				
				labelRight.text = Global.GetText("Common_Purchase");
				isOreMissing = true;
				executionCallback = _oreChargeCallback;
			}else{
				uint ori_executionCount = 0;
				// Guards against dividing by a zero cost; otherwise integer division gives the
				// count, e.g. a limit of 350 with a cost of 100 shows 3.
				if (ori_useOre != 0) {
					ori_executionCount = GuardiansUtil.GetOreLimit (nowOre) / ori_useOre;
				}
				labelCountAndWarning.text = Global.GetText ("Common_After") + ori_executionCount + Global.GetText ("Gacha_Able_Summons_Num");
				labelCountAndWarning.color = Color.white;
				// The remaining-count text is hidden when the chosen mode is discounted.
				if (isContinuity == true) {
					labelCountAndWarning.enabled = (data.discount_flag_n == false);
				} else {
					labelCountAndWarning.enabled = (data.discount_flag == false);
				}
				labelRight.text = Global.GetText ("Menu_Summons");
			}
		}
	
		OnOpen();
	}

	/// <summary>
	/// Configures a friend point draw; the draw is always sent as continuous and gacha_count_n sets
	/// how many draws it performs.
	/// </summary>
	public void OpenFriendPoint(Data_gacha data, Action _executionCallback, Action<DataBase> _successCallback, Action _endCallback)
	{
		isgachaPremium = false;
		int cardNum = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.card_list.Count;
		uint maxCardNum = SingletonMonoBehaviour<MenuUIRoot>.Instance.global.mypage.user_data.max_card;
		uint nowFriendPoint = (SingletonMonoBehaviour<MenuUIRoot>.Instance.global.udata.fp);
		
		buttonCenterClose.gameObject.SetActive(false);
		buttonLeftClose.gameObject.SetActive(false);
		buttonRight.gameObject.SetActive(false);
		
		gobjPremiumGacha.SetActive(false);
		
		executionCallback = _executionCallback;
		successCallback = _successCallback;
		closeEndCallback = _endCallback;
		execGachaID = data.mst_gacha_id;
		continuity = true;
		
		labelTitle.text = data.gacha_name.Replace("\n",string.Empty);
		labelMainText.text = data.gacha_desc;
		
		
		gobjFriendPointGacha.SetActive(true);
		string word_pt = Global.GetText ("Gacha_Point");
		labelPossessionPoint.text = GuardiansUtil.GetFriendPoint(nowFriendPoint) + word_pt;

		uint ori_useFriendPoint;
		ori_useFriendPoint = data.currency_count;
		// Total continuous cost is the unit cost times the draw count, e.g. 200 points times 10
		// draws gives 2000.
		uint ori_useFriendPoint_n = ori_useFriendPoint * data.gacha_count_n;

		labelConsumptionPoint.text = GuardiansUtil.GetFriendPoint(ori_useFriendPoint) + word_pt;
		// The continuous block appears only for more than one draw; a count of 1 shows just the
		// single cost.
		if(1 < data.gacha_count_n)
		{
			gobjContinuity.SetActive(true);
			labelContinuityCount.text = data.gacha_count_n.ToString();
			labelConsumptionPointContinuity.text = GuardiansUtil.GetFriendPoint(ori_useFriendPoint_n) + word_pt;
		}else{
			gobjContinuity.SetActive(false);
		}
		
		// The full-box check comes first, so a full box shows the vacancy warning even when
		// gacha_count_n is also 0.
		if(maxCardNum <= cardNum)
		{
			buttonCenterClose.gameObject.SetActive(true);
			buttonCenterLabel.text = Global.GetText("Common_Close");
			labelWarning.gameObject.SetActive(true);
			labelWarning.text = Global.GetText("Gacha_Warning_Vacancy");
		}else if(data.gacha_count_n == 0)
		{
			labelWarning.gameObject.SetActive(true);
			labelWarning.text = Global.GetText("Gacha_Warning_NotFriendPt");
			buttonCenterClose.gameObject.SetActive(true);
			buttonCenterLabel.text = Global.GetText("Common_Close");
		}else{
			labelWarning.gameObject.SetActive(false);
			buttonLeftClose.gameObject.SetActive(true);
			buttonRight.gameObject.SetActive(true);
			
			// For more than one draw the button shows the count with a continuous caption, e.g. 10
			// followed by that text.
			if (data.gacha_count_n != 1)
			{
				labelRight.text = data.gacha_count_n.ToString() + Global.GetText("Gacha_Continuity_Turning_Button");
			}
			else {
				labelRight.text = Global.GetText ("Menu_Summons");
			}
		}
		
		OnOpen();
	}
	
	protected override void openEnd()
	{
	}
	
	/// <summary>
	/// Runs after the close finishes; isCallbackExec chooses between continuing into the draw or
	/// purchase flow and the plain close callback.
	/// </summary>
	protected override void closeEnd()
	{
		if (isCallbackExec == true) {
			executionCallback();
		} else {
			if(closeEndCallback != null){
				closeEndCallback();
			}
		}
		
	}

	/// <summary>
	/// With ore available it sends the request; with ore missing it sets the flag before closing so
	/// closeEnd invokes the charge callback.
	/// </summary>
	public void OnGachaEcexClicked()
	{
		if (isOreMissing == false) {
			SoundManager.PlaySE(6);
			CallGachaExecApi (successCallback, continuity);
		} else {
			isCallbackExec = true;
			OnClose();
		}
	}

	private void CallGachaExecApi(Action<DataBase> _success, bool isContinuity){

		Hashtable param = new Hashtable();
		param["usr_user_id"] = Global.user.id;
		param["mst_gacha_id"] = execGachaID;
		param["continuity_flag"] = Convert.ToUInt32(isContinuity);

		string apistr = "gacha/exec";
		// During the gacha tutorial step the tutorial endpoint is used, with the same parameters.
		if (TutorialManager.isNowProgress (TutorialManager.eDegreeOfProgress.Gacha))
			apistr = "tutorial/gachaExec";
		
		Api.Request(
			apistr,
			param,
			(object result) => {
				// The tutorial is notified before the response is parsed.
				if (TutorialManager.isNowProgress (TutorialManager.eDegreeOfProgress.Gacha))
					SingletonMonoBehaviour<MenuTutorial>.Instance.GachaSuccess();
			    var dataBase = new DataBase(result);
			    var gacha_results = dataBase.CreateList<Data_gacha_result>("get_list");
			    // Load must come before AddList and Save, so new results are merged with the
			    // stored flags rather than overwriting them.
			    var flagControl = new UtilNewFlagControl();
                flagControl.Load();
                flagControl.AddList(gacha_results);
                flagControl.Save();
                flagControl = null;
                gacha_result_list.AddRange(gacha_results);
                if (isgachaPremium)
                    FoxManager.SendEvent(FoxManager.eFoxEvent.RareGacha);
                // The flag is set before OnClose so that closeEnd runs executionCallback; _success
                // is called afterward with the parsed data.
                isCallbackExec = true;
                OnClose();
                if (_success != null)
                    _success(dataBase);
            },
			failed
		);
	}
	
	/// <summary>
	/// Failure handler passed to the request; it ends at once and leaves isCallbackExec unchanged.
	/// </summary>
	private IEnumerator failed()
	{
		yield break;
	}

	// 閉じるボタン
	public void Close()
	{
		// The sound plays before the tutorial check, so it plays even when the close is ignored.
		SoundManager.PlaySE(7);

		// チュートリアル進行中だったら処理しない
		if( TutorialManager.isNowProgress(TutorialManager.eDegreeOfProgress.Gacha) )
		{
			return ;
		}
		OnClose();
	}

	public List<Data_gacha_result> GetGachaResult()
	{
		// Returns the list itself rather than a copy, so later draws on this instance also show up
		// through it.
		return gacha_result_list;
	}
}
