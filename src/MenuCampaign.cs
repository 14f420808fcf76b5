using UnityEngine;

public class MenuCampaign : MenuBehaviour
{
	/// <summary>
	/// ボタン用のラベルが入っている
	/// 0はボタンのキャンペーンコード入力のラベル
	/// 1はボタンの友達招待のラベル
	/// </summary>
	public UILabel[] labels;

	/// <summary>
	/// キャンペーンコード入力ポップ
	/// </summary>
	[SerializeField,Header("---キャンペーンコード入力ポップアップ")]
	private MenuPopupCampaign popupCampaign;

	/// <summary>
	/// ラベルの種類管理用
	/// </summary>
	private enum eLabelKind
	{
		/// <summary>
		/// The values match the indices of labels, so the array order must stay campaign first,
		/// then invite.
		/// </summary>
		ButtonCampaign, //0
		ButtonInvite    //1
	}

	private void Awake()
	{
		base.Awake();
	}

	private void Start()
	{
		base.Start();
		menuRoot.PushMenu( this, null, true );

		//Labelの設定を行う
		GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonCampaign], Global.GetText ("MenuCampaign_CampaignCode"), UtilColor.Black);
		GuardiansUtil.SetLabelM(labels[(int)eLabelKind.ButtonInvite], Global.GetText ("MenuCampaign_Invite"), UtilColor.Black);
	}

	/// <summary>
	/// キャンペーンコードのボタンをクリックした際に呼ばれる
	/// </summary>
	public void OnClickCampaign()
	{
		SoundManager.PlaySE (5);

		//ポップアップを開く
		//0が入力タイプ
		popupCampaign.Open (0);
	}

	/// <summary>
	/// 友達招待ボタンをクリックした際に呼ばれる
	/// </summary>
	public void OnClickInvite()
	{
		SoundManager.PlaySE (6);

		//ポップアップを開く
		//1が招待タイプ
		popupCampaign.Open (1);
	}
}
