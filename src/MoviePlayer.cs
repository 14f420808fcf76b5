/*
 * Component that owns one CriManaPlayer for the movie plane it sits on, set up either after
 * binding a CPK archive asynchronously or for a plain USM path. LoadEndFlag is true while the bind
 * is in progress, and the start coroutine waits on it before setting the file and playing. Update
 * shows the mesh only while playing and fires the end callback on PlayEnd. MovieStop also fires
 * it, and both paths clear it so it runs at most once.
 */
using UnityEngine;
using System;
using System.Collections;


public class MoviePlayer : MonoBehaviour {

	
	uint bindId { get; set; }
	string path { get; set; }
	string fileName { get; set; }


	// リソースからバイナリを読み込んだ際の一時書き出し用ファイル
	// ローカルパス
	private string localCpkFilePath;

	CriManaPlayer criPlayer;
	CriFsBinder binder;

	Action callBack;

	bool LoadEndFlag = false;

	// Use this for initialization
	void Start () {

	}

	private MeshRenderer mesh;

	// 音量
	private float movieVolume;


	// Update is called once per frame
	void Update () {
		if (criPlayer == null) 
		{
			return;
		}
		switch( criPlayer.status )
		{
		case CriManaPlayer.Status.Playing:
			mesh.enabled = true;
			break;
		case CriManaPlayer.Status.PlayEnd:
			// A looping movie that reaches PlayEnd leaves the mesh state and the callback
			// untouched.
			if (criPlayer.loop) {
				return;
			}
			if (callBack != null) 
			{
				callBack ();
			}
			callBack = null;
			mesh.enabled = false;

			break;
		default:
			mesh.enabled = false;
			break;
		}

	}

	/// <summary>
	/// 破棄時に呼ばれる
	/// </summary>
	void OnDestroy()
	{
		UnbindCpk();
		binder = null;
	}

	/// <summary>
	/// 初期化(CPKから再生する)
	/// </summary>
	/// <param name="usmName">CPK内のUSMファイル名</param>
	/// <param name="pathCpk">CPK名含めのフルパス</param>
	/// <param name="CallBack">再生終了後に動作するコールバック</param>
	/// <param name="volume">ビデオ再生時の音量</param>
	public void Initialize(string usmName , string pathCpk , Action CallBack , float volume = 1f)
	{
		binder = new CriFsBinder();
		callBack = CallBack;

		fileName = usmName;
		path = pathCpk;

		movieVolume = volume;

		mesh = gameObject.GetComponent<MeshRenderer>();

		// Unity runs a coroutine up to its first yield inside StartCoroutine. So criPlayer is
		// added and LoadEndFlag is set before Initialize returns, and an immediate MovieStart does
		// not find them unset.
		StartCoroutine("BindCpk");
	}

	/// <summary>
	/// 初期化(USMファイルから再生する)
	/// </summary>
	/// <param name="path"></param>
	/// <param name="CallBack">再生終了後に動作するコールバック</param>
	/// <param name="volume">ビデオ再生時の音量</param>
	public void Initialize(string path , Action CallBack , float volume = 1f)
	{
		// There is no binder on this path: start passes null, and fileName holds the full file
		// path.
		binder = null;
		callBack = CallBack;
		
		fileName = path;

		LoadEndFlag = false;

		movieVolume = volume;

		mesh = gameObject.GetComponent<MeshRenderer>();

		criPlayer = gameObject.AddComponent<CriManaPlayer>();
		criPlayer.volume = movieVolume;
	}

	/// <summary>
	/// CPKファイルをバインドする
	/// </summary>
	private IEnumerator BindCpk()
	{
		criPlayer = gameObject.AddComponent<CriManaPlayer>();
		criPlayer.volume = movieVolume;

		LoadEndFlag = true;


		CriFsBindRequest request = CriFsUtility.BindCpk(binder, path);
		yield return request.WaitForDone(this);
		
		LoadEndFlag = false;
			
		if (request.error == null)
		{
			bindId = request.bindId;
			Debug.Log("Completed to bind CPK. (path=" + path + ")");
		}
		else
		{
			bindId = 0;
			Debug.LogWarning("Failed to bind CPK. (path=" + path + ")");
		}
	}
	
	/// <summary>
	/// CPKファイルをアンバインドする
	/// </summary>
	public void UnbindCpk()
	{
		// Resetting bindId to 0 means MovieRelease and the later OnDestroy unbind only once; 0
		// also marks a failed bind.
		if(bindId > 0)
		{
			CriFsBinder.Unbind(bindId);
			bindId = 0;
		}
	}

	/// <summary>
	/// Movies the start.
	/// </summary>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	public void MovieStart(bool loop)
	{
		if( criPlayer.status == CriManaPlayer.Status.Playing )
		{
			Debug.LogError("Movie already played.");
			return;
		}

		StartCoroutine(start(loop));
	}

	IEnumerator start(bool loop)
	{
		// ロードが終わるまで待つ
		while(LoadEndFlag)
		{
			// Polls again on a later frame until BindCpk clears the flag.
			yield return new WaitForSeconds(0);
		}

		criPlayer.SetFile(binder , fileName);
		criPlayer.loop = loop;
		criPlayer.Play();
	}

	/// <summary>
	/// ムービーを停止
	/// </summary>
	public void MovieStop()
	{
		criPlayer.Stop();

		if(callBack != null)
		{
			callBack();
		}
		callBack = null;
	}


	/// <summary>
	/// ムービーを一時停止
	/// </summary>
	public void MoviePause()
	{
		if(criPlayer.status != CriManaPlayer.Status.Playing)
		{
			Debug.LogError("Movie not Playing");
			return;
		}

		// Passes the inverse of the current paused state, so each call toggles pause.
		criPlayer.Pause(!criPlayer.IsPaused());
		Debug.Log("criPlayer.status = " + criPlayer.status.ToString());
	}

	/// <summary>
	/// MOVIE解放
	/// </summary>
	public void MovieRelease()
	{

		// Stopping first runs any pending end callback before the player component is destroyed.
		if(criPlayer != null)
		{
			// 動作中の場合は停止させる
			MovieStop();
			// リソース解放
			Destroy(criPlayer);


		}

		// CPKパッケージアンバインド
		UnbindCpk();


	}

}
