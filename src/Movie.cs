/*
 * Static registry that creates movie planes, attaches a MoviePlayer to each, and hands out integer
 * IDs through which callers start, stop, pause and release them. Each public entry except
 * MovieAllRelease returns early when App.HasProLicense is false; in that case CreateMovieInstance
 * calls the callback at once and returns 0. ID 0 is never registered, because keyCount is
 * incremented before use. IDs count up from 1 until MovieAllRelease clears the dictionary and
 * resets the counter.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;


/// <summary>
/// CRI管理用のクラス
/// </summary>
public static class Movie
{

	// リソースからバイナリを読み込んだ際の一時書き出し用ファイル
	// ローカルパス
	private static string localCpkFilePath;


	private static int keyCount = 0;

	private static Dictionary<int, GameObject> dicObject = new Dictionary<int, GameObject>();


	/// <summary>
	/// Movie Instance
	/// </summary>
	/// <param name="movieCpkName">Movie cpk name.</param>
	/// <param name="movieUsmName">Movie usm name.</param>
	/// <param name="parentObj">Parent object.</param>
	/// <param name="tra">ポジション情報</param>
	/// <param name="callBack">動画再生終了時に呼び出すコールバック</param>
	/// <param name="isUrawaza"></param>
	public static int CreateMovieInstance(string movieCpkName, string movieUsmName, GameObject parentObj, Transform tra = null, Action callBack = null, bool isUrawaza = false)
	{
		// ライセンスが認証されていない場合は再生させない
		if (!App.HasProLicense())
		{
			if (callBack != null)
			{
				callBack ();
			}
			return 0;
		}

		// isUrawazaフラグでローカルパスの設定を変える
		if (!isUrawaza)
		{
			localCpkFilePath = Util.GetDownloadDataPath() + "/movie/"; 
		}
		else
		{
			localCpkFilePath = Util.GetUrawazaTempDataPath() + "urawaza/movie/";
		}

		// Cpkの有無によってパスを変える
		string filePath;
		bool useCpkFlag = false;

		// A non-empty CPK name means filePath is the archive and movieUsmName is the entry inside
		// it; otherwise filePath is the USM file itself.
		if (movieCpkName != string.Empty)
		{
			filePath = Path.Combine(localCpkFilePath, movieCpkName).ToString();
			useCpkFlag = true;
		}
		else
		{
			filePath = Path.Combine(localCpkFilePath , movieUsmName).ToString();
			useCpkFlag = false;
		}

		// cpkが存在するか確認する
		if (!File.Exists(filePath))
		{
			// A missing file is only logged; the object and player are still created.
			Debug.LogError ("this path is unavailable.check CPKFileNeme : \n"+ filePath);
		}


		// ゲームオブジェクト作成
		GameObject movieObject = GameObject.CreatePrimitive(PrimitiveType.Plane);


		MeshRenderer mesh = movieObject.GetComponent<MeshRenderer>();
		// The plane stays hidden until MoviePlayer sees the player in the Playing state.
		mesh.enabled = false;


		// オブジェクトにアタッチする場合の処理
		if (parentObj == null)
		{
			Debug.LogError ("no parent object");
		} else {
			Util.Attach(parentObj, movieObject);
			movieObject.layer = parentObj.layer;

		}

		// ポジション情報が渡っているかな？
		Transform movieTransform = movieObject.transform;

		// ポジション情報渡っている場合はそのパラメータをセットする
		if (tra != null)
		{
			// The movie copies the caller's local scale, position and rotation, which
			// MovieRotation sets on its own transform just before this call.
			movieTransform.localScale = tra.localScale;
			movieTransform.localPosition = tra.localPosition;
			movieTransform.localRotation = tra.localRotation;
		}
		else
		{
			// 渡っていない場合は画面サイズにしておく
			movieTransform.localScale = new Vector3(640,1136);
		}

		// インスタンス作成
		int ID = Create(filePath,movieUsmName, movieObject,callBack,useCpkFlag);
		// This overwrites the name set in Create. MovieRotation looks the child up by this
		// "Movie_" plus three-digit form; for example, ID 7 gives "Movie_007".
		movieObject.name = "Movie_"+ID.ToString("000");

		return ID;
	}

	/// <summary>
	/// ムービーインスタンス作成
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="usmName">Usm name.</param>
	/// <param name="obj">Object.</param>
	/// <param name="callBack">Call back.</param>
	/// <param name="cpkFlag"></param>
	private static int Create(string path,string usmName ,GameObject obj, Action callBack = null, bool cpkFlag = true)
	{
		// 一々取得しない為にプロパティを固定する
		keyCount ++;
		int moveKey = keyCount;
		obj.gameObject.name = "movie" + moveKey.ToString();

		// Volume is the user's BGM setting as a ratio of the maximum; for example, 5 of a maximum
		// 10 gives 0.5.
		float bgmVolume = (float)Global.user.bgmVolume / (float)Global.user.MAX_VOLUME;

		// 追加
		MoviePlayer mov = obj.AddComponent<MoviePlayer>();
		if(cpkFlag)
		{
			// The CPK overload binds the archive first and uses usmName inside it; the other
			// overload plays the file at path directly.
			mov.Initialize(usmName,path , callBack , bgmVolume);
		}
		else
		{
			mov.Initialize(path , callBack , bgmVolume);
		}

		// Keys stay unique among live entries because keyCount only grows until MovieAllRelease
		// empties the dictionary.
		dicObject.Add(moveKey, obj);

		return moveKey;
	}


	/// <summary>
	/// Movies the start.
	/// </summary>
	/// <param name="ID">I.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	public static void MovieStart(int ID , bool loop = false)
	{
		// ライセンスが認証されていない場合は再生させない
		if (!App.HasProLicense())
		{
			return;
		}
		// ディクショナリーに該当するIDが存在しない場合
		if(!dicObject.ContainsKey(ID))
		{
			Debug.LogError("Failed to ID" + ID +" Object");
			return;
		}

		// ディクショナリのオブジェクトから再生する
		GameObject obj = dicObject[ID].gameObject;
		MoviePlayer cri = obj.GetComponent<MoviePlayer>();
		cri.MovieStart(loop);
	}

	/// <summary>
	/// Movies the stop.
	/// </summary>
	/// <param name="ID">I.</param>
	public static void MovieStop(int ID)
	{
		// ライセンスが認証されていない場合は再生させない
		if (!App.HasProLicense())
		{
			return;
		}
		Debug.Log("Movie.Stop ID" + ID);

		// ディクショナリーに該当するIDが存在しない場合
		if(!dicObject.ContainsKey(ID))
		{
			Debug.LogError("Failed to ID" + ID +" Object");
			return;
		}

		MoviePlayer cri = dicObject[ID].gameObject.GetComponent<MoviePlayer>();
		cri.MovieStop();
	}


	/// <summary>
	/// Movies the pause.
	/// </summary>
	/// <param name="ID">I.</param>
	public static void MoviePause(int ID)
	{
		// ライセンスが認証されていない場合は再生させない
		if (!App.HasProLicense())
		{
			return;
		}
		
		Debug.Log ("Movie.Pause ID" + ID);

		// ディクショナリーに該当するIDが存在しない場合
		if(!dicObject.ContainsKey(ID))
		{
			Debug.LogError("Failed to ID" + ID +" Object");
			return;
		}

		MoviePlayer cri = dicObject[ID].gameObject.GetComponent<MoviePlayer>();
		cri.MoviePause();
	}


	/// <summary>
	/// Movie resource release
	/// </summary>
	/// <param name="ID">I.</param>
	public static void MovieRelease(int ID)
	{
		// ライセンスが認証されていない場合は再生させない
		if (!App.HasProLicense())
		{
			return;
		}
		Debug.Log ("Movie.Release ID" + ID);


		// ディクショナリーに該当するIDが存在しない場合
		if(!dicObject.ContainsKey(ID))
		{
			Debug.LogError("Failed to ID" + ID +" Object");
			return;
		}

		// リソースを開放する
		MoviePlayer cri = dicObject[ID].gameObject.GetComponent<MoviePlayer>();
		// MovieRelease stops the player first, so a callback not yet fired runs here.
		cri.MovieRelease();

		// 削除
		UnityEngine.Object.Destroy(cri.gameObject);

		// Object.Destroy takes effect at the end of the frame, but the entry is removed now so the
		// ID is rejected at once.
		dicObject.Remove(ID);

		Debug.Log ("ID" + ID + " object is derete");
	}

	/// <summary>
	/// 全リソース開放処理
	/// </summary>
	public static void MovieAllRelease()
	{
		Debug.Log ("Movie.All Release");
		foreach(KeyValuePair<int, GameObject> element in dicObject)
		{
			// Unity's overloaded == treats an already destroyed object as null, so entries
			// destroyed elsewhere are skipped.
			if (dicObject [element.Key].gameObject == null) {
				continue;
			}

			MoviePlayer cri = dicObject [element.Key].gameObject.GetComponent<MoviePlayer> ();
			cri.MovieRelease ();
			UnityEngine.Object.Destroy(cri.gameObject);
		}
		// The dictionary is cleared after the loop because removing entries while enumerating it
		// would throw.
		dicObject.Clear ();
		keyCount = 0;
	}
}
