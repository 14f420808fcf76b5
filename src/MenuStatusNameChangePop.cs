/*
 * Runs a popup for changing the player's name. Open and InitPop both only call OnOpen; when the
 * base Popup calls openEnd, the current name is captured and written into the input, and from then
 * on Update enables OK and hides the warning only while the input is non-empty. Cancel restores
 * the captured name and closes. Register closes at once when the name is unchanged; otherwise it
 * posts user/edit and, in the reply, updates the page data, saves and shows the new name, closes
 * and shows an alert.
 */
using UnityEngine;
using System.Collections;
using RaldeZa;

public class MenuStatusNameChangePop : Popup 
{
	[SerializeField] private UIInput input;
	[SerializeField] private UILabel warrning;
	
	[SerializeField, Header("---OKButton")]private UIButton okButton;

	/// <summary>
	/// Keeps Update from reading the input before openEnd has put the current name into it.
	/// </summary>
	private bool isOpenEnd = false;

	/// <summary>
	/// The name as it was when the popup finished opening; used to detect "unchanged" and to
	/// restore on cancel.
	/// </summary>
	private string oldName = string.Empty;

	public void Open()
	{
		OnOpen();
	}

	void Update()
	{
		if( !isOpenEnd )
			return;
		bool input_n1 = input.value.Length > 0;
		okButton.isEnabled = input_n1;
		warrning.enabled = !input_n1;
	}

	public void InitPop()
	{
		OnOpen();
	}

	protected override void openEnd()
	{
		oldName = Global.user.name;
		input.value = Global.user.name;
		warrning.enabled = false;
		isOpenEnd = true;
	}

	public void OnClickCancel()
	{
		SoundManager.PlaySE(SE.SE_007_Cancel);
		input.value = oldName;
		OnClose();
	}

	public void OnClickedRegister()
	{
		SoundManager.PlaySE(SE.SE_005_OK);

		// An unchanged name sends no request.
		if( input.value == oldName )
		{
			OnClose();
		}else
		{
			Hashtable hash = new Hashtable();
			hash["usr_user_id"] = Global.user.id;

			// An emptied input is reset to the old name, so that name is what gets sent.
			if( input.value.Length <= 0 )
			{
				input.value = oldName;
			}
			hash["user_name"] = input.value;

			Api.Request( "user/edit", hash, (result) =>
				{
					DataBase responsJson = new DataBase(result);

					MenuUIRoot.Instance.global.mypage.UpdateData( responsJson, Api_mypage.eUpdateType.User_data );

					// The local user, its saved copy and the displayed name change only inside the
					// reply callback, after the server has answered.
					Global.user.name = input.value;
					Global.user.Save();
					MenuUIRoot.Instance.global.SetUserName( Global.user.name );

					OnClose();
					PopupAlert.CreateOk( Global.GetText("Status_Name_Change"), Global.GetText("Status_Name_Change_Message"), null );
				});
		}
	}
}
