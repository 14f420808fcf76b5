/*
 * A popup where the player enters a code: a campaign code when opened with 0, otherwise a friend
 * invite code. OnClickSend sends the text to the matching API with the user id. A success shows an
 * OK alert whose callback closes the popup, and a failure only clears the sending flag so the code
 * can be sent again.
 */
using UnityEngine;
using System.Collections;

public class MenuPopupCampaign : MonoBehaviour {
	/// <summary>
	/// Each value is an index into labels, so the inspector order must match and there must be at
	/// least four labels.
	/// </summary>
	private enum eLabelKind {
		PopupTitle, 
		CaptionTapInput,
		ButtonCancel,
		ButtonSend,
	}

	public UILabel[]	labels = null;
	[SerializeField]
	private UIInput	inputText;

	private bool		isSending = false;
	/// <summary>
	/// 0 selects the campaign mode; any other value selects the invite mode.
	/// </summary>
	private int			buttonNum = 0;

	private string		campaignCode = string.Empty;

	// Use this for initialization
	void Start () {
		GuardiansUtil.SetLabelM( labels[(int)eLabelKind.CaptionTapInput], Global.GetText("PopUp_Campaign_TapInput"), UtilColor.White );
		GuardiansUtil.SetLabelM( labels[(int)eLabelKind.ButtonSend], Global.GetText("PopUp_Common_Send"), UtilColor.White );
		GuardiansUtil.SetLabelM( labels[(int)eLabelKind.ButtonCancel], Global.GetText("PopUp_Common_Cancel"), UtilColor.Black );
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnEnable()
	{
	}

	public void Open( int _buttonNum )
	{
		buttonNum = _buttonNum;
		// Clears the previous input and the sending flag each time the popup opens; the title is
		// chosen by mode.
		inputText.value = string.Empty;

		if( buttonNum == 0 ){
			GuardiansUtil.SetLabelLL( labels[(int)eLabelKind.PopupTitle], Global.GetText("PopUp_Campaign_Title"), UtilColor.White );
		}
		else
		{
			GuardiansUtil.SetLabelLL( labels[(int)eLabelKind.PopupTitle], Global.GetText("PopUp_FriendInviteCode_Title"), UtilColor.White );
		}

		this.gameObject.SetActive ( true );

		isSending = false;
		
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
	}

	public void OnClickSend()
	{
        // Ignores taps while a request is in flight.
        if (isSending) return;

        SoundManager.PlaySE( SoundDataName.SE.SE_006 );

		campaignCode = inputText.value;

		// Empty input returns before isSending is set, so the button stays usable.
		if( string.IsNullOrEmpty( campaignCode ) ){
			return;
		}

        isSending = true;

        Hashtable hash = new Hashtable();

        hash["usr_user_id"] = Global.user.id;

		if( buttonNum == 0 )
		{
	        //リワード情報
	        hash["campaign_code"] = campaignCode;

	        Api.Request("campaign/receive", hash, ApiSuccessCampaignReceive, ApiFailedCampaignReceive );
		}
		else
		{
	        //リワード情報
	        hash["invite_id"] = campaignCode;

	        Api.Request("invite/regist", hash, ApiSuccessCampaignReceive, ApiFailedCampaignReceive );
		}
	}

	public void OnClickClose()
	{
		SoundManager.PlaySE( SoundDataName.SE.SE_007 );

		Close ();
	}

	/// <summary>
	/// Both modes share this success handler and message.
	/// </summary>
	private void ApiSuccessCampaignReceive(object obj)
	{
        isSending = false;

		PopupAlert.CreateOk( string.Empty, "キャンペーンアイテムを受け取りました", SendResult );
	}
	
	/// <summary>
	/// The popup stays open after a failure.
	/// </summary>
	private IEnumerator ApiFailedCampaignReceive()
	{
        isSending = false;
		yield break;
	}

	/// <summary>
	/// 紹介コード送信結果
	/// </summary>
	/// <param name="no">No.</param>
	void SendResult( int no )
	{
		// Runs when the success alert is confirmed, whatever button number it passes.
		Close();
	}
}
