/*
 * Plays background music, sound effects and voices through CRI Atom players that it creates and
 * destroys itself, and it stays alive across scene loads. Install records the cue sheet and file
 * paths, then starts a coroutine that binds a CPK if one is given, registers the ACF and adds the
 * cue sheet. While a CPK bind is pending, bindState makes each MusicPlayer hold its playback.
 * Effects and voices sit in dictionaries keyed by rising ids, and LateUpdate destroys entries that
 * finished without looping. Background music uses a main and a sub player: PlayBGM, StopBGM and
 * the fade methods set flags and a shared timer, which Update turns into volumes each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 音楽管理クラス
/// BGMはMAX2つで再生
/// SE,ボイスはランにタイムごとに設定した上限数まで再生可能
/// </summary>
public class Music : MonoBehaviour
{
	/// <summary>
	/// Seconds used by a fading StopBGM.
	/// </summary>
	readonly float DEFAULT_FADE_TIME= 3.0f;

	#region ■メンバ変数
	//===================================================================
	// メンバ変数
	//===================================================================

	// シートファイル名
	private string mSheet;
	// ACFファイルパス
	private string mAcfPath;
	// ACBファイルパス
	private string mAcbPath;
	// AWBファイルパス
	private string mAwbPath;
	// CPKファイルパス
	private string mCpkPath;
	// SE音源リスト
	private Dictionary<uint, MusicPlayer>	mSeList;
	// SE番号リスト
	private uint 							mSeCount;
	// ボイス音源リスト
	private Dictionary<uint, MusicPlayer>	mVoiceList;
	// ボイス番号リスト
	private uint 							mVoiceCount;
	// BGM再生音源（メイン）
	private MusicPlayer	mMainBgm;
	// BGM再生音源（サブ）
	private MusicPlayer	mSubBgm;
	// 現在の設定値
	private float mMasterVolumeBGM;
	/// <summary>
	/// Last value given to the matching setter. The getters read the user settings instead, and new
	/// players start with the getter's value.
	/// </summary>
	private float mMasterVolumeSE;
	private float mMasterVolumeVoice;
	// CPKファイルの読み込み状態
	public enum BindState
	{
		/// <summary>
		/// No CPK bind is pending, either because none was requested or because Init reset the
		/// state.
		/// </summary>
		None,			// 未設定
		/// <summary>
		/// A CPK path was given and its bind has not completed yet. MusicPlayer.PlayCoroutine waits
		/// while the state is Set.
		/// </summary>
		Set,			// 設定済み
		/// <summary>
		/// The bind attempt has finished, whether it succeeded or failed.
		/// </summary>
		End,			// 読み込み終了
	}
	public BindState bindState { get { return mBind; } }	
	private BindState mBind;	
	// バインダー
	private CriFsBinder mBinder;	
	// バインドID
	private uint mBindId;		
	// 自動クロスフェード制御用
	private bool mIsAutoCross;		
	/// <summary>
	/// Length in seconds of the current fade, compared against mCrossTime.
	/// </summary>
	private float mCrossFinishTime;	
	/// <summary>
	/// Seconds elapsed in the current fade. The cross fade, the single fade and the volume fades
	/// all share it, so starting any of them restarts the timer for all.
	/// </summary>
	private float mCrossTime;		
	/// <summary>
	/// Seconds at the start of an automatic cross fade during which the incoming main track stays
	/// silent.
	/// </summary>
	private float mCrossFadeDelay = 0f;	
	/// <summary>
	/// Set by a fading StopBGM. Update lowers the main track to zero over mCrossFinishTime.
	/// </summary>
	private bool mIsSingleFade;	
	/// <summary>
	/// Driven by FadeOutVolumeBGM and FadeInVolumeBGM, which keep at most one of the two true.
	/// PlayBGM and StopBGM clear both.
	/// </summary>
	private bool mIsFadeOutVolume;	
	private bool mIsFadeInVolume;	

	#endregion

	public delegate void PlayEnd();

	/// <summary>
	/// Init must run here, before any other call, because it creates the dictionaries that the
	/// other methods iterate.
	/// </summary>
	protected void Awake()
	{
		//NOTE 画面遷移でも音を再生破棄しないようシーン変更時に破棄しない
		DontDestroyOnLoad(gameObject);

		// 初期化
		Init();
	}

	protected void Update()
	{
		// BGM自動クロスフェード処理
		if (mIsAutoCross && mMainBgm != null && mSubBgm != null)
		{
			// The outgoing sub track falls from the master volume to silence over the fade length
			// minus the delay. The incoming main track rises from silence over the same span,
			// starting after the delay.
			mCrossTime += Time.deltaTime;
			// A fade length of zero or less finishes on the first frame.
			if (mCrossTime >= mCrossFinishTime)
			{
				FinishCrossBGM();
			}
			else
			{
				// Example with time 3 and delay 1, so the span is 2. At 1.5 s the sub is at 0.25
				// of the master volume and the main at 0.25. At 2.5 s the sub is at 0 and the main
				// at 0.75. At 3 s FinishCrossBGM sets the main to the full master volume.
				float time = mCrossFinishTime - mCrossFadeDelay;
				float volumeSub = (mCrossTime < time ? mCrossTime / time : 1.0f);
				float toVolumeSub = (1.0f - volumeSub) * mMasterVolumeBGM;
				mSubBgm.SetVolume(toVolumeSub);
				float volumeMain = (mCrossTime < mCrossFadeDelay ? 0.0f : (mCrossTime - mCrossFadeDelay) / time);
				float toVolumeMain = (volumeMain > 1.0f ? mMasterVolumeBGM : volumeMain * mMasterVolumeBGM);
				mMainBgm.SetVolume(toVolumeMain);
			}
		}
		else if (mIsSingleFade && mMainBgm != null)
		{
			// A fading stop lowers the main track linearly from the master volume to zero. With
			// the default 3 seconds it is at half volume after 1.5 seconds.
			mCrossTime += Time.deltaTime;
			if (mCrossTime >= mCrossFinishTime)
			{
				// The main player is left silent rather than stopped or destroyed, so the next
				// PlayBGM reuses it and restores its volume.
				FinishSingleBGM();
			}
			else
			{
				float time = mCrossFinishTime;
				float volumeSub = mCrossTime / time;
				float toVolumeSub = volumeSub * mMasterVolumeBGM;
				mMainBgm.SetVolume(mMasterVolumeBGM - toVolumeSub);
			}
		}

		// The volume fades are checked separately from the cross and single fades, but they use
		// the same mCrossTime and mCrossFinishTime.
		if (mIsFadeOutVolume && mMainBgm != null)
		{
			mCrossTime += Time.deltaTime;
			if (mCrossTime >= mCrossFinishTime)
			{
				// The volume is set to exactly zero at the end, because the last linear step stops
				// short of it.
				mMainBgm.SetVolume(0);
				mIsFadeOutVolume = false;
			}
			else
			{
				float time = mCrossFinishTime;
				float volumeSub = mCrossTime / time;
				float toVolumeSub = volumeSub * mMasterVolumeBGM;
				mMainBgm.SetVolume(mMasterVolumeBGM - toVolumeSub);
			}
		}
		else if (mIsFadeInVolume && mMainBgm != null)
		{
			// The volume rises linearly from zero to the master volume. For example, a 2 second
			// fade at master 0.8 gives 0.4 after 1 second.
			mCrossTime += Time.deltaTime;
			if (mCrossTime >= mCrossFinishTime)
			{
				mMainBgm.SetVolume(mMasterVolumeBGM);
				mIsFadeInVolume = false;
			}
			else
			{
				float time = mCrossFinishTime;
				float volumeSub = mCrossTime / time;
				float toVolumeSub = volumeSub * mMasterVolumeBGM;
				mMainBgm.SetVolume(toVolumeSub);
			}
		}

	}

	protected void LateUpdate()
	{
		bool removed;
		// 再生終了したのを検知し削除
		do
		{
			// Finished non-looping effects are destroyed and removed one at a time. The scan
			// restarts after each removal, because changing a Dictionary while a foreach
			// enumerates it makes the enumerator throw.
			removed = false;
			foreach( KeyValuePair<uint, MusicPlayer> pair in mSeList )
			{
				// 再生終了済み
				if(pair.Value.status == CriAtomSource.Status.PlayEnd && pair.Value.loop == false)
				{
					DestroyPlayer(pair.Value);
					mSeList.Remove(pair.Key);
					removed = true;
					break;
				}
			}
		} while(removed);

		// 再生終了したのを検知し削除
		do
		{
			// Voices are reaped the same way as effects.
			removed = false;
			foreach( KeyValuePair<uint, MusicPlayer> pair in mVoiceList )
			{
				// 再生終了済み
				if(pair.Value.status == CriAtomSource.Status.PlayEnd && pair.Value.loop == false)
				{
					DestroyPlayer(pair.Value);
					mVoiceList.Remove(pair.Key);
					removed = true;
					break;
				}
			}
		} while(removed);
	}

	/// <summary>
	/// Without a Pro license, Uninstall returns at once and the players are left in place.
	/// </summary>
	protected void OnDestroy()
	{
		// 一応念のため破棄
		Uninstall();
	}

	#region ■アクセサ
	//===================================================================
	// アクセサ
	//===================================================================

	public float MasterVolumeBGM
	{
		// Reads the user's stored setting divided by MAX_VOLUME, not the field the setter writes.
		// For example, a stored 5 with MAX_VOLUME 10 gives 0.5.
		get { return (float)Global.user.bgmVolume / Global.user.MAX_VOLUME; } 
		set
		{
			// Only the main track is updated here. A cross fade or volume fade in progress picks
			// up the new field on its next Update step.
			mMasterVolumeBGM = value;
			if (mMainBgm != null)
			{
				mMainBgm.SetVolume(mMasterVolumeBGM);
			}
		}
	}
	public float MasterVolumeSE
	{
		get { return (float)Global.user.seVolume / Global.user.MAX_VOLUME; } 
		set
		{
			mMasterVolumeSE = value;
			// Every live effect is set to the same volume, replacing any level a player had
			// before.
			foreach( KeyValuePair<uint, MusicPlayer> pair in mSeList )
			{
				pair.Value.SetVolume(mMasterVolumeSE);
			}
		}
	}
	public float MasterVolumeVoice
	{
		get { return (float)Global.user.voiceVolume / Global.user.MAX_VOLUME; } 
		set
		{
			mMasterVolumeVoice = value;
			// Every live voice is set to the same volume.
			foreach( KeyValuePair<uint, MusicPlayer> pair in mVoiceList )
			{
				pair.Value.SetVolume(mMasterVolumeVoice);
			}
		}
	}
	#endregion

	#region ■セットアップ関連処理
	//===================================================================
	// セットアップ関連処理
	//===================================================================

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		// ACFはあらかじめ登録しておく

		// ACBは引数で切り替え
		mSheet = string.Empty;
		// Resets every path, list, counter, fade flag and the bind state. Awake and Uninstall both
		// call this. Replacing the dictionaries drops references without destroying the players,
		// so Uninstall destroys them first.
		mAcfPath = string.Empty;
		mAcbPath = string.Empty;
		mAwbPath = string.Empty;
		mCpkPath = string.Empty;

		// SEキャッシュリスト
		mSeList = new Dictionary<uint, MusicPlayer>();
		// The id counters restart, so ids issued before an Uninstall can be issued again
		// afterwards.
		mSeCount = 0;

		// ボイスキャッシュリスト
		mVoiceList = new Dictionary<uint, MusicPlayer>();
		mVoiceCount = 0;

		// BGM再生音源
		mMainBgm = null;
		mSubBgm = null;

		// クロスフェード制御用
		mIsAutoCross = false;
		mIsSingleFade = false;
		mIsFadeInVolume = false;
		mIsFadeOutVolume = false;

		// CPKの管理用
		mBind = BindState.None;
		mBinder = null;
		mBindId = 0;

		// 音量調整(maxで余計に補正かかっていたので)
		mMasterVolumeBGM = MasterVolumeBGM;
		// The fields are seeded from the user settings through the getters.
		mMasterVolumeSE = MasterVolumeSE;
		mMasterVolumeVoice = MasterVolumeVoice;
	}


	/// <summary>
	/// 読み込み
	/// </summary>
	/// <param name="sheet">キューシート名</param>
	/// <param name="acb">ACBファイルパス</param>
	/// <param name="awb">AWBファイルパス</param>
	/// <param name="cpk">CPKファイルパス</param>
	public	void	Install(string sheet, string acf, string acb, string awb, string cpk = null, bool isUrawaza = false, System.Action callback = null )
	{
		// The base folder is the regular download path, or the Sound subfolder of the Urawaza temp
		// path when isUrawaza is true.
		string dataPath = string.Empty;
		//通常ダウンロードファイルからとるか専用DLファイルからとるか
		if (!isUrawaza) {
			dataPath =  Util.GetDownloadDataPath ();
		} else {
			dataPath = Util.GetUrawazaTempDataPath() ;
			dataPath = System.IO.Path.Combine (dataPath, "Sound");
		}

        // Without a Pro license nothing is recorded and the callback is never invoked.
        if(!App.HasProLicense())
        {
            return;
        }

		mSheet = sheet;

		// Without a CPK, the ACB, AWB and ACF are loose files under the base folder. An empty ACB
		// or AWB argument leaves that path as it was.
		if(string.IsNullOrEmpty(cpk))
		{
			// CPKの記載がなければ、Buildされた個数のCPKから取ります。
			if(!string.IsNullOrEmpty(acb))
			{
				mAcbPath = System.IO.Path.Combine(dataPath, acb);
			}
			if(!string.IsNullOrEmpty(awb))
			{
				mAwbPath = System.IO.Path.Combine(dataPath, awb);
			}
			mAcfPath = System.IO.Path.Combine(dataPath, acf);
			mBind = BindState.None;
		}
		else
		{
			// With a CPK, only the archive is resolved on disk. The ACF, ACB and AWB names are
			// kept as given and passed with the binder to the CRI calls. The Set state makes
			// players wait until the bind ends.
			mCpkPath = System.IO.Path.Combine(dataPath, cpk);
			mAcfPath = acf;
			mAcbPath = acb;
			mAwbPath = awb;
			mBind = BindState.Set;
		}
		// Without a CPK the coroutine never yields, so registration and the callback happen inside
		// this call. With a CPK they happen once the bind completes.
		StartCoroutine(InstallBind(callback));
	}

	/// <summary>
	/// CPK向けの読み込み処理
	/// </summary>
	/// <returns>なし</returns>
	private	System.Collections.IEnumerator	InstallBind(System.Action callback)
	{
		// 基本的に指定したCPKから取りたい
		if (!string.IsNullOrEmpty(mCpkPath))
		{
			// 1ファイルセットごとに分けて取る事にしている
			mBinder = new CriFsBinder();
			// A new binder is created for each CPK install.
			CriFsBindRequest request = CriFsUtility.BindCpk(mBinder, mCpkPath);

			// Suspends until CRI reports that the bind has finished.
			yield return request.WaitForDone(this);
			
			if (request.error == null)
			{
				mBindId = request.bindId;
				Debug.Log("Completed to bind CPK. (path=" + mCpkPath + ")");
			}
			else
			{
				// On failure the binder is dropped, so the ACF and the cue sheet below are
				// registered without it.
				mBindId = 0;
				mBinder = null;
				Debug.LogWarning("Failed to bind CPK. (path=" + mCpkPath + ")");
			}

			// End is set on success or failure, which releases any MusicPlayer waiting in
			// PlayCoroutine.
			mBind = BindState.End;
		}
		
		// Both calls run whether or not a CPK was bound. mBinder is null when none was bound.
		CriAtomEx.RegisterAcf(mBinder, mAcfPath);
		CriAtom.AddCueSheet(mSheet, mAcbPath, mAwbPath, mBinder);

		// The callback runs only after the ACF and the cue sheet are registered.
		if( callback != null )
		{
			callback();
		}

	}
	

	/// <summary>
	/// 破棄
	/// </summary>
	public void	Uninstall()
	{
        if(!App.HasProLicense())
        {
            return;
        }

		// SE音源を破棄
		foreach( KeyValuePair<uint, MusicPlayer> pair in mSeList )
		{
			DestroyPlayer(pair.Value);
		}
		// ボイス音源を破棄
		foreach( KeyValuePair<uint, MusicPlayer> pair in mVoiceList )
		{
			DestroyPlayer(pair.Value);
		}
			
		// BGM音源を破棄
		DestroyPlayer(mMainBgm);
		// Both BGM players are destroyed. DestroyPlayer ignores null.
		DestroyPlayer(mSubBgm);

		// バインドを終了
		if (mBind == BindState.End && mBinder != null)
		{
			// Unbinding happens only for a bind that succeeded, because a failed bind leaves
			// mBinder null.
			CriFsBinder.Unbind(mBindId);
			mBinder.Dispose();
		}

		// ACFを削除
		if (!string.IsNullOrEmpty(mSheet))
		{
			// Removing the cue sheet and unregistering the ACF both depend on a sheet name having
			// been recorded by Install.
			CriAtom.RemoveCueSheet(mSheet);
			CriAtomEx.UnregisterAcf();
		}

		// 初期化
		Init();
	}
	#endregion

	#region ■SE関連処理
	//===================================================================
	// SE関連処理
	//===================================================================

	/// <summary>
	/// ＳＥ再生
	/// </summary>
	/// <param name="cue">キュー名</param>
	/// <param name="isLoop">リピートするか</param>
	/// <returns>セットした再生コントロールキー</returns>
	public uint	PlaySE(string cue, bool isLoop = false )
	{
        // Returns 0 without a Pro license. Issued ids start at 1.
        if(!App.HasProLicense())
        {
            return 0;
        }

		// Delegates to the overload that takes a callback, passing none.
		return	PlaySE(cue,null,isLoop);
	}

	/// <summary>
	/// ＳＥ再生
	/// </summary>
	/// <param name="cue">キュー名</param>
	/// <param name="_callback">再生完了時に呼ばれるコールバック</param>
	/// <param name="isLoop">リピートするか</param>
	/// <returns>再生コントロールキー</returns>
	public uint	PlaySE( string cue ,SoundManager.PlayEnd _callback, bool isLoop = false )
	{
        if(!App.HasProLicense())
        {
            return 0;
        }

		// Caps concurrent players per cue. When ten entries with this cue are already listed,
		// nothing plays and 0 is returned. Finished players still count until LateUpdate removes
		// them.
		int playingSameCueCount = 0;
		foreach( var item in mSeList.Values )
		{
			if( item.cue == cue )
			{
				playingSameCueCount++;
			}
		}

		if( playingSameCueCount >= 10 )
		{
			return 0;
		}

		// とりあえずIDは毎回独自で生成して管理(ID枯渇は回避)
		mSeCount++;
		// The counter only grows, so ids are not reused until the next Init. The first id after
		// Init is 1.
		uint id = mSeCount;

		MusicPlayer player = CreatePlayer(cue);
		// The start volume comes from the user setting through the getter.
		player.Initialize(this, cue, mSheet, MasterVolumeSE);
		// The player may defer the actual start until a pending CPK bind ends, but the returned id
		// is usable at once.
		player.Play(isLoop, _callback);
		mSeList.Add(id, player);

		return id;
	}

	/// <summary>
	/// ボイス再生
	/// </summary>
	/// <param name="cue">キュー名</param>
	/// <param name="_callback">再生完了時に呼ばれるコールバック</param>
	/// <param name="isLoop">リピートするか</param>
	/// <returns>再生コントロールキー</returns>
	public uint	PlayVoice( string cue ,SoundManager.PlayEnd _callback, bool isLoop = false )
	{
        if(!App.HasProLicense())
        {
            return 0;
        }

		// Uses the same cap of ten per cue and the same id scheme as PlaySE, but with a separate
		// counter, so an effect and a voice can share an id number.
		int playingSameCueCount = 0;
		foreach( var item in mVoiceList.Values )
		{
			if( item.cue == cue )
			{
				playingSameCueCount++;
			}
		}

		if( playingSameCueCount >= 10 )
		{
			return 0;
		}

		// とりあえずIDは毎回独自で生成して管理(ID枯渇は回避)
		mVoiceCount++;
		uint id = mVoiceCount;

		MusicPlayer player = CreatePlayer(cue);
		player.Initialize(this, cue, mSheet, MasterVolumeVoice);
		player.Play(isLoop, _callback);
		mVoiceList.Add(id, player);

		return id;
	}
	/// <summary>
	/// ＳＥ停止(個別)
	/// </summary>
	/// <param name="controlId">セットした再生コントロールキー</param>
	public void StopSEDirect(uint controlId)
	{
        if(!App.HasProLicense())
        {
            return;
        }

		// Unknown ids are ignored. DestroyPlayer stops the player again before destroying its
		// object.
		if (mSeList.ContainsKey(controlId))
		{
			mSeList[controlId].Stop();
			DestroyPlayer(mSeList[controlId]);
			mSeList.Remove(controlId);
		}
	}

	/// <summary>
	/// Stops the SE group.
	/// </summary>
	/// <param name="seId">Se identifier.</param>
	public void StopSEGroup(uint seId)
	{
        if(!App.HasProLicense())
        {
            return;
        }

		// Keys are copied first so that entries can be removed inside the loop. The group id is
		// formatted to four digits, so 12 matches the cue se_0012, while ids above 9999 keep all
		// their digits.
		List<uint> keyList = new List<uint> (mSeList.Keys);
		foreach (uint controlId in keyList) {
			MusicPlayer player = mSeList[controlId];
			if ( player.cue.Equals("se_"+seId.ToString ("0000")) ) {
				player.Stop();
				DestroyPlayer(player);
				mSeList.Remove(controlId);
			}
		}
	}

	/// <summary>
	/// ＳＥ一時停止
	/// </summary>
	/// <param name="id">ＳＥコントロールキー</param>
	public void PauseSE(uint id)
	{
		// Has no license check. Unknown ids are ignored.
		if (mSeList.ContainsKey(id))
		{
			mSeList[id].Pause();
		}
	}

	/// <summary>
	/// ＳＥ再再生
	/// </summary>
	/// <param name="id">ＳＥコントロールキー</param>
	public void ResumeSE(uint id)
	{
		if (mSeList.ContainsKey(id))
		{
			// MusicPlayer.Resume acts only when the source reports Playing.
			mSeList[id].Resume();
		}
	}

	/// <summary>
	/// ＳＥ停止(全体)
	/// </summary>
	public void StopAllSE()
	{
		foreach( KeyValuePair<uint, MusicPlayer> pair in mSeList )
		{
			pair.Value.Stop();
			DestroyPlayer(pair.Value);
		}
		// A new dictionary replaces the old one, because removing entries inside the foreach would
		// throw.
		mSeList = new Dictionary<uint, MusicPlayer>();
	}

	/// <summary>
	/// ＳＥ一時停止(全体)
	/// </summary>
	public void PauseAllSE()
	{
		foreach( KeyValuePair<uint, MusicPlayer> pair in mSeList )
		{
			pair.Value.Pause();
		}
	}

	/// <summary>
	/// ＳＥ再再生(全体)
	/// </summary>
	public void ResumeAllSE()
	{
		foreach( KeyValuePair<uint, MusicPlayer> pair in mSeList )
		{
			pair.Value.Resume();
		}
	}

	/// <summary>
	/// ＳＥのピッチ変更(個別)
	/// </summary>
	/// <param name="controlId">セットした再生コントロールキー</param>
	public void PitchSEDirect(uint controlId, float pitch)
	{
        if(!App.HasProLicense())
        {
            return;
        }

		// The pitch applies only to an id that is still in the list.
		if (mSeList.ContainsKey(controlId))
		{
			mSeList[controlId].Pitch(pitch);
		}
	}
	#endregion
	
	#region ■ボイス関連処理
	//===================================================================
	// ボイス関連処理
	//===================================================================
	
	/// <summary>
	/// ボイス停止(個別)
	/// </summary>
	/// <param name="controlId">セットした再生コントロールキー</param>
	public void StopVoiceDirect(uint controlId)
	{
        if(!App.HasProLicense())
        {
            return;
        }

		// Unknown ids are ignored, as in StopSEDirect.
		if (mVoiceList.ContainsKey(controlId))
		{
			mVoiceList[controlId].Stop();
			DestroyPlayer(mVoiceList[controlId]);
			mVoiceList.Remove(controlId);
		}
	}
	
	/// <summary>
	/// Stops the voice group.
	/// </summary>
	/// <param name="seId">Se identifier.</param>
	public void StopVoiceGroup(uint seId)
	{
        if(!App.HasProLicense())
        {
            return;
        }

		// Matches voice cues against the same se_ plus four-digit name that StopSEGroup builds.
		List<uint> keyList = new List<uint> (mVoiceList.Keys);
		foreach (uint controlId in keyList) {
			MusicPlayer player = mVoiceList[controlId];
			if ( player.cue.Equals("se_"+seId.ToString ("0000")) ) {
				player.Stop();
				DestroyPlayer(player);
				mVoiceList.Remove(controlId);
			}
		}
	}
	
	/// <summary>
	/// ボイス一時停止
	/// </summary>
	/// <param name="id">ボイスコントロールキー</param>
	public void PauseVoice(uint id)
	{
		if (mVoiceList.ContainsKey(id))
		{
			mVoiceList[id].Pause();
		}
	}
	
	/// <summary>
	/// ボイス再再生
	/// </summary>
	/// <param name="id">ボイスコントロールキー</param>
	public void ResumeVoice(uint id)
	{
		if (mVoiceList.ContainsKey(id))
		{
			mVoiceList[id].Resume();
		}
	}
	
	/// <summary>
	/// ボイス停止(全体)
	/// </summary>
	public void StopAllVoice()
	{
		foreach( KeyValuePair<uint, MusicPlayer> pair in mVoiceList )
		{
			pair.Value.Stop();
			DestroyPlayer(pair.Value);
		}
		// A new dictionary replaces the old one for the same reason as in StopAllSE.
		mVoiceList = new Dictionary<uint, MusicPlayer>();
	}
	
	/// <summary>
	/// ボイス一時停止(全体)
	/// </summary>
	public void PauseAllVoice()
	{
		foreach( KeyValuePair<uint, MusicPlayer> pair in mVoiceList )
		{
			pair.Value.Pause();
		}
	}
	
	/// <summary>
	/// ボイス再再生(全体)
	/// </summary>
	public void ResumeAllVoice()
	{
		foreach( KeyValuePair<uint, MusicPlayer> pair in mVoiceList )
		{
			pair.Value.Resume();
		}
	}
	#endregion
	
	#region ■BGM関連処理
	//===================================================================
	// BGM関連処理
	//===================================================================

	/// <summary>
	/// ＢＧＭ再生
	/// </summary>
	/// <param name="cue">キュー名</param>
	public void	PlayBGM(string cue,bool isCrossFade = false,bool isAutoCross = true,float time = 3.0f,float delay = 0)
	{
        if(!App.HasProLicense())
        {
            return;
        }

		// Any volume fade is cancelled before a path is chosen.
		mIsFadeOutVolume = false;
		mIsFadeInVolume = false;

		// With no main player, a new looping player starts at the user's BGM volume and the fade
		// arguments are ignored.
		if (mMainBgm == null)
		{
			mMainBgm = CreatePlayer(cue);
			mMainBgm.Initialize(this, cue, mSheet, MasterVolumeBGM);
			mMainBgm.Play(true);
		}
		else
		{
			// Cancels a fading stop, so its silent main player is reused below.
			mIsSingleFade = false;
			// クロスフェードをしないときは鳴っている曲をそのまま切り替える
			if( (isCrossFade == false ) )
			{
				// Without a cross fade, a different cue replaces the main track in place. The sub
				// is stopped, the automatic cross fade is cancelled, and Change restarts the same
				// player on the new cue.
				if (mMainBgm.cue.Equals(cue) == false)
				{
					if( null != mSubBgm )
					{
						mSubBgm.Stop();
					}
					mMainBgm.SetVolume( MasterVolumeBGM );
					mIsAutoCross = false;
					mMainBgm.Change(cue, true);
				}
				else
				{
					// The same cue keeps playing without interruption. Only its volume is
					// restored, which undoes a fading stop.
					mMainBgm.SetVolume( MasterVolumeBGM );
				}
			} else {
				// クロスフェードするとき
				if (mMainBgm.cue.Equals(cue))
				{
					// Asking to cross fade to the cue already playing only restores its volume.
					mMainBgm.SetVolume(MasterVolumeBGM);
					return;
				}
				
				// With isAutoCross false, Update does not drive the fade and SetCrossVolume is
				// left to do it. The timers are still reset.
				mIsAutoCross = isAutoCross;
				mCrossFinishTime = time;
				mCrossTime = 0;
				mCrossFadeDelay = delay;
				
				// サブを退避
				MusicPlayer temp = mMainBgm;
				// After the swap, the old main becomes the sub and fades out, and the former sub,
				// if there is one, is reused for the new cue.
				mMainBgm = mSubBgm;
				mSubBgm = temp;
				
				// サブとして新しく作る
				if (mMainBgm == null)
				{
					// A newly created incoming player starts silent, at volume 0.
					mMainBgm = CreatePlayer(cue);
					mMainBgm.Initialize(this, cue, mSheet, 0.0f);
					mMainBgm.Play(true);
				}
				else
				{
					// The reused player keeps its current volume until a fade step sets a new one.
					mMainBgm.Change(cue, true);
				}
			}
		}
	}
	
	/// <summary>
	/// ＢＧＭ停止
	/// </summary>
	/// <param name="isFadeStop">フェードして止めるかどうか</param>
	public void	StopBGM(bool isFadeStop)
	{
        if(!App.HasProLicense())
        {
            return;
        }

		// A fading stop only starts the timer. The main player is kept and ends silent instead of
		// being destroyed.
		mIsFadeOutVolume = false;
		mIsFadeInVolume = false;

		if( null != mMainBgm )
		{
			if(isFadeStop)
			{
				mIsSingleFade = true;
				mCrossFinishTime = DEFAULT_FADE_TIME;
				mCrossTime = 0;
			}
			else
			{
				// An immediate stop destroys only the main player. A sub left from a cross fade
				// stays as it is.
				mIsSingleFade = false;
				mMainBgm.Stop();
				DestroyPlayer(mMainBgm);
				mMainBgm = null;
			}
		}
	}
	
	/// <summary>
	/// ＢＧＭ一時停止
	/// </summary>
	public void PauseBGM()
	{
		// Has no license check, and neither does ResumeBGM.
		if( null != mMainBgm )
		{
			mMainBgm.Pause();
		}
	}
	
	/// <summary>
	/// ＢＧＭ再再生
	/// </summary>
	public void ResumeBGM()
	{
		if( null != mMainBgm )
		{
			mMainBgm.Resume();
		}
	}
	#endregion
	
	#region ■プレイヤー操作関連処理
	//===================================================================
	// プレイヤー操作関連処理
	//===================================================================
	
	/// <summary>
	/// プレイヤー作成
	/// </summary>
	/// <param name="cue">キュー名</param>
	/// <returns>生成したプレイヤー</returns>
	private MusicPlayer	CreatePlayer(string cue)
	{
		// プレハブ取得
		Object	rec = Resources.Load("CRI/Music/MusicPlayer",typeof(GameObject));
		
		// インスタンス化
		GameObject go	= Object.Instantiate(rec) as GameObject;
		
		// 名前をイベント名に設定
		go.name = cue;
		
		// スクリプト取得
		MusicPlayer player	= go.GetComponent<MusicPlayer>();
		
		// Each call loads the prefab from Resources and instantiates it, naming the object after
		// the cue. Initialize must be called before Play, because the player looks up its audio
		// source there.
		return player;
	}
	
	/// <summary>
	/// プレイヤー破棄
	/// </summary>
	/// <param name="player">破棄するプレイヤー</param>
	private void DestroyPlayer(MusicPlayer player)
	{
		if( null != player )
		{
			// Stop runs before DestroyImmediate, and the player's OnDestroy also evaluates the end
			// callback. Because the callback is cleared once it runs, a pending callback fires at
			// most once.
			player.Stop();
			Object.DestroyImmediate(player.gameObject);
		}
	}
	
	/// <summary>
	/// クロスフェード度合いセット
	/// </summary>
	/// <param name="_subVolume">セットしたいボリューム</param>
	public void SetCrossVolume(float _subVolume)
	{
		// A manual cross fade that needs both players. The main track gets 1 minus the value and
		// the sub gets the value itself, neither scaled by the master volume: 0.3 gives main 0.7
		// and sub 0.3. A value of 1 or more calls FinishCrossBGM.
		if( _subVolume >= 1.0f )
		{
			FinishCrossBGM();
		}
		else
		{
			mMainBgm.SetVolume(1.0f - _subVolume);
			mSubBgm.SetVolume(_subVolume);
		}
	}

	/// <summary>
	/// BGMフェードアウト
	/// </summary>
	/// <param name="time">フェードアウトする秒数</param>
	public void FadeOutVolumeBGM(float time)
	{
		// Shares mCrossTime and mCrossFinishTime with the cross and single fades, so it restarts
		// their timer too. Update lowers the main track from the master volume to zero.
		mCrossFinishTime = time;
		mCrossTime = 0;
		mIsFadeOutVolume = true;
		mIsFadeInVolume = false;
	}

	/// <summary>
	/// BGMフェードイン
	/// </summary>
	/// <param name="time">フェードインする秒数</param>
	public void FadeInVolumeBGM(float time)
	{
		// Update raises the main track from zero to the master volume over the given seconds.
		mCrossFinishTime = time;
		mCrossTime = 0;
		mIsFadeOutVolume = false;
		mIsFadeInVolume = true;
	}
	
	/// <summary>
	/// クロスフェード終了したときの設定を反映させる
	/// </summary>
	private void FinishCrossBGM()
	{
		// The sub is silenced and stopped but kept, so the next cross fade swaps it back in and
		// reuses it.
		mMainBgm.SetVolume(mMasterVolumeBGM);
		mSubBgm.SetVolume(0.0f);
		mSubBgm.Stop();
		mIsAutoCross = false;
	}
	
	/// <summary>
	/// 単体フェードアウト終了したときの設定を反映させる
	/// </summary>
	private void FinishSingleBGM()
	{
		// Silences the main player without stopping it.
		mMainBgm.SetVolume(0.0f);
		mIsSingleFade = false;
	}
	#endregion
}
