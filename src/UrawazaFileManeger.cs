/*
 * Keeps a persisted record of downloaded files in a singleton, each entry holding an id, a path, a
 * download code and an expiry date. Awake loads the record from a binary file in the document
 * folder and deletes expired files. Lookups filter by download code and compare file names. Each
 * added entry rewrites the whole record.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class UrawazaFileManeger : SingletonMonoBehaviour<UrawazaFileManeger> {
	private List<FileOne> save_fileList;

	private string SAVE_URAWAZA;

	public static void CreateFileManeger () {
		if (!isInstance) {
			GameObject obj = new GameObject ("UrawazaFileManeger");
			obj.AddComponent<UrawazaFileManeger> ();
		}
	}

	void Awake () {
		base.Awake ();
		SAVE_URAWAZA = Path.Combine (Util.GetDocumentPath (), "urawaza");

		Load ();
	}

	public void CheckFileDelete (List<Data_urawaza> _dataList = null) {
		if (save_fileList == null)
			return;
		
		// Files whose expiry date has passed and whose path is non-empty are deleted from disk,
		// with an error logged when deletion fails.
		List<FileOne> delete_list = save_fileList
			.ToList().Where(w => w.m_save_date < System.DateTime.Now)
				.ToList().Where(s => s.m_save_path != string.Empty).ToList<FileOne>();
		
		foreach (FileOne save in delete_list) {
			if (FileIO.IsFileExists (save.m_save_path)) {
				bool end = FileIO.DeleteFile (save.m_save_path);

				if (!end) {
					Debug.LogError (save.m_save_path + "ファイルの削除に失敗した" + save.Log ());
				}
			}
		}

		// With a data list, only records whose id matches a data entry are kept; SingleOrDefault
		// throws if two entries share that id. The new list is not written to disk here.
		if (_dataList != null) {
			List<FileOne> set_list = new List<FileOne> ();
			foreach (FileOne save in save_fileList) {
				Data_urawaza getData = _dataList.SingleOrDefault(d => d.mst_urawaza_id == save.m_save_id);

				if (getData != null)
					set_list.Add (save);
			}
			save_fileList = set_list;
		}
	}

	public int SaveFileCount (uint _cd) {
		if (save_fileList == null)
			return 0;

		int num = save_fileList.ToList().Where(s => s.m_save_cd == _cd).ToList ().Count;
		// CriBin records are counted in threes: 7 records give 2, and 1 or 2 give 0.
		if (_cd == (uint)Download.DownloadCd.CriBin)
			num = num / 3 < 1 ? 0 : num / 3;

		return num;
	}

	public bool IsSaveExists (Data_urawaza _data) {
		if (save_fileList == null)
			return false;

		List<FileOne> findList = save_fileList.ToList ().Where(s => s.m_save_cd == _data.download_cd).ToList ();
		bool isExists = findList.Any (d => d.m_save_id == _data.mst_urawaza_id);

		if (!isExists)
			return false;

		return true;
	}

	public bool IsFileExists (Data_urawaza _data, string _name) {
		if (save_fileList == null)
			return false;

		List<FileOne> findList = save_fileList.ToList ().Where(s => s.m_save_cd == _data.download_cd).ToList ();
		// The saved path's file name (after its last '/') is compared with the name.
		bool isExists = findList.Any (d => d.m_save_path.Substring (d.m_save_path.LastIndexOf ('/') + 1) == _name);

		if (!isExists)
			return false;

		// A record whose file is gone from disk is dropped from memory only, and the answer is
		// false.
		FileOne removeData = findList.Find (d => d.m_save_path.Substring (d.m_save_path.LastIndexOf ('/') + 1) == _name);
		if (!FileManager.IsFileExists (removeData.m_save_path)) {
			save_fileList.Remove (removeData);
			return false;
		}

		return true;
	}

	public string FilePath (Data_urawaza _data, string _name) {
		if (save_fileList == null)
			return string.Empty;
	
		List<FileOne> findList = save_fileList.ToList ().Where (s => s.m_save_cd == _data.download_cd).ToList ();
		FileOne getData = findList.Find (d => d.m_save_path.Substring (d.m_save_path.LastIndexOf ('/') + 1) == _name);

		if (getData == null)
			return string.Empty;

		return getData.m_save_path;
	}

	public void SaveFileAdd (Data_urawaza _data, string _path) {
		if (save_fileList == null) {
			save_fileList = new List<FileOne> ();
		}

		// An entry with the same id and path is not added twice; a new entry expires seven days
		// from now and the whole record is rewritten at once.
		bool isExists = save_fileList.Where (s => s.m_save_id == _data.mst_urawaza_id).Any (s => s.m_save_path == _path);
		if (isExists)
			return;

		FileOne add = new FileOne (_data, _path);

		save_fileList.Add (add);
		SaveURAWAZA ();
	}

	public void SaveURAWAZA (bool _isAsync = false, Action<bool> _callback = null) {
		FileManager.WriteBinary (SAVE_URAWAZA, (bw) => {
			
			string writeStr = string.Empty;
			if (save_fileList != null) {
				foreach (FileOne save in save_fileList) {
					// Records form one string of id,path,cd,date entries each ended by '|', the
					// date in DateTime's default text form.
					writeStr += save.m_save_id + "," + save.m_save_path + "," + save.m_save_cd + "," + save.m_save_date + "|";
				}
			} 
					
			bw.Write (writeStr);

		}, (error) => {
			if (_callback != null)
				_callback(false);
		}, () => {
			if (_callback != null)
				_callback(true);
		}, _isAsync);
	}

	public void Load (bool _isAsync = false, Action<bool> _callback = null) {
		// Without a save file the list is cleared and an empty file is written.
		if (!FileManager.IsFileExists (SAVE_URAWAZA)) {
			Reset ();

			//新規ファイルを生成
			SaveURAWAZA (false, _callback);

			return;
		}

		FileManager.ReadBinary (SAVE_URAWAZA, (br) => {

			save_fileList = new List<FileOne> ();
			string _loadStr = br.ReadString ();
			if (_loadStr != string.Empty) {
				_loadStr.TrimEnd ('|');
				_loadStr.Trim ();

				// A string without '|' is parsed as a single record; otherwise empty pieces such
				// as the one after the final '|' are skipped.
				if (_loadStr.IndexOf ('|') != -1) {
					string[] splitStr = _loadStr.Split ('|');
				
					//分割したデータを仕分け
					foreach (string loadData in splitStr) {
						if (loadData != string.Empty) {
							FileOne savedata = new FileOne (loadData);
							save_fileList.Add (savedata);
						}
					}
				} else {
					FileOne savedata = new FileOne (_loadStr);
					save_fileList.Add (savedata);
				}
				//ロードしたファイルの中に有効期限切れのファイルがあったらここで削除する
				CheckFileDelete ();
			}

		}, (error) => {
			if (_callback != null)
				_callback(false);

			// A failed read leaves no list and deletes the save file.
			Reset ();

		}, () => {
			if (_callback != null)
				_callback(true);
		}, _isAsync);
	}

	void Reset () {
		if (FileManager.IsFileExists (SAVE_URAWAZA)) {
			FileManager.DeleteFile (SAVE_URAWAZA);
		}
		save_fileList = null;
	}

}

public class FileOne {
	public ulong m_save_id;
	public string m_save_path;
	public uint m_save_cd;
	public DateTime m_save_date;

	/// <summary>
	/// Expects the id,path,cd,date order written by SaveURAWAZA; Parse throws on a malformed piece.
	/// </summary>
	public FileOne (string _data) {
		string[] split_data = _data.Split (',');

		m_save_id = ulong.Parse (split_data[0]);
		m_save_path = split_data [1];
		m_save_cd = uint.Parse (split_data[2]);
		m_save_date = DateTime.Parse (split_data [3]);
	}

	public FileOne (Data_urawaza _data, string path) {
		m_save_id = _data.mst_urawaza_id;
		m_save_path = path;
		m_save_cd = _data.download_cd;
		m_save_date = System.DateTime.Now.AddDays (7);
	}

	public string Log () {
		string log = "id : " + m_save_id + "\n";
		log += "path : " + m_save_path + "\n";
		log += "cd : " + m_save_cd + "\n";
		log += "date : " + m_save_date;

		return log;
	}
}
