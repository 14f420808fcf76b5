/*
 * Help popup on the title screen with four actions: clear temporary battle data, force a data
 * download, write an inquiry mail, and close. Before showing its confirm dialog, each destructive
 * action hides back. Choice 1 carries out the action, choice 2 shows back again, and any other
 * value changes nothing.
 */
using UnityEngine;
using System.Collections;

public class TitleHelpPop : Popup
{
	[SerializeField]
	private GameObject back;
	
	public void Open()
	{
		// Opening only delegates to the Popup base.
		OnOpen();
	}
	
	public void ClikCacheclear()
	{
		SoundManager.PlaySE(5);
		
		// 一時的に戻る
		back.SetActive(false);
		
		PopupAlert.CreateOkNg(Global.GetText("Common_Confirmation"), Global.GetText("Title_Help_Acheclear_Confirmation"),
			idex =>
			{
				// 1 deletes the temporary files; 2 shows back again without deleting anything.
				switch ( idex ){
				case 1:
					
					//戦闘用一時保存ファイルを削除
					var battlePath = System.IO.Path.Combine(Util.GetDocumentPath(), "battle/battledata");
					// Each file is deleted only if it exists, so a missing file is skipped.
					if(FileManager.IsFileExists(battlePath)) {
						FileManager.DeleteFile(battlePath);
					}
					//クエスト情報用一時保存ファイルを削除
					battlePath = System.IO.Path.Combine(Util.GetDocumentPath(), "battle/questdata");
					if(FileManager.IsFileExists(battlePath)) {
						FileManager.DeleteFile(battlePath);
					}
					//リザルト用一時保存ファイルを削除
					BattleManager.DeleteQuestResultSaveData();
					PopupAlert.CreateOk( Global.GetText( "Common_Complete" ),Global.GetText("Title_Help_Acheclear_Confirmation_End"),
						i =>
						{
							// 戻す
							back.SetActive(true);
							// back is restored and the popup closed only after the completion
							// dialog is acknowledged.
							OnClose();
						});
					
					break;
				case 2:
					// 戻す
					back.SetActive(true);
					break;
				default:
					break;
				}
		} );
	}

	/// <summary>
	/// データダウンロードのみ実行
	/// </summary>
	public void ClickDataDownload()
	{
		SoundManager.PlaySE(5);

		// 一時的に戻る
		back.SetActive(false);

		PopupAlert.CreateOkNg(Global.GetText("Common_Confirmation"), Global.GetText("Title_Help_DataDownload"),
			idex =>
			{
				switch (idex)
				{
				case 1:

					// ユーザーバージョンの初期化
					Global.user.Load();
					// The stored mstVersion is reset to 0 and saved before the download folder is
					// removed and the Startup scene is loaded.
					Global.user.mstVersion = 0;
					Global.user.Save();

					// ダウンロードファイルを消す
					if (FileManager.IsDirectoryExists(Util.GetDownloadDataPath()))
					{
						FileManager.DeleteDirectory(Util.GetDownloadDataPath());
					}

					StartCoroutine(DataDownload());
					break;
				case 2:

					// 戻す
					back.SetActive(true);
					break;
				default:
					break;
				}
			});
	}
	private IEnumerator DataDownload()
	{
		// Half-second fade-out, then the Startup scene replaces this one; the popup is not closed
		// first.
		Fade.Out(0.5f, Color.black);
		while (Fade.isFade)
		{
			yield return null;
		}
		App.LoadLevel("Startup");
	}
	public void ClickInquiry()
	{
		SoundManager.PlaySE(6);

		string m_strAdress = Global.GetText("Title_Help_Inquiry_Adress");
		string line = "\n";
		string m_strCaution = Global.GetText("Title_Help_Inquiry_Caution") + line;
		
		string m_strTitle = Global.GetText("Title_Help_Inquiry_Title");
		string m_strTitle2 = "  ";
		string m_strSubject;
		System.DateTime nowTime;
		nowTime = System.DateTime.Now;
		// The subject is the title text, two spaces, and the current local time in the format
		// yyyy/M/d HH:mm:ss.
		m_strSubject = m_strTitle + m_strTitle2 + nowTime.ToString("yyyy/M/d HH:mm:ss");
		string m_strDevice = UnityEngine.SystemInfo.deviceModel;

		// The labelled sections are separated by blank lines left for the player to fill in; the
		// caution and a block of device, user and app details follow.
		string m_strBody = Global.GetText("Title_Help_Inquiry_Message") +line+line;
		m_strBody += Global.GetText("Title_Help_Inquiry_Time") + line+line+line;
		m_strBody += Global.GetText("Title_Help_Inquiry_Status") + line+line+line;
		m_strBody += Global.GetText("Title_Help_Inquiry_Error") + line+line+line;
		m_strBody += m_strCaution + line;
		m_strBody += "Day      : " + System.DateTime.Now.ToString("yyyy/M/d HH:mm:ss") + line;
		m_strBody += "UserName : " + Global.user.name + line;
		m_strBody += "UserID   : " + Global.user.invitation_code + line;
		m_strBody += "Device   : " + m_strDevice + line;
		m_strBody += "OS       : " + UnityEngine.SystemInfo.operatingSystem + line;
		m_strBody += "Language : " + Application.systemLanguage.ToString() + line;
		m_strBody += "AppVersion : " + Configuration.appVersion + line;
			
		// Percent-encoding turns newlines, spaces and symbols into escapes, so the subject and
		// body stay valid mailto query values; the address is not encoded.
		m_strBody = System.Uri.EscapeDataString(m_strBody);
		m_strSubject = System.Uri.EscapeDataString(m_strSubject);

		Application.OpenURL(("mailto:" + m_strAdress) + "?" + ("subject=" + m_strSubject) + "&" + ("body=" + m_strBody));
	}
	
	public void ClikedClose()
	{
		// Closing only plays a sound and closes the popup.
		SoundManager.PlaySE( 7 );
		OnClose();
	}
}
