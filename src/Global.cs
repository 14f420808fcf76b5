/*
 * Holds process-wide game state in static properties, plus lazy caches for master data and text
 * tables read from the download data folder. Master data and each text list load on first request,
 * and later calls reuse them. Reset drops the master cache and two of the text lists so they
 * reload. The two read-once flags clear themselves when read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class Global {
	private static List<DataBase> mMst;
	private static TextList textList;
	private static TextList tipsTexList;
	private static TextList tipsTutorialList;
	private static bool questEventFlag;
	private static bool firstTutrialEnd;
	public static bool resumeBattleMulti;
	public static string eventUrl;

	/// <summary>
	/// Defaults apply on first access. server_cd starts as Develop, so Api uses the Develop base
	/// until something changes it.
	/// </summary>
	static Global() {
		mMst = new List<DataBase>();
		user = new User();
		textList = null;
		tipsTutorialList = null;
		server_cd = Priratix.ServerCd.Develop;
		isQuestStepClear = true;
		isQuestEventFlag = false;
		quest_world_type = 999;
		resumeBattleMulti = false;
		isFirstTutrialEnd = false;
	}

	public static User user { get; private set; }
	public static Api_quest_start quest_start { get; set; }
	public static Api_quest_result quest_result { get; set; }
	public static string quest_name { get; set; }
	public static uint quest_world_type { get; set; }
	public static ulong max_clear_story_quest_step_id { get; set; }
	public static Data_team team_data { get; set; }
	public static string storyId { get; set; }
	public static bool archive { get; set; }
	public static object maintenance_data { get; set; }
	public static bool isLoginBonus { get; set; }
	public static bool isQuestStepClear { get; set; }

	/// <summary> 取得すると同時にフラグを下ろす </summary>
	public static bool isQuestEventFlag {
		get {
			bool flag = questEventFlag;
			questEventFlag = false;
			return flag;
		}
		set {
			questEventFlag = value;
		}
	}

	/// <summary> 取得すると同時にフラグを下ろす </summary>
	public static bool isFirstTutrialEnd {
		get {
			bool flag = firstTutrialEnd;
			firstTutrialEnd = false;
			return flag;
		}
		set {
			firstTutrialEnd = value;
		}
	}

	public static uint fp_charge { get; set; }
	public static uint fp_count { get; set; }
	public static System.DateTime lastLoginTime { get; set; }
	public static Priratix.ServerCd server_cd { get; set; }

	/// <summary>
	/// tipsTexList is not cleared here, so tips text stays loaded across Reset.
	/// </summary>
	public static void Reset() {
		mMst.Clear();
		textList = null;
		tipsTutorialList = null;
	}

	/// <summary>
	/// マスタデータを取得する。未読み込みならファイルから読み込む
	/// </summary>
	public static Data_master<T> master<T>() where T : mst_base, new() {
		// The cache is looked up by type. One Data_master<T> is kept per T, loaded from the file
		// "master/" plus T's class name under the download data path.
		IEnumerable<Data_master<T>> list = mMst.OfType<Data_master<T>>();
		if (list == null || list.Count() == 0) {
			object json = LoadMaster(typeof(T).Name);
			Data_master<T> data = new Data_master<T>(json);
			mMst.Add(data);
			return data;
		}
		return list.First();
	}

	private static object LoadMaster(string name) {
		string text = string.Empty;
		FileManager.Read(System.IO.Path.Combine(Util.GetDownloadDataPath(), "master/" + name), (FileIO.IFileReader br) => {
			text = br.ReadToEnd();
		}, null, null, false);
		object json = MiniJSON.Json.Deserialize(text);
		return json;
	}

	public static string GetText(string key) {
		// If the file is missing, an empty string is returned and nothing is cached, so the next
		// call checks for the file again.
		if (textList == null) {
			if (!isText()) {
				return string.Empty;
			}
			textList = new TextList();
			string csv = (string)LoadText("Guardians_text.csv");
			textList.AddCsv(csv, 1);
		}
		return textList[key];
	}

	public static bool isText() {
		bool exists = IsFileExists("Guardians_text.csv");
		return exists;
	}

	public static TextList GetTipsText() {
		// Unlike GetText, a missing file gives null rather than an empty string.
		if (tipsTexList == null) {
			if (!isTipsText()) {
				return null;
			}
			tipsTexList = new TextList();
			string csv = (string)LoadText("Guardians_tips_text.csv");
			tipsTexList.AddCsv(csv, 1);
		}
		return tipsTexList;
	}

	public static bool isTipsText() {
		bool exists = IsFileExists("Guardians_tips_text.csv");
		return exists;
	}

	public static string GetTutorialText(string key) {
		if (tipsTutorialList == null) {
			if (!isTutorialText()) {
				return string.Empty;
			}
			tipsTutorialList = new TextList();
			string csv = (string)LoadText("Guardians_tutorial_text.csv");
			tipsTutorialList.AddCsv(csv, 1);
		}
		return tipsTutorialList[key];
	}

	public static bool isTutorialText() {
		bool exists = IsFileExists("Guardians_tutorial_text.csv");
		return exists;
	}

	private static object LoadText(string name) {
		string textdata = string.Empty;
		// Whatever the reader callback stores in textdata is the return value.
		FileManager.Read(System.IO.Path.Combine(Util.GetDownloadDataPath(), "text/" + name), (FileIO.IFileReader br) => {
			textdata = br.ReadToEnd();
		}, null, null, false);
		return textdata;
	}

	private static bool IsFileExists(string name) {
		bool exists = false;
		// The path always goes through the "text/" folder, so this checks only text files, not
		// master files.
		exists = FileManager.IsFileExists(System.IO.Path.Combine(Util.GetDownloadDataPath(), "text/" + name));
		return exists;
	}
}
