using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class ResourcesManager : SingletonMonoBehaviour<ResourcesManager> {

#region enum
	/// <summary>
	/// LoadType
	/// </summary>
	public enum LoadType {
		Resources = 0, //リソースからロード
		Downloaded = 1,  //ダウンロードからロード
		InternalData = 2,  //アプリ内データからロード
		AssetBundle = 3, InResources = 4,
	}
#endregion

#region class
	// =============================================================
	// リソースの情報をもつクラス
	// =============================================================
	private class ResourceData {
		// =============================================================
		//
		// public 
		//
		// =============================================================
		/// <summary>
		/// Count
		/// </summary>
		public int m_nCount { get; private set;}
		/// <summary>
		/// Res
		/// </summary>
		public ResourceObj m_Res { get; private set;}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="res">Res</param>
		public ResourceData(ResourceObj res) {
			m_Res = res;
			if(m_Res != null) {
				Increment();
			}
		}
		/// <summary>
		/// カウント増加.
		/// </summary>
		public void Increment() {
			// The count starts at 1 on construction when a resource is given, matching the caller
			// who triggered the load.
			m_nCount ++;
		}
		/// <summary>
		/// カウント減少
		/// </summary>
		public void Decrement() {
			// The count never goes below zero, so extra releases cannot make it negative.
			if(( m_nCount -= 1) < 0) {
				m_nCount = 0;
			}
		}
	}
#endregion

#region property
	/// <summary>
	/// ロードタイプ
	/// </summary>
	public static LoadType loadType { get; private set; }
#endregion

#region private variable
	/// <summary>
	/// リソースをまとめておくコンテナ
	/// Resources, Res
	/// </summary>
	private static Dictionary <ulong, ResourceData>s_Resources = new Dictionary<ulong, ResourceData>();

	/// <summary>
	/// ユニーク名 - ユニークキー
	/// </summary>
	private static Dictionary <string, ulong>s_UniqueKey = new Dictionary<string, ulong>();

	/// <summary>
	/// ユニーク名、ユニークキーを生成するためのカウンタ
	/// </summary>
	private static ulong uniqueCnt = 0;
#endregion

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake() {
		// Reads the flag before the base Awake runs, so the setup below runs only for the instance
		// that becomes the singleton.
		bool prev = isInstance;
		base.Awake();

		if(!prev && isInstance) {
			// Downloaded is the default load source until change is called.
			loadType = LoadType.Downloaded;
			DontDestroyOnLoad(this);
		}
	}

	/// <summary>
	/// 拡張子を取得.
	/// </summary>
	/// <returns>The extension.</returns>
	/// <param name="fileType">File type.</param>
	private static string GetExtension(eResFileType fileType) {
		// Resources and Downloaded share bundle extensions; InternalData uses editor asset
		// extensions instead.
		if (loadType == LoadType.Resources || loadType == LoadType.Downloaded) {
			switch (fileType) {
			case eResFileType.Json:
				return ".json";
			case eResFileType.AssetBundle:
				return ".unity3d";
			case eResFileType.Png:
				return ".png";
			case eResFileType.Txt:
				return ".txt";
			case eResFileType.Jpg:
				return ".jpg";
			case eResFileType.Spine:
				return ".unity3d";
			case eResFileType.Material:
				return ".unity3d";
			default:
				break;
			}
		}
		// アプリ内データ
		else if (loadType == LoadType.InternalData) {
			switch (fileType) {
			case eResFileType.Json:
				return ".json";
			case eResFileType.AssetBundle:
				return ".prefab";
			case eResFileType.Png:
				return ".png";
			case eResFileType.Txt:
				return ".txt";
			case eResFileType.Jpg:
				return ".jpg";
			case eResFileType.Spine:
				return ".asset";
			case eResFileType.Material:
				return ".mat";
			default:
				break;
			}
		}
		// Unknown file types and unknown load types get no extension.
		return string.Empty;
	}


	/// <summary>
	/// リソースを生成し、ロードする
	/// 
	/// uKeyの生成ルール
	/// 0x 00 00 00 XX -> eResFileType
	/// 0x 00 00 XX 00 -> eResType
	/// 0x 00 XX 00 00 -> eResGroupID
	/// 0x XX 00 00 00 -> ユニークなID（自動生成）
	/// 
	/// </summary>
	/// <returns>The result.</returns>
	/// <param name="path">Path.</param>
	/// <param name="uKey">U key.</param>
	public static IEnumerator Load(string path, ulong uKey, string dirPath, Action<ResourceObj> callback) {
		yield return ResourcesManager.Instance.StartCoroutine(load(path, uKey, dirPath, callback));
	}

	/// <summary>
	/// リソースをロードする
	/// </summary>
	/// <param name="request_list">Request list.</param>
	/// <param name="callback">Callback.</param>
	public static IEnumerator Load(List<ResourceRequestData> request_list, Action<List<ResourceObj>> callback) {
		yield return ResourcesManager.Instance.StartCoroutine(load(request_list, callback));
	}

	/// <summary>
	/// リソースをロードする
	/// </summary>
	/// <param name="request_list">Request list.</param>
	/// <param name="callback">Callback.</param>
	private static IEnumerator load(List<ResourceRequestData> request_list, Action<List<ResourceObj>> callback) {
		List<ResourceObj> resource_obj_list = new List<ResourceObj>();
		// Each request starts its own coroutine, and this loop waits one frame between starts.
		for (int i = 0; i < request_list.Count; i++) {
			var data = request_list[i];
			ResourcesManager.Instance.StartCoroutine(load(
				data.m_strFileName, 
				data.m_uKey, 
				data.m_strFilePath,
				(ResourceObj obj) => {
					resource_obj_list.Add(obj);
				}
			));
			yield return null;
		}
		// Waits until every request has called back; a null result still counts. If one load never
		// finishes, this waits forever.
		while(resource_obj_list.Count != request_list.Count) {
			yield return null;
		}
		if(callback != null) {
			callback(resource_obj_list);
		}
		else {
			for (int i = 0; i < resource_obj_list.Count; i++) {
				resource_obj_list[i].Release();
			}
		}
	}
	/// <summary>
	/// リソースを生成し、ロードする
	/// load/releaseのインターフェース
	/// 
	/// uKeyの生成ルール
	/// 0x 00 00 00 XX -> eResFileType
	/// 0x 00 00 XX 00 -> eResType
	/// 0x 00 XX 00 00 -> eResGroupID
	/// 0x XX 00 00 00 -> ユニークなID（自動生成）
	/// 
	/// </summary>
	/// <returns>The result.</returns>
	/// <param name="path">Path.</param>
	/// <param name="uKey">U key.</param>
	private static IEnumerator load(string path, ulong uKey, string dirPath, Action<ResourceObj> callback) {
		ResourceObj resourceObj = null;

		ResourcesManager.ResourceData resData;
		// すでにロード済み
		if(s_Resources.TryGetValue( uKey, out resData)) {
			// resourceObj stays null on this branch, so nothing is added to the dictionary a
			// second time.
			if(resData != null) {
				resData.Increment();
			}

		}
		// 未ロード
		else {
			resourceObj = new ResourceObj();
			// The low byte of the key selects the file type, and the extension depends on the load
			// type in effect when the load starts.
			string extension = GetExtension((eResFileType)ResourceObj.GetParseValue(uKey, 0));
			// リソースフォルダからロード
			if (loadType == LoadType.Resources) {
				yield return ResourcesManager.Instance.StartCoroutine(resourceObj.create(path, (eResFileType)ResourceObj.GetParseValue(uKey, 0)));
			}
			// ストレージからロード
			else if (loadType == LoadType.Downloaded || loadType == LoadType.InternalData) {
				// Storage loads add the extension here, so callers pass the path without it.
				path += extension;
				string filePath = Uri.EscapeUriString(System.IO.Path.Combine(dirPath, path));
				switch ((eResFileType)ResourceObj.GetParseValue(uKey, 0)) {
					case eResFileType.Json: {
						// テキストファイルの読み込み
						FileIO.FileReader reader = new FileIO.FileReader(filePath, System.Text.Encoding.UTF8);
						bool isReadEnd = false;
						var strCSV = default(string);
						// The read completes through the callback, and the coroutine polls the
						// flag once per frame until then.
						reader.ReadLineAsync(
							(FileIO.IFileReader br) => {
								isReadEnd = true;
								strCSV = br.ReadToEnd();
							}
						);
						// If the reader never invokes its callback, this loop never ends and the
						// caller's callback is never called.
						while(isReadEnd == false) {
							yield return null;
						}
						// ResourceObjにテキストをセット
						resourceObj.create(strCSV, (eResFileType)ResourceObj.GetParseValue(uKey, 0));
						break;
					}
					// バンドルファイルの場合
					case eResFileType.AssetBundle:
					case eResFileType.Spine:
					{
						// Under Resources the outer branch has already returned, so only
						// Downloaded and InternalData reach these cases.
						if(loadType == LoadType.Downloaded) {
							yield return ResourcesManager.Instance.StartCoroutine(resourceObj.create(path, (eResFileType)ResourceObj.GetParseValue(uKey, 0)));
						}
						else if(loadType == LoadType.InternalData) {
							UnityEngine.Object obj = Resources.Load(path.Substring(0, path.Length - extension.Length), typeof(UnityEngine.Object));
							resourceObj.SetResource(obj, (eResFileType)ResourceObj.GetParseValue(uKey, 0));
						}
						break;
					}
					case eResFileType.Material:
					{
						if(loadType == LoadType.Downloaded) {
							yield return ResourcesManager.Instance.StartCoroutine(resourceObj.create(path, (eResFileType)ResourceObj.GetParseValue(uKey, 0)));
						}
						else if(loadType == LoadType.InternalData) {
							UnityEngine.Object obj = Resources.Load(path.Substring(0, path.Length - extension.Length), typeof(Material));
							resourceObj.SetResource(obj, (eResFileType)ResourceObj.GetParseValue(uKey, 0));
						}
						break;
					}
					// テキストファイル
					case eResFileType.Txt: {
						// テキストファイルの読み込み
						FileIO.FileReader reader = new FileIO.FileReader(filePath, System.Text.Encoding.UTF8);
						bool isReadEnd = false;
						var strTxt = default(string);
						reader.ReadLineAsync(
							(FileIO.IFileReader br) => {
								isReadEnd = true;
								strTxt = br.ReadToEnd();
							}
						);
						while(isReadEnd == false) {
							yield return null;
						}
						// ResourceObjにテキストをセット
						resourceObj.create(strTxt, (eResFileType)ResourceObj.GetParseValue(uKey, 0));
						break;
					}
					case eResFileType.Png: {
						if (loadType == LoadType.Downloaded) {
							yield return ResourcesManager.Instance.StartCoroutine(resourceObj.create(path, (eResFileType)ResourceObj.GetParseValue(uKey, 0)));
						}
						else if(loadType == LoadType.InternalData) {
							UnityEngine.Object obj = Resources.Load(path.Substring(0, path.Length - extension.Length), typeof(Texture2D));
							resourceObj.SetResource(obj, (eResFileType)ResourceObj.GetParseValue(uKey, 0));
							// Both SetResource and create are called with the loaded texture on
							// this branch.
							resourceObj.create(obj, eResFileType.Png);
						}
						break;
					}
				}
			}
			// 正常に生成していたらDictionaryに格納
			if(resourceObj != null) {
				// The check above and this store are separated by yields; a concurrent first load of
				// the same key may already have stored an entry, which is then shared.
				if(s_Resources.TryGetValue(uKey, out resData) && resData != null) {
					resData.Increment();
				}
				else {
					resData = new ResourceData(resourceObj);
					s_Resources[uKey] = resData;
				}
			}

		}

		// 正常に生成できていたら
		if(resData != null) {
			callback(resData.m_Res);
		}
		else {
			//Error
			callback(null);
		}
	}

	/// <summary>
	/// リソース情報のGetter.
	/// </summary>
	/// <returns>The res data.</returns>
	/// <param name="uKey">U key.</param>
	private static ResourceData GetResData(ulong uKey) {
		ResourceData rd;
		if(isInstance == false) {
			return null;
		}
		if(s_Resources.TryGetValue(uKey, out rd)) {
			return rd;
		}
		return null;
	}

	/// <summary>
	/// リソースをGET
	/// </summary>
	/// <returns>The res.</returns>
	/// <param name="uKey">U key.</param>
	public static ResourceObj GetRes(ulong uKey) {
		if(isInstance == true) {
			ResourceData rd = GetResData(uKey);
			// Every successful call adds a reference, so each call must be paired with a Release.
			if(rd != null && rd.m_Res != null) {
				rd.Increment();
				return rd.m_Res;
			}
		}
		return null;
	}


	/// <summary>
	/// ResourceManagerで保持しているリソース数を取得する
	/// </summary>
	/// <returns>The count.</returns>
	public static int GetCount() {
		if(isInstance == false) {
			return 0;
		}

		return s_Resources.Count;
	}
	/// <summary>
	/// リクエスト済みかどうか
	/// </summary>
	/// <returns><c>true</c>, if request was ised, <c>false</c> otherwise.</returns>
	/// <param name="uKey">U key.</param>
	public static bool IsRequest(ulong uKey) {
		if(isInstance == false) {
			return false;
		}

		return s_Resources.ContainsKey(uKey);
	}

	/// <summary>
	/// ロードが完了しているかどうか
	/// </summary>
	/// <returns><c>true</c>, if load compleate was ised, <c>false</c> otherwise.</returns>
	/// <param name="uKey">U key.</param>
	public static bool IsLoadCompleate(ulong uKey) {
		// A key counts as requested once an entry exists, which only happens after its load has
		// finished.
		if(IsRequest(uKey) == false) {
			return false;
		}

		ResourceData rd =GetResData(uKey);
		return rd != null && rd.m_Res != null;
	}

	/// <summary>
	/// リソースのリリース
	/// </summary>
	/// <returns>The release.</returns>
	/// <param name="uKey">U key.</param>
	public static bool Release(ResourceObj res, bool isForce = false) {
		// A null resource returns false; true means the entry was removed or was not found.
		if(res == null) return false;;
		if(isInstance) {

			ResourceData rd;
			rd = GetResData(res.m_uFlg);
			if(rd != null) {
				rd.Decrement();
				// 参照数が０以下、または強制的に解放するフラグがたっていれば削除
				if(rd.m_nCount <= 0 || isForce) {
					rd = null;
					s_Resources.Remove(res.m_uFlg);

					// The unique-name lookup is a linear scan for the key; the check after it
					// skips removal when no name maps to it.
					KeyValuePair<string, ulong> kvp = s_UniqueKey.FirstOrDefault(ky => ky.Value == res.m_uFlg);
					if(kvp.Equals(default(KeyValuePair<string, ulong>)) == false) {
						s_UniqueKey.Remove(kvp.Key);
					}
				}
				else {
					// false means references remain and the entry stays cached.
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// リソースデータを破棄.
	/// </summary>
	/// <param name="uKey">U key.</param>
	public static void Destroy(ulong uKey) {
		// Releases only the resource object; the dictionary entry and its count are kept.
		ResourceData rd = GetResData(uKey);
		if(rd != null && rd.m_Res != null) {
			rd.m_Res.Release();
		}
	}

	/// <summary>
	/// すべて解放
	/// デヴェロッパーしか使用しない。頻繁に使用するとfpsが低下する
	/// </summary>
	public static void AllReleaseForce() {
		if (isInstance == false) {
			return;
		}

		// Values are copied before Clear so each object can be force-released after the dictionary
		// is empty. s_UniqueKey is left as is.
		ResourceData[] resDatas = s_Resources.Values.ToArray();
		s_Resources.Clear();
		for (int i = 0; i < resDatas.Length; i++) {
			if(resDatas[i].m_Res != null) {
				resDatas[i].m_Res.ReleaseForce();
			}
		}
		// Asks Unity to free assets that no longer have any references after the forced releases.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Calls to this method are removed from builds that do not define CL_DEBUG.
	/// </summary>
	[System.Diagnostics.Conditional("CL_DEBUG")]
	public static void Log() {
		if(isInstance == false) {
			return ;
		}

		ResourceData[] resDatas = s_Resources.Values.ToArray();

		for (int i = 0; i < resDatas.Length; i++) {
		}
	}

	/// <summary>
	/// ユニークキーの生成
	/// </summary>
	/// <param name="name">ファイル名を指定</param>
	/// <param name="fileType">カテゴリ１</param>
	/// <param name="resType">カテゴリ２</param>
	/// <param name="callback">コールバック</param>
	public static void CreateUniqueKey(string name, eResFileType fileType, eResType resType, eResGroupID resGroup, Action<ulong> callback) {
		ulong uKey;

		// リソースタイプ・ファイルタイプ・リソースグループ
		uKey = (ulong)resGroup << 16 |  (ulong)resType << 8 | (ulong)fileType;

		// 指定した名前＋ユニークキーで連想配列に保持
		string uniqueName = uKey.ToString() + name;

		ulong value = 0;
		// 格納再チェック
		if(s_UniqueKey.TryGetValue(uniqueName, out value)) {
			// ユニークキーをコールバックに返却
			if(callback != null) callback(value);
			return;
		}

		// The counter sits above bit 24, so each new name gets a distinct key even within one
		// category. Example: counter 5 on 0x020301 gives 0x5020301.
		uKey |= (uniqueCnt <<24);

		// 格納
		s_UniqueKey.Add(uniqueName, uKey);

		// ユニークキーをコールバックに返却
		if(callback != null) callback(uKey);

		// The counter only grows; keys freed in Release are never handed out again.
		uniqueCnt ++;
	}

	/// <summary>
	/// ロードタイプを変更する
	/// </summary>
	/// <param name="type">Type.</param>
	public static void change(LoadType type) {
		loadType = type;
	}

	/// <summary>
	/// Determines whether this instance is file exists the specified path uKey dirPath.
	/// </summary>
	/// <returns><c>true</c> if this instance is file exists the specified path uKey dirPath; otherwise, <c>false</c>.</returns>
	/// <param name="path">Path.</param>
	/// <param name="uKey">U key.</param>
	/// <param name="dirPath">Dir path.</param>
	public static bool IsFileExists(string path, ulong uKey, string dirPath) {
		// 読み込み済み
		if(IsRequest(uKey)) {
			return true;
		}

		// 必要ファイルチェック
		switch(loadType) {
		// いままで通りの仕様
		case LoadType.Resources: {
			return true;
		}
		// いままで通りの仕様
		case LoadType.Downloaded: {
			// Only Downloaded checks storage, using the same extension and escaped path that load
			// builds.
			path += GetExtension((eResFileType)ResourceObj.GetParseValue(uKey, 0));
			string filePath = Uri.EscapeUriString(System.IO.Path.Combine(dirPath, path));
			if(FileManager.IsFileExists(filePath)) {
				return true;
			}
			break;
		}
		// アプリ内データからロードする場合はファイル存在チェックを行わずTrueを返す
		case LoadType.InternalData: {
			return true;
		}
		}
		return false;
	}
}
