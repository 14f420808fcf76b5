/*
 * Debug startup screen. On Start it copies the inspector server code into Global. For Staging and
 * Release it fades to black and loads the Startup scene at once; other codes keep this screen
 * open. Its buttons either go to Startup through Tests or first clear data behind a confirm dialog
 * whose action is chosen by type. The debug window sends parameter changes for the loaded user,
 * taking the key and kind from the pressed button's name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class testStartup : MonoBehaviour
{
	[SerializeField]
	Priratix.ServerCd serverCd;

	[SerializeField]
	GameObject cleanObj;
	[SerializeField]
	UILabel cleanLabel;
	/// <summary>
	/// 0 makes the confirm dialog delete folders and 1 resets the user. CleanupClicked and
	/// DeleteUserClicked set it, and ClickCleanupOk reads it.
	/// </summary>
	int type;
	[SerializeField]
	GameObject debugWindow;
	[SerializeField]
	UIInput inputVal;
	[SerializeField]
	UIInput inputId;
	[SerializeField]
	UIInput inputNum;
	[SerializeField]
	UIInput inputLv;
	[SerializeField]
	UIInput inputLimit;
	[SerializeField]
	UILabel userID_label;

	// Use this for initialization
	void Start()
	{
		Global.server_cd = serverCd;
		if (Global.server_cd == Priratix.ServerCd.Staging)
		{
			Fade.Out(0.0f, Color.black);
			App.LoadLevel("Startup");
		}
		else if (Global.server_cd == Priratix.ServerCd.Release)
		{
			Fade.Out(0.0f, Color.black);
			App.LoadLevel("Startup");
		}
	}
	public void StartClicked()
	{
		StartCoroutine(Tests());
	}

	public void ReDownloadClicked()
	{
		// Loading first means the Save below writes the loaded user with only mstVersion changed.
		Global.user.Load(false);

		// 再ダウンロードしたいので、保存されてるマスターのバージョンを0にしておく
		Global.user.mstVersion = 0;
		Global.user.Save(false);

		if (FileManager.IsDirectoryExists(Util.GetDownloadDataPath()))
			FileManager.DeleteDirectory(Util.GetDownloadDataPath());

		StartCoroutine(Tests());
	}

	public void CleanupClicked()
	{
		cleanObj.SetActive(true);
		cleanLabel.text = "再DLけっこう長いです\n15分くらいかもです\n本当にします？";
		type = 0;
	}

	public void DeleteUserClicked()
	{
		cleanObj.SetActive(true);
		cleanLabel.text = "ユーザーデータ消しますか\n今までの冒険の記録は\nすべてなくなります";
		type = 1;
	}

	public void ClickCleanupOk()
	{
		switch (type)
		{
			case 0:
				// Case 0 deletes the document and download folders, each only if it exists. Case 1
				// resets the user and deletes no folders. Both then go to Startup.
				if (FileManager.IsDirectoryExists(Util.GetDocumentPath()))
					FileManager.DeleteDirectory(Util.GetDocumentPath());

				if (FileManager.IsDirectoryExists(Util.GetDownloadDataPath()))
					FileManager.DeleteDirectory(Util.GetDownloadDataPath());
				StartCoroutine(Tests());
				break;
			case 1:
				Global.user.ResetUserOnly();
				StartCoroutine(Tests());
				break;
		}
	}
	public void ClickCleanupNg()
	{
		cleanObj.SetActive(false);
	}

	public void BattleSaveDataDeleteClicked()
	{
		BattleManager.DeleteSaveData();
		BattleManager.DeleteQuestResultSaveData();
	}

	IEnumerator Tests()
	{
		Fade.Out(0.5f, Color.black);
		// Waits until a Fade instance exists and its fade has ended, so the scene loads behind a
		// black screen.
		while (!Fade.isInstance || Fade.isFade)
			yield return null;
		App.LoadLevel("Startup");
	}


	public void DebugClicked()
	{
		Global.user.Load(false);

		if (Global.user.isExists)
		{
			debugWindow.SetActive(true);
			userID_label.text = "userID:" + Global.user.id;
		}
	}

	public void DebugClose()
	{
		debugWindow.SetActive(false);
	}

	public void OnDebugOk()
	{
		// Splits at the last '_'. A button named "exp_1" gives changeName "exp" and kindCount 1.
		// The suffix must parse as a byte or byte.Parse throws.
		string changeName = UIButton.current.name.Substring(0, UIButton.current.name.LastIndexOf('_'));
		byte kindCount = byte.Parse(UIButton.current.name.Substring(UIButton.current.name.LastIndexOf('_') + 1));

		Hashtable requestParam = new Hashtable();
		requestParam["usr_user_id"] = Global.user.id;

		Dictionary<string, object> param = new Dictionary<string, object>();

		switch (kindCount)
		{
			// ステータス
			case 1:
				// Blank input sends 0. For example, button "exp_1" with input 50 sends {"exp":50}.
				int tmpVal = inputVal.value == string.Empty ? 0 : int.Parse(inputVal.value);
				param.Add(changeName, tmpVal);
				string param_status = MiniJSON.Json.Serialize(param);
				requestParam["param_json"] = param_status;
				break;
			// カードなどの追加
			case 2:
				// A card ID is required. Blank level and count default to 1, and a blank limit
				// break defaults to 0.
				if (inputId.value == string.Empty)
				{
					return;
				}

				param.Add("mst_card_id", uint.Parse(inputId.value));
				param.Add("level", inputLv.value == string.Empty ? 1 : uint.Parse(inputLv.value));
				param.Add("count", inputNum.value == string.Empty ? 1 : uint.Parse(inputNum.value));
				param.Add("limit_break_count", inputLimit.value == string.Empty ? 0 : uint.Parse(inputLimit.value));
				List<object> add_card_list = new List<object>();
				add_card_list.Add(param);

				Dictionary<string, object> param2 = new Dictionary<string, object>();
				param2.Add("add_card_list", add_card_list);


				requestParam["param_json"] = MiniJSON.Json.Serialize(param2);
				break;
			// チュートリアル進捗
			case 3:
				requestParam["device_unique_code"] = SysInfo.deviceUniqueIdentifier;
				requestParam["device_cd"] = Configuration.deviceCd.ToString();
				requestParam["tutorial_progress"] = 999;
				requestParam["tutorial_progress2"] = 11111111111L;

				// This kind sends its own tutorial/step request and returns, so the changeParam
				// request below is skipped.
				Api.Request("tutorial/step", requestParam, result =>
				{
				});
				return;
			default:
				break;
		}
		// Kinds 1 and 2 arrive here with param_json. Any other kind sends only the user ID.
		Api.Request("debug/changeParam", requestParam);
	}
}
