/*
 * Downloads the files the server lists for this device and the user's master version, one after
 * another, with a progress bar, and keeps two files so an interrupted run can resume. Start reads
 * the saved version and requests the list. SuccessGetList drops saved progress when the version
 * differs, removes finished items and starts StartDownload. That coroutine saves the version and
 * runs each item. It then stores the version on the user, deletes both files and ends by sending
 * EndDownload, reporting the version to the server first when the user exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

public class Download : MonoBehaviour {
	[SerializeField]
	UIProgressBar progressBar;

	[SerializeField]
	UILabel Percentage;

	[SerializeField]
	bool isFirst;

	public enum DownloadCd {
		Json = 1,
		Asset = 2,
		Png = 3,
		Text = 4,
		CriBin = 5,
		Movie = 6,
	}

	string SAVE_VERSION;
	string SAVE_LIST;
	uint mUpdateMasterVersion;

	User mUser;
	DownloadList mDownloadList;
	List<DownloadData> mNowDownloading;

	void Awake()
	{
		// master_version holds the version of the run in progress; downloadList holds one URL per
		// finished item.
		SAVE_VERSION = Path.Combine (Util.GetDownloadDataPath (), "master_version");
		SAVE_LIST = Path.Combine (Util.GetDownloadDataPath (), "downloadList");

		mUser = Global.user;
	}

	void Start() {
		mNowDownloading = new List<DownloadData>();

		mUser.Load(false);

		// Read before the list request so SuccessGetList can compare it with the server's version.
		if (FileManager.IsFileExists (SAVE_VERSION)) {
			ReadMasterVersion ();
		}

		var hash = new Hashtable();
		hash.Add("os_type", Configuration.deviceCd);
		hash.Add("master_version", mUser.mstVersion);
		hash.Add("first_flag",isFirst?1:0);

		Api.Request("download/downloadList", hash, 
			SuccessGetList,
			FaildGetList);

		progressBar.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update() {
	}

	void SuccessGetList(object obj)
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		mDownloadList = new DownloadList ();
		mDownloadList.SetData(obj);

		mNowDownloading.AddRange (mDownloadList.datas); 

		//マスタバージョンが一致しなかったら、ダウンロードし直してくだされ
		if( mUpdateMasterVersion != Api.master_version ){
			//中途データを削除
			if (FileManager.IsFileExists (SAVE_VERSION)) {
				FileManager.DeleteFile (SAVE_VERSION);
			}
			if (FileManager.IsFileExists (SAVE_LIST)) {
				FileManager.DeleteFile (SAVE_LIST);
			}
		}
		// Set only after the comparison; StartDownload writes it to master_version, so a later run
		// resumes only for the same version.
		mUpdateMasterVersion = Api.master_version; 

		if (IsResumeDownload ()) {
			ResumeDownload ();
		}

		StartCoroutine (StartDownload ());
	}

	IEnumerator FaildGetList()
	{
		yield break;
	}

	IEnumerator StartDownload()
	{
		//マスタバージョンは中途データのセーブで使用するので、
		//ここにはそれ以外の処理をしてください

		WriteMasterVersion();

		int totalDownloads = mNowDownloading.Count;
		if (0 < totalDownloads) {
		
			while (!SingletonMonoBehaviour<Fade>.isInstance || Fade.isFade) {
				yield return null;
			}
			Fade.In (0.9f, Color.black);

			progressBar.gameObject.SetActive(true);
			// The bar counts down: it starts full, is set to 1 minus overall progress and ends at
			// 0.
			progressBar.value = 1.0f;
			if( null != Percentage ){
				Percentage.text = "00.00%";
			}
		} else {
			progressBar.gameObject.SetActive(false);
			progressBar.value = 0.0f;
		}

		var old_percent = string.Empty;

		for( int i=0; i<totalDownloads; ++i ){
			DownloadData ddata = mNowDownloading[i];
			yield return StartCoroutine(ddata.DownloadCoroutine(this,
				(progress) => {
					// Item progress is scaled into its share of the whole: with 4 items, index 1
					// at 0.5 gives 0.5/4 + 1/4 = 0.375, shown as 37.50% with the bar at 0.625; the
					// label is only rewritten when the two-decimal text changes.
					progress /= totalDownloads;
					progress += (float)i/totalDownloads;
					var percent = (progress * 100).ToString("F")+ "%";
					if (!percent.Equals(old_percent))
					{
						progressBar.value = 1.0f - progress;
						if( null != Percentage ){
							Percentage.text = percent;
						}
						old_percent = percent;
					}
				}));

			// Each URL is appended only after its coroutine finishes, so ResumeDownload skips just
			// the completed items.
			File.AppendAllText (SAVE_LIST, ddata.download_url + "\n");
		}

		progressBar.value = 0.0f;
		if( null != Percentage ){
			Percentage.text = "100.00%";
		}

		yield return null;

		mUser.mstVersion = mUpdateMasterVersion;
		mUser.Save();

		//ダウンロードが終了したら削除する
		if (FileManager.IsFileExists (SAVE_VERSION)) {
			FileManager.DeleteFile (SAVE_VERSION);
		}
		if (FileManager.IsFileExists (SAVE_LIST)) {
			FileManager.DeleteFile (SAVE_LIST);
		}

		if (mUser.isExists) {
			var hash = new Hashtable();
			hash.Add("usr_user_id", mUser.id);
			hash.Add("master_version", mUser.mstVersion);

			Api.Request("download/setUserMasterVersion", hash, 
				SuccessSetVersion,
				FailedSetVersion);
				
		} else {
			DownloadEnd ();
		}
	}

	void SuccessSetVersion(object obj) {
		Fade.Out (0.5f, Color.black);
		DownloadEnd ();
	}

	IEnumerator FailedSetVersion()
	{
		yield break;
	}

	bool IsResumeDownload() {
		if (FileManager.IsFileExists (SAVE_VERSION) ||
			FileManager.IsFileExists (SAVE_LIST)) {

			return true;
		}
		return false;
	}

	void ResumeDownload() {

		if (!FileManager.IsFileExists (SAVE_LIST))
			return;

		var data = File.ReadAllText (SAVE_LIST);
			
		// The last split piece after the trailing newline is empty and skipped; for each URL only
		// the first matching item is removed.
		string[] splitted = data.Split('\n');

		foreach (var url in splitted) {

			if (string.IsNullOrEmpty (url))
				continue;

			DownloadData ddata = mNowDownloading.FirstOrDefault (d => d.download_url.Equals (url));
			if (ddata != null) {
				mNowDownloading.Remove (ddata);
			}
		}
	}

	void WriteMasterVersion() {
		FileManager.WriteBinary (SAVE_VERSION, bw => {
			bw.Write(mUpdateMasterVersion);
		});
	}

	void ReadMasterVersion() {
		if (!FileManager.IsFileExists (SAVE_VERSION))
			return;

		FileManager.ReadBinary (SAVE_VERSION, (br) => {
			mUpdateMasterVersion = br.ReadUInt32 ();
		});
	}

	void DownloadEnd() {
		Screen.sleepTimeout = SleepTimeout.SystemSetting; 

		gameObject.SendMessage ("EndDownload");
	}
}
