/*
 * Plays an enemy's named motions through a model controller and plays SEs at set times during
 * them. PlayMotion looks up the motions table by action name, then starts two coroutines on the
 * BattleEnemy. One plays or queues the clips and then invokes the stored end callback. The other
 * polls the same clips and plays each SE when its time arrives. Starting a new motion with clips
 * stops the previous pair first, and Initialize must run before any playback because every path
 * uses the model controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敵キャラクターのモーション制御を司るクラス
/// </summary>
public class BattleEnemyMotionControl : MonoBehaviour
{
	/// <summary>
	/// モーションデータ
	/// </summary>
	[Serializable]
	public struct sMotionData
	{
		public string		actionName;		//アニメーション名
		public bool			reverseFlag;	//逆再生用フラグ
		public AnimationClip[]	actionAnim;		//アニメーションクリップ
		/// <summary>
		/// Each entry is read as "frame:id" and entries without both parts are skipped; the frame
		/// is later divided by Configuration.ANIMATION_FRAMERATE to get seconds.
		/// </summary>
		public string[]		seList;			//動作中に鳴らすSE

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public sMotionData( string actName, AnimationClip[] action, string[] selist, bool reverse = false ) {
			actionName = actName;
			actionAnim = action;
			seList = selist;
			reverseFlag = reverse;
		}
	}
	
	//動的変数宣言部
	private System.Action				endCallback;		// アクション終了コールバック
	private IEnumerator					waitIEnr;			// 終了判定コルーチンイテレータ
	private IEnumerator					waitSeIEnr;			// SE再生中判定コルーチンイテレータ
	private string						nowActionName;
	
	/// <summary>
	/// Default table: Guard has no clips, so with these defaults PlayMotion("Guard") invokes the
	/// callback at once and plays nothing.
	/// </summary>
	public sMotionData[]			motions	= new sMotionData[]	{	new sMotionData("Idle",		new AnimationClip[1], new string[1]),
																	new sMotionData("Attack",	new AnimationClip[1], new string[1]),
																	new sMotionData("Forward",	new AnimationClip[1], new string[1]),
																	new sMotionData("Back",		new AnimationClip[1], new string[1]),
																	new sMotionData("Skill0",	new AnimationClip[1], new string[1]),
																	new sMotionData("Guard",	new AnimationClip[0], new string[1]),
																	new sMotionData("Damage",	new AnimationClip[1], new string[1]),
																	new sMotionData("Dead",		new AnimationClip[1], new string[1])	};
	protected BattleEnemy			battleEn;
	protected BattleModelControl	modelCtr;
	protected IEnumerator			actAnimIEnr;		// 行動アニメーションコルーチンイテレータ
public BattleEnemyMotionControl(){}
	public void Initialize(BattleEnemy battleEnemy, BattleModelControl modelControl)
	{
		battleEn = battleEnemy;
		modelCtr = modelControl;
		nowActionName = string.Empty;
	}
	
	public void PlayMotion(Action animEndCallback, string actionName, int motionCombo = 0)
	{
		// Stored before the lookup, replacing any callback still pending from an earlier motion.
		endCallback = animEndCallback;

		// 指定されたアクションのモーションデータを取得
		sMotionData? motionData = null;
		motionData = this.GetMotionData(actionName);
		// An unknown action name still completes: the callback runs immediately and nothing is
		// played.
		if(motionData == null) {
			if(endCallback != null) {
				endCallback();
				endCallback = null;
			}
			return;
		}

		string[] animNames = GetAnimName(motionData);

		List<int> seFramelist = new List<int>();
		List<int> seIDlist = new List<int>();
		for(int cnt=0; cnt<motionData.Value.seList.Length; cnt++) {
			string[] idList = motionData.Value.seList[cnt].Split(':');
			// "12:305" gives frame 12 and SE 305, while "12:" or an empty string is skipped;
			// int.Parse throws if either part is not a number.
			if(idList.Length >= 2 && !string.IsNullOrEmpty(idList[0]) && !string.IsNullOrEmpty(idList[1])) {
				seFramelist.Add(int.Parse(idList[0]));
				seIDlist.Add(int.Parse(idList[1]));
			}
		}
		// These looping motions restart their SE schedule after each full cycle instead of ending
		// it.
		bool isLoop = (motionData.Value.actionName == "Idle" || motionData.Value.actionName == "Forward" || 
						motionData.Value.actionName == "Back" || motionData.Value.actionName == "Guard");


		// Total length of all clips in seconds, e.g. clips of 0.5 and 0.8 give 1.3; the SE
		// coroutine uses it as the time of its end-of-cycle step.
		float maxframe = 0f;
		foreach(string name in animNames) {
			maxframe += modelCtr.GetAnimTime(name);
		}

		// アクションにアニメーションが指定されているか
		if( animNames.Length > 0)
		{
			this.nowActionName = actionName;

			// Stopping both earlier coroutines first keeps an older motion from queuing clips,
			// playing SEs or invoking the new callback.
			if(this.waitIEnr != null) {
				battleEn.StopCoroutine(this.waitIEnr);
				this.waitIEnr = null;
			}
			if(this.waitSeIEnr != null) {
				battleEn.StopCoroutine(this.waitSeIEnr);
				this.waitSeIEnr = null;
			}
			// アニメーション処理コルーチンに
			this.waitIEnr = this.PlayMotionCoroutine(animNames, motionData.Value.reverseFlag);

			battleEn.StartCoroutine(this.waitIEnr);

			// SE処理コルーチンに
			this.waitSeIEnr = this.PlayMotionSeCoroutine(animNames, maxframe, seFramelist, seIDlist, isLoop);

			battleEn.StartCoroutine(this.waitSeIEnr);
		}
		// アニメーションがない場合は処理を呼び出しただけで終了
		else if(endCallback != null)
		{
			endCallback();
			endCallback = null;
		}
	}

	public void PlayAndStopMotion(Action animEndCallback, string actionName, int motionCombo = 0) 
	{
		StartCoroutine (this.PlayAndStopMotionCoroutine(animEndCallback, actionName, motionCombo));
	}

	private IEnumerator PlayAndStopMotionCoroutine(Action animEndCallback, string actionName, int motionCombo = 0)
	{
		PlayMotion (animEndCallback, actionName, motionCombo);
		// The one-frame wait lets PlayMotion start its clip before Stop halts the animation.
		yield return null;
		Stop ();
	}

	//アニメーション終了待ちコルーチン
	private IEnumerator PlayMotionCoroutine(string[] animName, bool reverseFlag)
	{
		int cnt = 0;
		while(cnt < animName.Length) {
			// Without a callback every clip is started in this single pass with no yield: the
			// first plays and the rest are queued behind it.
			if(endCallback == null) {
				// 重ねて再生
				if(!reverseFlag) {
					if(cnt == 0)
						modelCtr.PlayAnimation(animName[cnt], 1f);
					else
						modelCtr.PlayQueuedAnimation(animName[cnt], 1.0f, false);
				}
				else {
					if(cnt == 0)
						modelCtr.ReversePlayAnimation(animName[cnt]);
					else
						modelCtr.ReversePlayQueuedAnim(animName[cnt]);
				}
			}
			else {
				// エフェクトから呼ばれる場合はモーションの終了を持ってコールバック
				if(!reverseFlag)
					modelCtr.PlayAnimation(animName[cnt], 1f);
				else
					modelCtr.ReversePlayAnimation(animName[cnt]);
				// With a callback each clip plays on its own and the loop waits frame by frame
				// until it stops, so the callback comes after the last clip.
				do
				{
					yield return null;
				}
				while(modelCtr.CheckIsPlayingAnim(animName[cnt]));
			}
			cnt++;
		}
		if(endCallback != null)
		{
			endCallback();
			endCallback = null;
		}
	}

	//SE再生コルーチン
	private IEnumerator PlayMotionSeCoroutine(string[] animName, float maxframe, List<int> frames, List<int> ids, bool isLoop)
	{
		bool isEnd = false;	// アニメーション終了判定用
		bool isSet = false;	// リスト参照済みかの判定用
		int listIdx = -1;	// リストを追ってる引数
		int nextFrame = -1;	// 次に来るSEのフレーム
		int nextID = -1;	// 次に来るSEのID
		
		float nowFrame = 0;	// 経過フレーム
		float playTime = 0;	// SE再生タイミング(s)
		
		while(!isEnd)
		{
			isSet = false;
			// Scans forward from the last used entry for the first frame not earlier than the
			// current one, so out-of-order entries are passed over: for frames 10, 5, 20, it uses
			// 10, skips 5, then uses 20.
			for(int cnt = listIdx+1; cnt<frames.Count; cnt++)
			{
				if(nextFrame <= frames[cnt]) {
					listIdx = cnt;
					nextFrame = frames[listIdx];
					nextID = ids[listIdx];
					isSet = true;
					break;
				}
			}
			// 最後までリストを参照しなかった
			if(!isSet) {
				// No entry is left, so the wait runs until the full motion length; ID 0 marks this
				// step as playing no SE.
				playTime = maxframe;
				nextID = 0;
			}
			else {
				playTime = nextFrame / Configuration.ANIMATION_FRAMERATE;
			}
			// 再生タイミングまでループ
			do
			{
				// アニメーション終了判定
				isEnd = true;
				// The motion counts as ended once none of its clips is playing; this is checked
				// before every wait, so stopping the animation ends the coroutine.
				foreach(string name in animName) {
					if(modelCtr.CheckIsPlayingAnim(name)) {
						isEnd = false;
						break;
					}
				}
				if(isEnd)
					break;

				// Elapsed seconds come from BattleTimeManager's delta time and are compared with
				// playTime in seconds.
				nowFrame += SingletonMonoBehaviour<BattleTimeManager>.Instance.GetDeltaTime(true);
				if(playTime > nowFrame)
					yield return null;
			}
			while(playTime > nowFrame);
			
			// アニメーション終了
			if(isEnd) {
				break;
			}
			// SE再生
			if(playTime == maxframe) {
				// アニメーションがループするならリセット
				if(isLoop) {
					// Resetting every index and timer makes the next cycle match from the first
					// entry again.
					listIdx = -1;
					nextFrame = -1;
					nextID = -1;
					nowFrame = 0;
					playTime = 0;
				}
				else {
					// SE再生が終わると同時にアニメーションが終わる場合は
					// ここを通りコルーチンを抜けるようにする
					isEnd = true;
				}
			}
			else if(nextID != 0)
				SoundManager.PlaySE((uint)nextID, false);
		}
	}
	//指定アクションが現在のアクションかチェック
	public bool CheckPlayMotion(string actionName)
	{
		Debug.Log("nowActionName");
		if(actionName == this.nowActionName) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sums the clip lengths of the motion; an unknown name gives 0.
	/// </summary>
	public float GetAnimTime(string actionName)
	{
		sMotionData? motionData = null;
		float animTime = 0f;
		//指定されたアクションのモーションデータを取得
		motionData = this.GetMotionData(actionName);

		//アニメーションの名前配列を取得
		string[] animNames = GetAnimName(motionData);

		//アニメーションの再生時間を取得して合計
		for(int cnt=0; cnt<animNames.Length; cnt++) {
			animTime += modelCtr.GetAnimTime(animNames[cnt]);
		}
		return (animTime);
	}

	/// <summary>
	/// Returns null when nothing matches; the loop does not stop at a match, so with duplicate
	/// names the last entry wins.
	/// </summary>
	private sMotionData? GetMotionData(string actionName)
	{
		sMotionData? motionData = null;
		foreach(sMotionData attackMotion in this.motions)
		{
			if(actionName == attackMotion.actionName)
			{
				motionData = attackMotion;
			}
		}

		return motionData;
	}

	//モーションデータからアニメーションの名前を取得
	private string[] GetAnimName(sMotionData? motionData)
	{
		// Null data or an entry with no clips gives an empty array, which callers treat as nothing
		// to play; every clip slot must be assigned because its name is read directly.
		string[] animNames = new string[0];
		if(motionData != null)
		{
			int animLength = motionData.Value.actionAnim.Length;
			if(animLength > 0)
			{
				animNames = new string[animLength];
				for(int cnt=0; cnt<animLength; cnt++)
				{
					animNames[cnt] = motionData.Value.actionAnim[cnt].name;
				}
			}
		}
		return animNames;
	}

	public void Stop()
	{
		// Halts a stored action coroutine and any coroutine started by the name "WaitTime" on this
		// component, then stops the model's animation.
		if(this.actAnimIEnr != null)
			base.StopCoroutine(this.actAnimIEnr);
		StopCoroutine("WaitTime");
		modelCtr.StopAnimation(string.Empty);
	}
	
	/// <summary>
	/// ノックバック用のアニメーションが設定されていれば、ノックバック処理を行う
	/// </summary>
	public virtual void KnockBack()
	{
		modelCtr.KnockBack();
	}
	
	/// <summary>
	/// モーションを一時停止
	/// </summary>
	public void Pause()
	{
		modelCtr.PauseAnim();
	}
	
	/// <summary>
	/// モーションの一時停止を解除
	/// </summary>
	public void Resume()
	{
		modelCtr.ResumeAnim();
	}
	
	/// <summary>
	/// モーションが一時停止状態か判定
	/// true:一時停止中, false:再生中
	/// </summary>
	public bool IsPause()
	{
		return modelCtr.IsPauseAnim();
	}
}
