/*
 * Drives the help menu screen: on start it registers itself with the menu root, sets the header
 * and the eight button labels, and caches the user-policy component. Each public handler is wired
 * to a button and plays a sound before it opens a web page object, a popup, an external screen or
 * a share URL. The purchase-status handler sends an API request, and its success and failure
 * callbacks both clear the shared isApiSending flag, so only one such request is in flight at a
 * time.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;

public class MenuGZ_Help : MenuBehaviour {

	#region UIMenuSystem
	/// <summary>
	/// Indexed by eLabelKind in Start, so it needs at least eight entries in the enum's order;
	/// fewer entries make Start throw an IndexOutOfRangeException.
	/// </summary>
	public UILabel[] labels;

	/// <summary>
	/// Each member's integer value is its slot in labels, so reordering members changes which label
	/// gets which text.
	/// </summary>
	enum eLabelKind
	{
		ButtonPlayingManual,
		ButtonBillingHistory,
		ButtonAgreement,
		ButtonPrivacyPolicy,
		ButtonCopyright,
		ButtonArchive,
		ButtonTakeOver,
		ButtonGameCenter,
	}

	#endregion

	#region WebView

	[SerializeField, Header("---WEBVIEWクラス---")]
	MenuWebPlayingManual webPlayingManual;

	[SerializeField]
	MenuWebAgreement webAgreement;

	[SerializeField]
	MenuWebPrivacyPolicy webPrivacyPolicy;

	[SerializeField]
	MenuWebCopyright webCopyright;

	[SerializeField, Header("")]
	GameObject gameCenterObj;

	#endregion

	#region Private
	/// <summary>
	/// Set when a purchase-status request goes out and cleared by either API callback; while it is
	/// set, further purchase button presses send nothing.
	/// </summary>
	private bool isApiSending;
	/// <summary>
	/// Fetched from obj in Start, so the user-policy button depends on Start having run and on obj
	/// carrying that component.
	/// </summary>
	private MenuUserPolicy mup;
	#endregion

	public GameObject obj;
	
	#region MonoBehaviour

	void Awake()
	{
		base.Awake ();
		this.isApiSending = false;
	}
	
	// Use this for initialization
	void Start () {
		base.Start ();

		menuRoot.PushMenu (this);

		header = UtilText.GetText ("Common_Help");
		menuRoot.global.SetHeader (header);
		
		//ButtonLabel
		GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonPlayingManual], Global.GetText("MenuHelp_ButtonLabel_PlayingManual"), UtilColor.Black);
		GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonBillingHistory], Global.GetText("MenuHelp_ButtonLabel_BillingHistory"), UtilColor.Black);
		GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonAgreement], Global.GetText("MenuHelp_ButtonLabel_Agreement"), UtilColor.Black);
		GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonPrivacyPolicy], Global.GetText("MenuHelp_ButtonLabel_PrivacyPolicy"), UtilColor.Black);
		GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonCopyright], Global.GetText("MenuHelp_ButtonLabel_Copyright"), UtilColor.Black);
		GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonArchive], Global.GetText("MenuHelp_ButtonLabel_RecMovie"), UtilColor.Black);
		GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonTakeOver], Global.GetText("MenuHelp_ButtonLabel_TakeOver"), UtilColor.Black);
		GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonGameCenter], Global.GetText("MenuHelp_ButtonLabel_GameCenter"), UtilColor.Black);

		mup = obj.GetComponent<MenuUserPolicy> ();

		// The Game Center button object is hidden every time this screen starts.
		gameCenterObj.SetActive (false);
	}
	#endregion

	#region MonoBehaviourなしのボタンイベントたち
	/// <summary>
	/// 遊び方ボタンが押された
	/// </summary>
	public void OnHowToPlayButtonClicked()
	{		
		Debug.Log ("遊び方ボタンが押されました");
		SoundManager.PlaySE (5);

		webPlayingManual.CreateObject ();
	}	
	
	/// <summary>
	/// 利用規約 ボタンが押された
	/// </summary>
	public void OnUserPolicyButtonClicked()
	{
		Debug.Log ("利用規約ボタンが押されました");
		SoundManager.PlaySE (5);

		mup.CreateObject ();
	}	
	
	/// <summary>
	/// コピーライト ボタンが押された
	/// </summary>
	public void OnCopyrightButtonClicked()
	{		
		Debug.Log ("コピーライトボタンが押されました");
		SoundManager.PlaySE (5);

		webCopyright.CreateObject ();
	}

	/// <summary>
	/// 購入情報ボタンが押された
	/// </summary>
	public void OnPurchaseInformationButtonClicked()
	{
		Debug.Log ("購入情報ボタンが押されました");
		SoundManager.PlaySE (5);

		// The sound plays before this check, so a repeated press while a request is pending still
		// clicks but sends nothing.
		if (this.isApiSending)	{return;}
		this.isApiSending = true;

		Hashtable param = new Hashtable ();
		// The request carries only the current user's id.
		param ["usr_user_id"] = Global.user.id;

		// The response goes to ApiSuccessPurchaseStatus or ApiFailedPurchaseStatus, and both of
		// them reset isApiSending.
		Api.Request (
			"purchase/status", 
			param,
			this.ApiSuccessPurchaseStatus,
			this.ApiFailedPurchaseStatus);
	}

	/// <summary>
	/// プライバシーポリシーボタンが押された
	/// </summary>
	public void OnPrivacyPolicyButtonClicked()
	{		
		Debug.Log ("プライバシーポリシーボタンが押されました");
		SoundManager.PlaySE (5);

		webPrivacyPolicy.CreateObject ();
	}

	/// <summary>
	/// 動画ボタンが押された
	/// </summary>
	public void OnArchiveButtonClicked()
	{
		SoundManager.PlaySE (6);

		// Hands control to the external video SDK's play screen; this handler uses sound 6, while
		// the other handlers use 5.
		Beltelio.Lobi.SDK.LobiRecBridge.PresentLobiPlay();

		Debug.Log ("動画が押されました");
	}

	/// <summary>
	/// 引き継ぎ
	/// </summary>
	public void OnTakeOverClicked()
	{
		SoundManager.PlaySE (5);

		// The popup calls CallbackTakeOverIssue with the issued code and path.
		PopupTakeOverIssue.Create(this.CallbackTakeOverIssue);
	}

	/// <summary>
	/// GameCenter
	/// </summary>
	public void OnGameCenterClicked()
	{
		SoundManager.PlaySE (5);

		RankingUtility.ShowAchievementsUI();
	}

	public void OnClicked () {
		SoundManager.PlaySE (5);

		// The id is the text after the first underscore in the pressed button's name. For example,
		// a button named Share_1 gives 1 and takes the LINE branch. A name with no underscore, or
		// one whose part is non-numeric or out of byte range, throws before the switch.
		byte btnID = byte.Parse(UIButton.current.name.Split('_')[1]);
		Debug.Log ("ButtonID : " + btnID.ToString ());

		switch (btnID)
		{
		case 0:
			//Twitter
			Debug.Log ("Twitter");
			Application.OpenURL 
				(
					"http://twitter.com/intent/tweet?" + 
					"text=" + WWW.EscapeURL // メッセージ
					("みんなで一緒にGZ！%0D%0A蟹" // 改行は%0D%0A
					+ 
					" " +  // ハッシュタグの前には半角スペース
					"#GZ") // ハッシュタグ
				);

			break;
		case 1:
			//Line
			Debug.Log ("Line");
			// The message is escaped as UTF-8 and appended after the LINE share path.
			Application.OpenURL
				("http://line.naver.jp/R/msg/text/?" 
				 	+ WWW.EscapeURL ("みんなで一緒にGZ！%0a蟹", Encoding.UTF8));
			break;
		case 2:
			//Mail
			Debug.Log ("Mail");
			string address = "kanikani@kani.kani";
			string subject = "【重要】みんな蟹";
			string message = "アナタの蟹、どこから？%0D%0A私は鼻から";

			// Opens the device's mail handler with the address, subject and body placed in a
			// mailto URL.
			Application.OpenURL 
				("mailto:" + address + 
					"?subject=" + 
					subject + 
					"&body=" + 
					message);
			break;
		// Any other id does nothing beyond the sound and the log line.
		default :
			break;
		}
	}
	#endregion

	#region 諸作業場所

	/// <summary>
	/// The body is laid out as the success text, a blank line, the code line, the path line, a
	/// blank line, then the closing message; the code and the path each follow their localized
	/// label.
	/// </summary>
	private void CallbackTakeOverIssue (string code, string path)
	{
		string body = Global.GetText ("PopUp_TakeOverIssue_Success");
		body += "\n\n" + Global.GetText ("PopUp_TakeOverIssue_Code") + code.ToString ();
		body += "\n" + Global.GetText ("PopUp_TakeOverIssue_Path") + path.ToString ();
		body += "\n\n" + Global.GetText ("PopUp_TakeOverIssue_Message");

		// No callback is passed for the OK button.
		PopupAlert.CreateOk (Global.GetText ("PopUp_TakeOverIssue_Title"), body, null);
	}

	private void ApiSuccessPurchaseStatus (object result)
	{
		this.isApiSending = false;
		
		// Wraps the raw API result so its fields can be read by key.
		DataBase jsn = new DataBase (result);
		
		// Both counts are read as uint and passed unchanged to the purchase-history popup.
		uint free = jsn.getValue<uint>("free");
		uint purchased = jsn.getValue<uint>("purchased");

		PopupBuyHistory.Create (free, purchased);
	}

	private IEnumerator ApiFailedPurchaseStatus ()
	{
		// Only clears the busy flag so the button can send again; nothing is shown to the user
		// from here.
		this.isApiSending = false;
		yield break;
	}
	#endregion
}
