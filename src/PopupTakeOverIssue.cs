/*
 * Asks for a password and requests a takeover code from the user/issuanceCode API. Create builds
 * the shared UI root on first use, keeps it across scene loads and instantiates the prefab under
 * it. Initialize fills the labels from localized text and opens the popup. OnClickSet sends the
 * user id and password, then closes at once. On success the handler passes the returned
 * transfer_code and the entered password to the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 引き継ぎコード発行ポップアップ.
/// </summary>
public class PopupTakeOverIssue : Popup
{
	[SerializeField] private UILabel[] labels;
	[SerializeField] private UIInput inputText;

	/// <summary>
	/// Count of live instances: each new panel gets depth 2200 plus this count, so a second popup
	/// opened over the first gets 2201, and OnDestroy decrements it.
	/// </summary>
	private static int sCnt = 0;

	private bool isSending;
    private UIPanel mPanel;
    private Action<string, string> mCallback;

	private static GameObject sRoot = null;

	// --------------------------------------------------
	// イベント.

	/// <summary>
	/// 生成時.
	/// </summary>
	void Awake()
	{
		mCallback = null;
        mPanel = GetComponent<UIPanel>();
        if (null != mPanel)
        {
            mPanel.depth = 2200 + sCnt;
            sCnt++;
        }
    }

    /// <summary>
    /// 破棄時.
    /// </summary>
    void OnDestroy()
    {
        if (null != mPanel)
        {
            sCnt--;
        }
    }

	// --------------------------------------------------
	// 公開メソッド.

	/// <summary>
	/// 生成.
	/// </summary>
	public static PopupTakeOverIssue Create(Action<string, string> callback)
	{
		if( null == sRoot )
		{
			UnityEngine.Object prefab = Resources.Load("UI/UI Root", typeof(GameObject));
			sRoot = Instantiate(prefab) as GameObject;
			sRoot.name = "UI Root(Popup)";
			DontDestroyOnLoad(sRoot);
		}

		UnityEngine.Object prefabObj = Resources.Load("Popup/PopupTakeOverIssue", typeof(GameObject));
		GameObject gobj = Instantiate(prefabObj) as GameObject;
		Util.Attach(sRoot, gobj);
        
		PopupTakeOverIssue returnObj = gobj.GetComponent<PopupTakeOverIssue>();
		returnObj.Initialize(callback);
		return returnObj;
	}

	// ---------------------------------------------
	// 内部メソッド.

	/// <summary>
	/// 初期化処理.
	/// </summary>
	void Initialize(Action<string, string> callback)
	{
		// labels is indexed by eLabelKind, so the inspector array must follow the enum order:
		// title, tips, close, set.
		GuardiansUtil.SetLabelLL(this.labels[(int)eLabelKind.PopupTitle], Global.GetText("PopUp_TakeOverIssue_Title"), UtilColor.White);
		GuardiansUtil.SetLabelM(this.labels[(int)eLabelKind.LabelTips], Global.GetText("PopUp_TakeOverIssue_Tips"), UtilColor.White);
		GuardiansUtil.SetLabelM(this.labels[(int)eLabelKind.ButtonClose], Global.GetText("Common_Close"), UtilColor.Black);
		GuardiansUtil.SetLabelM(this.labels[(int)eLabelKind.ButtonSet], Global.GetText("PopUp_TakeOverIssue_Set"), UtilColor.Black);

		this.mCallback = callback;

		this.OnOpen ();
	}

	/// <summary>
	/// 戻るボタンを押した時.
	/// </summary>
	public void OnClickClose()
	{
		SoundManager.PlaySE ((uint)SoundManager.eSE.POPUP3);

		this.OnClose ();
	}

	/// <summary>
	/// コード発行を押した時.
	/// </summary>
	public void OnClickSet()
	{
		// Blocks repeat requests until one of the API handlers clears isSending.
		if (this.isSending == true) return;

		SoundManager.PlaySE ((uint)SoundManager.eSE.POPUP4);

		string password = this.inputText.value;

		// nullか空文字.
		if (string.IsNullOrEmpty (password)) return;

		// 短すぎる.
		if (password.Length < 6 && 12 > password.Length) return;

		this.isSending = true;

		Hashtable body = new Hashtable ();

		body ["usr_user_id"] = Global.user.id;
		body ["user_password"] = password;

		Api.Request ("user/issuanceCode", body, this.ApiSuccessIssuanceCode, this.ApiFailedIssuanceCode);

		// Closes without waiting for the response; the handlers below run when it arrives.
		this.OnClose ();
	}

	/// <summary>
	/// 成功時.
	/// </summary>
	void ApiSuccessIssuanceCode(object result)
	{
		this.isSending = false;

		DataBase data = new DataBase (result);
		// The code sits in a nested transfer_data object of the response.
		DataBase transData = new DataBase (data.getValue<object>("transfer_data"));
		string transCode = transData.getValue<string> ("transfer_code");

		mCallback(transCode, this.inputText.value);
	}

	/// <summary>
	/// 失敗時.
	/// </summary>
	IEnumerator ApiFailedIssuanceCode()
	{
		this.isSending = false;

		yield break;
	}

	/// <summary>
	/// ポップアップ用の結果コールバック.
	/// </summary>
	void SendResult(int no)
	{
		this.OnClose ();
	}

	// ラベル種別.
	private enum eLabelKind
	{
		PopupTitle = 0,		// タイトル.
		LabelTips,			// 案内文.
		ButtonClose,		// 閉じるボタン.
		ButtonSet,			// 確認ボタン.
	}
}
