using UnityEngine;
using System.Collections;

/// <summary>
/// 音楽を再生するクラス
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    #region ■メンバ変数
    //===================================================================
    // メンバ変数
    //===================================================================

	// 親
	private Music mParent;

	// キュー名
    private string mCue;

	// オーディオソースクラス
	private	CriAtomSource	mAtomSource;

	private SoundManager.PlayEnd mEndCallback;

	#endregion

	/// <summary>
	/// True only once the cue has actually started, so Update does not treat an old PlayEnd status
	/// seen while waiting as the end of this play.
	/// </summary>
	private bool isPlayStart;

	#region ■アクセサ
	//===================================================================
	// アクセサ
	//===================================================================

	public string cue { get { return mCue; } }

	/// <summary>
	/// ステータスゲッター(存在しなければSTOP)
	/// </summary>
	public CriAtomSource.Status status { get { return (null != mAtomSource) ? mAtomSource.status : CriAtomSource.Status.Stop; } }

	/// <summary>
	/// ループ設定ゲッター
	/// </summary>
	public bool loop { get { return (null != mAtomSource) ? mAtomSource.loop : false; } }

	#endregion

	#region ■内部動作処理
	//===================================================================
	// 内部動作処理
	//===================================================================

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		//NOTE 画面遷移でも音を再生破棄しないようシーン変更時に破棄しない
		DontDestroyOnLoad(gameObject);

		mParent = null;
		mCue = string.Empty;
		mAtomSource = null;
		mEndCallback = null;
	}

	/// <summary>
	/// 破棄時処理
	/// </summary>
	void OnDestroy()
	{
		// コールバック評価の取りこぼしがあるので念のため
		CalcCallback();
	}

	/// <summary>
	/// 再生完了時コールバック設定されてたら呼ぶようにする
	/// </summary>
	void Update()
	{
		// Initialize must run before the first Update, because mAtomSource is used without a null
		// check.
		if( mEndCallback != null && mAtomSource.status == CriAtomSource.Status.PlayEnd && isPlayStart == true)
		{
			CalcCallback();
		}
	}

	#endregion

	#region ■登録関連処理
	//===================================================================
	// 登録関連処理
	//===================================================================

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="music">登録先プレイヤー</param>
	/// <param name="cue">登録するキュー</param>
	/// <param name="sheet">登録するキューシート</param>
	/// <param name="volume">初期状態のボリューム</param>
	public void Initialize(Music music, string cue, string sheet, float volume = 1.0f)
	{
		mParent = music;
		mCue = cue;
		
		// サウンドソース取得
		mAtomSource = GetComponent<CriAtomSource>();
		
		// キューシート登録		
		mAtomSource.cueSheet = sheet;
		
		// 初期ボリューム登録
		mAtomSource.volume = volume;
	}

	#endregion

	#region ■再生関連処理
	//===================================================================
	// 再生関連処理
	//===================================================================

	/// <summary>
	/// 再生
	/// </summary>
	public void	Play(bool isLoop)
	{
		Play(isLoop,null);
	}

	/// <summary>
	/// 再生
	/// </summary>
	public void Play(bool isLoop,SoundManager.PlayEnd _callback)
	{
		isPlayStart = false;
		// 再生終了時にコールバック呼ばれるように設定する
		if( _callback != null )
		{
			mEndCallback = _callback;
		}
		
		StartCoroutine(PlayCoroutine(isLoop));
	}
	
	/// <summary>
	/// 再生(コルーチン)
	/// </summary>
	System.Collections.IEnumerator PlayCoroutine(bool isLoop) {

		// Waits while a CPK bind is in progress so the cue can be found.
		while(mParent.bindState == Music.BindState.Set)
		{
			yield return null;
		}
		
		mAtomSource.loop = isLoop;
		mAtomSource.Play(mCue);
		isPlayStart = true;

	}

	/// <summary>
	/// 切り替え
	/// </summary>
	/// <param name="cue">変更先キュー</param>
	public void Change(string cue, bool isLoop=false)
	{
		// Switching cues stops without firing the end callback, which stays set for the new cue.
		mAtomSource.Stop();
		mCue = cue;
		StartCoroutine(PlayCoroutine(isLoop));
	}

	/// <summary>
	/// 停止
	/// </summary>
	public void	Stop()
	{
		// Cancels a pending play; acts while Playing or while a play waits to start, then fires the end callback.
		StopAllCoroutines();
		if (mAtomSource.status == CriAtomSource.Status.Playing)
		{
			mAtomSource.Stop();
			CalcCallback();
		}
		else if (!isPlayStart)
		{
			CalcCallback();
		}
	}

	/// <summary>
	/// 一時停止
	/// </summary>
	public void Pause()
	{
		if (mAtomSource.status == CriAtomSource.Status.Playing)
		{
			mAtomSource.Pause(true);
		}
	}

	/// <summary>
	/// 再再生
	/// </summary>
	public void Resume()
	{
		if (mAtomSource.status == CriAtomSource.Status.Playing)
		{
			mAtomSource.Pause(false);
		}
	}

	#endregion

	#region ■ボリューム関連処理
	//===================================================================
	// ボリューム関連処理
	//===================================================================

	/// <summary>
	/// ボリュームセット
	/// </summary>
	/// <param name="volume">セットしたいボリューム</param>
	public void SetVolume(float volume)
	{
		mAtomSource.volume = volume;
	}
	
	/// <summary>
	/// ＳＥのピッチ変更(個別)
	/// </summary>
	/// <param name="pitch">セットしたいピッチ</param>
	public void Pitch(float pitch)
	{
		mAtomSource.pitch = pitch;
	}


	#endregion

	#region ■コールバック関連処理
	//===================================================================
	// コールバック関連処理
	//===================================================================
	
	/// <summary>
	/// コールバック評価
	/// </summary>
	void CalcCallback()
	{
		if (mEndCallback != null)
		{
			// Cleared after the call so each callback fires at most once.
			mEndCallback();
			mEndCallback = null;
		}
	}
	#endregion	
}
