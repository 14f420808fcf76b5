/*
 * Controls the parameter area of a sub window: two buttons, the owned and required mana labels and
 * the selection counter, laid out per draw pattern. Setup stores the pattern and callback, toggles
 * the groups for that pattern and then writes the texts. Only the Return pattern is handled, where
 * the left button asks the menu to sort and the right one to send the request. Button clicks are
 * debounced through a flag that Update clears.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// サブウィンドウ内にあるパラメータ表示部分
/// </summary>
public class SubWindowParamGroup : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}

	void OnEnable()
	{
		// Captures the background height only on the first enable that finds it still 0, so later
		// enables keep that first value.
		if (defaultMainBGHeight != 0) return;

		defaultMainBGHeight = mainBG.height;


	}

	void Update ()
	{
		// Clears the click flag each frame, so clicks are accepted at most once between two
		// Updates.
		if (isButtonPush)
		{
			isButtonPush = false;
		}
	}

	void OnDestroy()
	{

	}

	public void Setup(Data_user _user, Data_card _baseCard, MenuGuardianDetail.eDrawPattern _ePattern, System.Action<Hashtable, string> _menuLoadCallback)
	{
		// Without a before-card the second overload is used with null.
		Setup(_user, _baseCard, null, _ePattern, _menuLoadCallback);

	}
	public void Setup(Data_user _user, Data_card _baseCard, Data_card _beforeCard, MenuGuardianDetail.eDrawPattern _ePattern, System.Action<Hashtable, string> _menuLoadCallback)
	{
		// 引数情報の保存
		menuLoadCallback = _menuLoadCallback;
		ePattern = _ePattern;


		// パターンの切り替え
		DrawData(ePattern);

		// データの設定
		SetupData(_user, _baseCard, _beforeCard, ePattern);
	}
	/// <summary>
	/// パターン別にデータの設定
	/// </summary>
	/// <param name="_user">プレイヤー情報.</param>
	/// <param name="_baseCard">ベースのカード情報.</param>
	/// <param name="_ePattern">パターン情報.</param>
	void SetupData(Data_user _user, Data_card _baseCard, MenuGuardianDetail.eDrawPattern _ePattern)
	{
		SetupData(_user, _baseCard, null, ePattern);
	}
	void SetupData(Data_user _user, Data_card _baseCard, Data_card _beforeCard, MenuGuardianDetail.eDrawPattern _ePattern)
	{
		// 左ボタンテキストの設定
		leftButtonLabel = UtilText.GetText("Guardian_Base_Change");

		switch (_ePattern)
		{
			// 返還なら
		case MenuGuardianDetail.eDrawPattern.Return:

			// Owned mana is tinted red with NGUI color tags when the required total exceeds it,
			// e.g. needing 500 with 300 owned gives a red label; nsMana is whatever
			// NecessarySumMana last stored, 0 on first setup.
			possessionManaLabel.text = (nsMana > _user.mana ? "[ff0000]" : "[ffffff]") + GuardiansUtil.GetMana(_user.mana) + "[-]";
			necessaryManaLabel.text = GuardiansUtil.GetMana(nsMana);
			// The count starts at 0 against the configured maximum.
			selectionCountLabel.text = "0/" + Configuration.CARD_SELECT_MAX;
			necessaryManaTitleLabel.text = UtilText.GetText("Common_Sell_Total", "返還合計");
			leftButtonLabel = UtilText.GetText("GuardianList_Sort");// "並び替え";
			rightButtonLabel = UtilText.GetText("Guardian_ReturnStart");// "返還";
			break;
		}
	}

	/// <summary>
	/// 合計マナを更新する
	/// </summary>
	/// <param name="_nsMana"></param>
	public void NecessarySumMana(uint _nsMana)
	{
		// Only the total label and stored value change here; the owned-mana colour is set only in
		// SetupData.
		necessaryManaLabel.text = GuardiansUtil.GetMana(_nsMana);

		nsMana = _nsMana;

		switch (ePattern)
		{
		case MenuGuardianDetail.eDrawPattern.Return:
			rightButtonLabel = UtilText.GetText("Guardian_ReturnStart");//"返還";
			break;
		}
	}

	// 選択数設定
	public void SetSelectCount(int _count)
	{
		// E.g. 3 selected gives "3/" followed by the maximum.
		selectionCountLabel.text = _count + "/" + Configuration.CARD_SELECT_MAX;
	}

	// ---パーツ割り当て処理 ---

	/// <summary>
	/// ガーディアン画面パターン別の画像切り替え
	/// </summary>
	/// <param name="_ePattern"></param>
	void DrawData(MenuGuardianDetail.eDrawPattern _ePattern)
	{
		switch (_ePattern)
		{
			// 返還なら
		case MenuGuardianDetail.eDrawPattern.Return:
			leftButton.gameObject.SetActive(true);
			rightButton.gameObject.SetActive(true);
			selectionGroup.SetActive(true);
			possesionManaGroup.SetActive(true);
			necessaryManaGroup.SetActive(true);
			break;

		}
	}
	// 左ボタン設定
	public Vector3 leftButtonPos
	{
		set { leftButton.transform.localPosition = value; }
		get { return leftButton.transform.localPosition; }
	}
	// 左ボタンラベルセッター
	public string leftButtonLabel
	{
		// The label is looked up on each set; the setter needs a UILabel under the button.
		set { leftButton.GetComponentInChildren<UILabel>().text = value; }
	}

	// 右ボタンラベルセッター
	public string rightButtonLabel
	{
		set { rightButton.GetComponentInChildren<UILabel>().text = value; }
	}

	// 右ボタンの有効化
	public bool rightButtonEnable
	{
		set { rightButton.isEnabled = value; }
	}


	// マナアクティブ
	public bool isPossesionManaActive
	{
		set {possesionManaGroup.SetActive(value);}
		get {return possesionManaGroup.activeSelf;}
	}
	public bool isNecessaryManaActive
	{
		set { necessaryManaGroup.SetActive(value); }
		get { return necessaryManaGroup.activeSelf; }
	}
	public bool isSelectionActive
	{
		set { selectionGroup.SetActive(value); }
		get { return selectionGroup.activeSelf; }
	}

	/// <summary>
	/// Returns false and sets the flag on the first click since the last Update, true for any
	/// further click before Update clears it.
	/// </summary>
	private bool IsButtonPush()
	{
		// 押された後か
		if (isButtonPush) return true;

		isButtonPush = true;
		return false;
	}

	// ボタンプッシュ
	public void OnLeftButtonClicked()
	{
		if (IsButtonPush()) return;

		switch (ePattern)
		{
		case MenuGuardianDetail.eDrawPattern.Return:
			// Asks the owner to open sorting; no Hashtable is passed.
			menuLoadCallback(null, "Sort");

			break;

		}
	}
	public void OnRightButtonClicked()
	{
		if (IsButtonPush()) return;

		switch (ePattern)
		{
		case MenuGuardianDetail.eDrawPattern.Return:
			SoundManager.PlaySE(6u, false);
			// The string is passed to the owner exactly as written, so it must match what the
			// callback checks.
			menuLoadCallback(null, "ApiRequset");

			break;

		}
	}

	// ----- フィールド -----
	/// <summary>
	/// 一番下の背景
	/// </summary>
	[SerializeField]
	[Header("---一番下の背景")]
	UISprite mainBG;

	/// <summary>
	/// 所持マナアクティブ制御用
	/// </summary>
	[Header("---所持マナアクティブ制御用")]
	[SerializeField]
	GameObject possesionManaGroup;

	/// <summary>
	/// 所持マナ
	/// </summary>
	[SerializeField]
	[Header("---所持マナ")]
	UILabel possessionManaLabel;

	/// <summary>
	/// 必要・合計マナアクティブ制御用
	/// </summary>
	[Header("---必要・合計マナアクティブ制御用")]
	[SerializeField]
	GameObject necessaryManaGroup;

	/// <summary>
	/// 必要・合計マナ
	/// </summary>
	[Header("---必要・合計マナ")]
	[SerializeField]
	UILabel necessaryManaLabel;

	/// <summary>
	/// 必要・合計マナのタイトル
	/// </summary>
	[Header("---必要・合計マナのタイトル")]
	[SerializeField]
	UILabel necessaryManaTitleLabel;

	/// <summary>
	/// 選択数グループアクティブ用
	/// </summary>
	[Header("---選択数グループアクティブ用")]
	[SerializeField]
	GameObject selectionGroup;

	/// <summary>
	/// 選択数
	/// </summary>
	[Header("---選択数")]
	[SerializeField]
	UILabel selectionCountLabel;

	/// <summary>
	/// 左側のボタン
	/// </summary>
	[Header("---左側のボタン")]
	[SerializeField]
	UIButton leftButton;

	/// <summary>
	/// 右側のボタン
	/// </summary>
	[Header("---右側のボタン")]
	[SerializeField]
	UIButton rightButton;

	/// <summary>
	/// メニュー遷移コールバック
	/// </summary>
	System.Action<Hashtable, string> menuLoadCallback;

	/// <summary>
	/// 必要合計マナ
	/// </summary>
	uint nsMana = 0;

	/// <summary>
	/// ボタンが押された
	/// </summary>
	bool isButtonPush = false;

	/// <summary>
	/// 進行中の進行パターン
	/// </summary>
	MenuGuardianDetail.eDrawPattern ePattern;

	/// <summary>
	/// 最下部分のウィンドウのデフォルト高さ
	/// </summary>
	int defaultMainBGHeight = 0;
}
