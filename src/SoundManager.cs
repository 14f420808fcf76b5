using UnityEngine;
using System.Collections;

/// <summary>
/// サウンドマネージャー
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>{
	public static class eSE { public const uint TAB = 1; public const uint CANCEL = 2; public const uint POPUP2 = 3; public const uint POPUP3 = 4; public const uint POPUP4 = 5; }
	public static class eDefault { public const uint TouchButton = 1; public const uint Success = 2; }
	public static class eSoundId { public const uint SE_006 = 6; public const uint SE_007 = 7; public const uint SE_011 = 11; }
	public static class SEID { public const uint GAUGE = 1; }

	public delegate void PlayEnd();
	
	static Music music;
	static Music urawazamusic;
	static Music storyVoice;

	static string fileName;
	static string urafileName;

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake() {
		// The flag is read before the base Awake so the block below could tell the first instance
		// apart.
		bool prev = isInstance;

		base.Awake();

		if(!prev && isInstance) {
		}
	}

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () {
		// Empty names compare unequal to any real file name, so the first install call always
		// proceeds.
		fileName = string.Empty;
		urafileName = string.Empty;
	}
	
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update () {
	
	}
	
	/// <summary>
	/// ゲーム内効果音・曲の登録
	/// </summary>
	public static void InstallMusic(){
		
		// Music, urawaza and story voice each get their own GameObject, created once and reused.
		if(null == music){
			var obj = new GameObject("Music");
			music = obj.AddComponent<Music>();
		}
		music.Install(
			"Guardians",
			"sound/guardians.acf",
			"sound/Guardians.acb",
			"sound/Guardians.awb"
		);

	}
	
	/// <summary>
	/// ゲーム内効果音・曲の停止
	/// </summary>
	public static void UninstallMusic(){
		
		if(null != music){
			music.Uninstall();
		}
	}

	/// <summary>
	/// 裏技用プレイヤーの登録
	/// </summary>
	/// <param name="_fileName">File name.</param>
	public static IEnumerator InstallUrawazaMusic(string _fileName, System.Action callback = null){
		
		if(null == urawazamusic){
			var obj = new GameObject("UrawazaMusic");
			urawazamusic = obj.AddComponent<Music>();
		}
		// isEnd starts true, so asking again for the file already installed skips the install and
		// calls back at once.
		bool isEnd = true;
		if(_fileName != urafileName) {
			isEnd = false;
			// The name is recorded before install completes, so a second call for the same file
			// during that time returns without waiting.
			urafileName = _fileName;
			urawazamusic.Install(
				"Guardians",
				_fileName + ".acf",
				_fileName + ".acb",
				_fileName + ".awb",
				null,
				true,
				() => {
					isEnd = true;
				}
			);
		}
		// Waits until the install callback runs; if it never runs, this coroutine never ends.
		while(!isEnd) {
			yield return null;
		}
		if(callback != null) {
			callback();
		}
	}

	/// <summary>
	/// 裏技用プレイヤーの解除
	/// </summary>
	public static void UninstallUrawazaMusic(){

		if(null != urawazamusic){
			urawazamusic.Uninstall();
			urafileName = string.Empty;
		}
	}

	/// <summary>
	/// ストーリー再生ボイスの登録
	/// </summary>
	/// <param name="_fileName">File name.</param>
	public static void InstallStoryVoice(string _fileName){
		
		if(null == storyVoice){
			var obj = new GameObject("StoryVoice");
			storyVoice = obj.AddComponent<Music>();
		}
		// fileName is only set in Start and never updated here, so this check only skips names
		// equal to that value.
		if(_fileName == fileName) return;
		storyVoice.Install(
			_fileName,
			"sound/guardians.acf",
			"sound/" + _fileName + ".acb",
			"sound/" + _fileName + ".awb"
		);
	}
	
	/// <summary>
	/// ストーリー再生ボイスの解除
	/// </summary>
	public static void UninstallStoryVoice(){

		if(null != storyVoice){
			storyVoice.Uninstall();
		}
	}

	/// <summary>
	/// 効果音を再生する
	/// </summary>
	/// <returns>
	/// コントロールするためのID
	/// </returns>
	/// <param name='se'>
	/// 再生したい効果音
	/// </param>
	public static uint PlaySE(uint se, bool isLoop = false){

		return PlaySE(se, null, isLoop);
	}

	/// <summary>
	/// 効果音を再生する
	/// </summary>
	/// <param name="se">Se.</param>
	/// <param name="_callback">Callback.</param>
	public static uint PlaySE(uint se, PlayEnd _callback, bool isLoop = false){
		
		// Before InstallMusic, the play methods return 0 and the stop and volume methods do
		// nothing.
		if(null == music){
			return 0;
		}
		// Cue names are zero-padded to four digits. Example: se 12 becomes "se_0012".
		return music.PlaySE("se_" + se.ToString("0000"), _callback, isLoop);
	}
	
	/// <summary>
	/// 再生中の効果音をIDを使って停止する
	/// </summary>
	/// <param name="controlId">Control identifier.</param>
	public static void StopSEDirect(uint controlId){
		
		if(null == music){
			return;
		}
		music.StopSEDirect(controlId);
	}

	/// <summary>
	/// SE同士でグループが組まれている場合そのグループのSEを停止する 
	/// </summary>
	/// <param name="seId">Se identifier.</param>
	public static void StopSEGroup(uint seId){

		if(null == music){
			return;
		}
		music.StopSEGroup(seId);
	}

	/// <summary>
	/// idを指定して、再生中のse音のピッチを上げる/下げる
	/// </summary>
	/// <param name="controlId">コントロールid</param>
	/// <param name="pitch">ピッチ</param>
	public static void PitchSEDirect(uint controlId, float pitch){
		
		if(null == music){
			return;
		}
		music.PitchSEDirect(controlId, pitch);
	}

	/// <summary>
	/// BGMを再生する
	/// </summary>
	/// <param name="bgm">Bgm.</param>
	public static void PlayBGM(uint bgm){
		
		if(null == music){
			return;
		}
		// Plays without cross-fade, using auto mode and a time of 3.
		music.PlayBGM("bgm_" + bgm.ToString("0000"), false, true, 3);
	}
	
	/// <summary>
	/// BGMを終了する
	/// </summary>
	/// <param name="isFadeStop">フェードさせて終了させるかどうか</param>
	public static void StopBGM(bool isFadeStop = false){
		
		if(null == music){
			return;
		}
		music.StopBGM(isFadeStop);
	}

	/// <summary>
	/// BGMをクロスフェードで再生する
	/// </summary>
	/// <param name="bgm">再生するBGM</param>
	/// <param name="isAuto">自動的にクロスフェードさせるか</param>
	/// <param name="time">クロスフェードさせる時間</param>
	public static void PlayCrossBGM(uint bgm, bool isAuto = true, float time = 3f, float delay = 0f){

		if(null == music){
			return;
		}
		music.PlayBGM("bgm_" + bgm.ToString("0000"), true, isAuto, time, delay);
	}

	/// <summary>
	/// クロスフェードで再生中のBGMのボリュームを変更する
	/// </summary>
	/// <param name="_subVolume">_sub volume.</param>
	//変更するボリュームの値
	public static void ChangeVolumeCrossBGM(float _subVolume){

		if(null == music){
			return;
		}
		music.SetCrossVolume(_subVolume);
	}

	/// <summary>
	/// ボリュームをフェードアウトさせる
	/// </summary>
	/// <param name="time">フェードさせる時間</param>
	public static void FadeOutVolumeBGM(float time = 2f){

		if(null == music){
			return;
		}
		music.FadeOutVolumeBGM(time);
	}
	
	/// <summary>
	/// ボリュームをフェードインさせる
	/// </summary>
	/// <param name="time">フェードさせる時間</param>
	public static void FadeInVolumeBGM(float time = 2f){
		
		if(null == music){
			return;
		}
		music.FadeInVolumeBGM(time);
	}

	/// <summary>
	/// ボイスを再生する
	/// </summary>
	/// <returns>The voice.</returns>
	/// <param name="voice">Voice.</param>
	public static void PlayVoice(string voice){
		
		PlayVoice(voice, null);
	}

	/// <summary>
	/// ボイスを再生する
	/// </summary>
	/// <returns>再生ID</returns>
	/// <param name="voice">Voice.</param>
	/// <param name="_callback">コールバック</param>
	public static uint PlayVoice(string voice, PlayEnd _callback){
		
		if(null == storyVoice){
			return 0;
		}
		return storyVoice.PlayVoice(voice, _callback);
	}

	/// <summary>
	/// ボイスを停止する
	/// </summary>
	/// <param name="id">再生時に発行されたID</param>
	public static void StopVoice(uint id){
		
		if(null == storyVoice){
			return;
		}
		storyVoice.StopVoiceDirect(id);
	}

	/// <summary>
	/// 裏技用のキューID文字列と曲を紐付け、登録する
	/// </summary>
	/// <returns>The urawaza.</returns>
	/// <param name="name">Name.</param>
	/// <param name="_callback">Callback.</param>
	public static uint PlayUrawaza(string name, PlayEnd _callback){

		if(null == urawazamusic){
			return 0;
		}
		// Urawaza cues are played through the SE path on their own player, so the id works with
		// Pause, Resume and Stop below.
		return urawazamusic.PlaySE(name, _callback);
	}

	/// <summary>
	/// 裏技再生を再開する
	/// </summary>
	/// <returns>The urawaza.</returns>
	/// <param name="id">Identifier.</param>
	public static void ResumeUrawaza(uint id){

		if(null == urawazamusic){
			return;
		}
		urawazamusic.ResumeSE(id);
	}

	/// <summary>
	/// 裏技を一次停止する
	/// </summary>
	/// <returns>The urawaza.</returns>
	/// <param name="id">Identifier.</param>
	public static void PauseUrawaza(uint id){

		if(null == urawazamusic){
			return;
		}
		urawazamusic.PauseSE(id);
	}

	/// <summary>
	/// 裏技を再生を停止する
	/// </summary>
	/// <returns>The urawaza.</returns>
	/// <param name="id">Identifier.</param>
	public static void StopUrawaza(uint id){

		if(null == urawazamusic){
			return;
		}
		urawazamusic.StopSEDirect(id);
	}

	/// <summary>
	/// click時に音量バランスを変更する
	/// </summary>
	public static void SetVolume(){

		if(null == music){
			return;
		}
		// Assigning each volume to itself runs the setter again so the stored values are applied
		// once more.
		music.MasterVolumeBGM = music.MasterVolumeBGM;
		music.MasterVolumeSE = music.MasterVolumeSE;
		music.MasterVolumeVoice = music.MasterVolumeVoice;
	}
}
