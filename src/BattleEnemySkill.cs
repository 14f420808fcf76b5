/*
 * Runs one enemy skill. Initalize stores the enemy, its master skill row, the model control and
 * the callbacks. CalcTarget then fills either targetEnemys or targetPlayers according to
 * target_cd, and SkillInitLoad loads and attaches the effect. ActSkill plays the skill and, for
 * special moves, disables attacks and shows a cut-in that EndActSkill removes. SetPower fixes atk,
 * and SkillHit applies damage, healing or a state change according to skill_type_cd. Effects on
 * enemies run only when ActSkill was given ismine true, and most effects on players reach only the
 * first BattlePlayer in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using LC.Client.WrapAPI;
using ClientDataDefine;
using Master;

using LC.Client.Enums.Types;

using LC.Client.AssetBundle;

/// <summary>
/// 敵操作
/// </summary>
public class BattleEnemySkill : MonoBehaviour {

	/// <summary>
	/// These values are compared with mstSkill.target_cd. The "Own" codes target enemies and the
	/// "Enemy" codes target players.
	/// </summary>
	private enum eTargetType
	{
		TargetSelf = 1,
		TargetOwnPos = 2, 
		TargetOwnPosAll = 3,
		TargetEnemyPos = 4,
		TargetEnemyPosAll = 5
	};

	protected BattleModelControl	battleModelControl;	
	protected Action 					endSkillcallback;
	/// <summary>
	/// Called by the heal paths to get the hit count that is passed to CalcHeal.
	/// </summary>
	protected Func<int> 				hitSkillcallback;

	/// <summary>
	/// 敵のハンドル　味方含む
	/// </summary>
	public List<BattleEnemy> targetEnemys;
	/// <summary>
	/// プレイヤのハンドル　敵含む
	/// </summary>
	public List<BattleBasePlayer> targetPlayers;

	private Vector3 startPos;

	/// <summary>
	/// Set only when SkillInitLoad manages to load an effect object, so every use checks it for
	/// null.
	/// </summary>
	protected BattleAttackEffect attackEffect;
	/// <summary>
	/// スレイブ側が持つスキル情報
	/// </summary>
	protected mst_enemy_skill mstSkill;

	/// <summary>
	/// 対象との差分込みの攻撃値
	/// </summary>
	protected uint atk;

	/// <summary>
	/// ヒット回数
	/// </summary>
	protected int hitCount;

	/// <summary>
	/// 自身のハンドル
	/// </summary>
	protected BattleEnemy thisEnemy;

	/// <summary>
	/// Set by ActSkill. The enemy-side hit methods return early while it is false, so ActSkill must
	/// run before SkillHit.
	/// </summary>
	private bool isMine;

	public ulong skill_motion {
		get {
			return mstSkill.skill_motion;
		}
	}

	public bool special_move_flag {
		get {
			return mstSkill.special_move_flag;
		}
	}

	//エフェクトキー
	private ulong effKey=0;

	/// <summary>
	/// Releases the loaded effect asset through its key. Zero means nothing is held, and resetting
	/// to zero stops a second release.
	/// </summary>
	void OnDestroy(){
		if(effKey!=0){
			ResourcesLoad.Unload(effKey);
			effKey=0;
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary> 
	public void Initalize(BattleEnemy battleEnemy, mst_enemy_skill master_enemy_skill, BattleModelControl modelRootCtr, Func<int> hitcallback, Action endcallback, int _hitCount) {
		// Clears both target lists, so targets from an earlier skill are not hit until CalcTarget
		// refills them.
		targetEnemys = null;
		targetPlayers = null;
		thisEnemy = battleEnemy;
		battleModelControl = modelRootCtr;
		endSkillcallback = endcallback;
		hitSkillcallback = hitcallback;
		mstSkill = master_enemy_skill;
		// This stored count is what GetHitCount returns. The heal paths use the callback's value
		// instead.
		hitCount = _hitCount;
	}
	
	/// <summary>
	/// ターゲティング処理
	/// </summary> 
	public virtual bool CalcTarget (BattleEnemy my) {
		bool targetFlag = false;

		// A target_cd outside the five known codes returns false and leaves both lists as they
		// were.
		switch (mstSkill.target_cd) {
		case (int)eTargetType.TargetSelf:
			targetFlag = true;
			targetEnemys = new List<BattleEnemy> ();
			targetEnemys.Add (my);
			break;
		case (int)eTargetType.TargetOwnPos:
			targetFlag = CalcEnemyTarget (false);
			break;
		case (int)eTargetType.TargetOwnPosAll:
			targetFlag = CalcEnemyTarget (true);
			break;
		case (int)eTargetType.TargetEnemyPos:
			targetFlag = CalcPlayerTarget (false);
			break;
		case (int)eTargetType.TargetEnemyPosAll:
			targetFlag = CalcPlayerTarget (true);
			break;
		}
		return targetFlag;
	}

	/// <summary>
	/// エネミーターゲット計算
	/// </summary> 
	/// <returns>ターゲットがいればtrue</returns>
	/// <param name="allTarget">If set to <c>true</c> all target.</param>
	protected virtual bool CalcEnemyTarget (bool allTarget)
	{
		// The range passed is always Long. The manager's list replaces targetEnemys, and an empty
		// list means the skill has no target.
		Configuration.eAttackRange rangeType = Configuration.eAttackRange.Long;
		targetEnemys = SingletonMonoBehaviour<BattleEnemyManager>.Instance.CalcDamageTarget(allTarget, rangeType);
		if (targetEnemys.Count==0) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// プレイヤターゲット計算
	/// </summary> 
	/// <returns>ターゲットがいればtrue</returns>
	/// <param name="allTarget">If set to <c>true</c> all target.</param>
	protected virtual bool CalcPlayerTarget (bool allTarget) {
		// 常に一人目は入れる
		targetPlayers = new List<BattleBasePlayer> ();
		// The aimed player is added first so it sits at index 0, which GetTarget and the
		// single-target hit paths rely on.
		var targetPlayer = SingletonMonoBehaviour<BattlePlayerManager>.Instance.GetAimPlayer ( thisEnemy.aim_user_id );
		if(targetPlayer!=null) targetPlayers.Add (targetPlayer);

		if (allTarget) {
			// Multi-targets are appended and duplicates are skipped: aim A with the list [B, A]
			// gives [A, B].
			var targetList = SingletonMonoBehaviour<BattlePlayerManager>.Instance.GetMultiTargets();
			foreach(var target in targetList){
				if (!targetPlayers.Contains (target)) {
					targetPlayers.Add (target);
				}
			}
		}
		// The list is empty only when no aimed player is found and no multi-target is added.
		if (targetPlayers.Count==0) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// スキル初期ロード
	/// </summary> 
	public virtual IEnumerator SkillInitLoad (string effectName, Action endCallback) {
		yield return null;

		bool loadEnd = false;

		// エフェクトロード
		StartCoroutine( ResourcesLoad.LoadEnemyEffect(effectName, (key,obj)=>{
			// The key is stored even if no object loaded, so OnDestroy can still release it.
			this.effKey = key;
			if (obj != null) {
				var clone = (GameObject)GameObject.Instantiate(obj);
				var ptr = clone.transform;
				// The clone is first parented to the model control and zeroed there to take its
				// position. It is then moved under rootTrans, and because Unity keeps the world
				// transform when a parent changes, it stays at the model's spot.
				ptr.parent = battleModelControl.transform;
				ptr.localPosition = Vector3.zero;
				ptr.localScale = Vector3.one;
				ptr.localRotation = Quaternion.Euler (0, 0, 0);
				ptr.parent = battleModelControl.rootTrans;
				attackEffect = clone.GetComponent<BattleAttackEffect> ();
				attackEffect.InitializeBase (null, thisEnemy.GetCreateEffectTargetList, true);
			}
			// loadEnd is set whether or not the object loaded, so the wait below always ends. If
			// loading failed, attackEffect stays null.
			loadEnd = true;
			return;
		}));

		// エフェクトロード待ち
		while (!loadEnd) { yield return null;}

		// Runs once the load callback has fired, at least one frame after the coroutine starts.
		if (endCallback != null) { endCallback (); }
	}

	/// <summary>
	/// スキル発動
	/// </summary> 
	public virtual void ActSkill (bool ismine) {
		isMine = ismine;
		if ( attackEffect != null) {
			attackEffect.PlayEffect();
		}
		// Special moves lock attacks on both managers and show the boss cut-in. Each such ActSkill
		// needs a matching EndActSkill to release the lock.
		if (mstSkill.special_move_flag) {

			SingletonMonoBehaviour<BattlePlayerManager>.Instance.changeDisableAttack(true);
			SingletonMonoBehaviour<BattleEnemyManager>.Instance.changeDisableAttack(true);
			//必殺スキルの演出を表示する
			SingletonMonoBehaviour<BattleCutInFactory>.Instance.BossSkillObject.disp(mstSkill.skill_name,thisEnemy);
		}
	}

	/// <summary>
	/// スキル終了
	/// </summary> 
	public virtual void EndActSkill () {
		if (mstSkill.special_move_flag) {
			SingletonMonoBehaviour<BattlePlayerManager>.Instance.changeDisableAttack(false);
			SingletonMonoBehaviour<BattleEnemyManager>.Instance.changeDisableAttack(false);
			//演出を削除する
			SingletonMonoBehaviour<BattleCutInFactory>.Instance.BossSkillObject.delete();
		}
	}

	/// <summary>
	/// アニメ中チェック
	/// </summary> 
	protected bool CheckIsPlayingAnim (string animName) {
		return battleModelControl.CheckIsPlayingAnim (animName);
	}

	/// <summary>
	/// 現在の攻撃ヒット数取得
	/// </summary> 
	public int GetHitCount ()
	{
		return hitCount;
	}

	/// <summary>
	/// １ターゲット取得
	/// </summary> 
	public BattleChara GetTarget ()
	{
		BattleChara target = null;
		// Picks the first entry of whichever list the target code uses. It returns null if that
		// list is null or empty, or if the code is unknown.
		switch (mstSkill.target_cd) {
		case (int)eTargetType.TargetSelf:
		case (int)eTargetType.TargetOwnPos:
		case (int)eTargetType.TargetOwnPosAll:
			if (targetEnemys != null && targetEnemys.Count != 0) {
				target = targetEnemys [0];
			}
			break;
		case (int)eTargetType.TargetEnemyPos:
		case (int)eTargetType.TargetEnemyPosAll:
			if (targetPlayers != null && targetPlayers.Count != 0) {
				target = targetPlayers [0];
			}
			break;
		}
		return target;
	}

	/// <summary>
	/// 複数ターゲット取得
	/// </summary> 
	public List<BattleChara> GetTargetList ()
	{
		List<BattleChara> targetList = new List<BattleChara> ();
		if (targetEnemys != null && targetEnemys.Count != 0) {
			targetList = targetEnemys.ConvertAll (x => (BattleChara)x);
		}
		// When both lists hold entries, the player list wins because it overwrites the enemy
		// conversion.
		if (targetPlayers != null && targetPlayers.Count != 0) {
			targetList = targetPlayers.ConvertAll (x => (BattleChara)x);
		}
		return targetList;
	}

	/// <summary>
	/// ターゲットにかける力を計算して設定
	/// </summary> 
	public void SetPower (float power) {
		// Buff and debuff types leave atk at 0, because their state changes read mstSkill.param
		// directly.
		uint value = 0;
		switch ((BattleSkillBase.eSkillType)mstSkill.skill_type_cd) {
		case BattleSkillBase.eSkillType.DamageFixedValue:
		case BattleSkillBase.eSkillType.HealFixedValue:
			value = (uint)(mstSkill.param);
			break;
		case BattleSkillBase.eSkillType.DamageAtkParcent:
			// The float result is cut down to a whole number: power 99 and param 50 give 49.5, so
			// atk becomes 49.
			value = (uint)(power * (mstSkill.param / 100f));
			break;
		case BattleSkillBase.eSkillType.DamageFixedValueAtkPlus:
			// Example: power 200 plus param 50 gives 250.
			value = (uint)(power + (mstSkill.param));
			break;
		case BattleSkillBase.eSkillType.HealPercent:
			// Based on the caster's own max HP, not power: maxHP 1000 and param 20 give 200.
			value = (uint)(thisEnemy.maxHP * (mstSkill.param / 100f));
			break;
		case BattleSkillBase.eSkillType.AtkUpFixedValue:
		case BattleSkillBase.eSkillType.AtkUpPercent:
		case BattleSkillBase.eSkillType.DefUpFixedValue:
		case BattleSkillBase.eSkillType.DefUpPercent:
		case BattleSkillBase.eSkillType.EnergyUpFixedValue:
		case BattleSkillBase.eSkillType.EnergyUpPercent:
		case BattleSkillBase.eSkillType.AtkDownFixedValue:
		case BattleSkillBase.eSkillType.AtkDownPercent:
		case BattleSkillBase.eSkillType.DefDownFixedValue:
		case BattleSkillBase.eSkillType.DefDownPercent:
		case BattleSkillBase.eSkillType.EnergyDownFixedValue:
		case BattleSkillBase.eSkillType.EnergyDownPercent:
			break;
		default:
			// Any unlisted type multiplies power by the raw param: power 200 and param 2 give 400.
			value = (uint)(power * mstSkill.param);
			break;
		}
		atk = value;
	}

	/// <summary>
	/// スキル発動 ダメージなどの処理之
	/// 子クラスでこいつを継承する場合は１層目に指定すること
	/// </summary> 
	public virtual void SkillHit () {
		// One-element arrays holding the skill's element and a zero weapon code, passed on to
		// AddChangeInState.
		byte[] attr = {mstSkill.element_cd};
		byte[] weaponCd = new byte[1];
		switch ((BattleSkillBase.eSkillType)mstSkill.skill_type_cd) {
		case BattleSkillBase.eSkillType.DamageFixedValue:
		case BattleSkillBase.eSkillType.DamageFixedValueAtkPlus:
		case BattleSkillBase.eSkillType.DamageAtkParcent:
			// Damage goes to players whenever targetPlayers is set. Heals below go to enemies
			// whenever targetEnemys is set.
			if (targetPlayers != null) {
				SkillHitPlayer ();
			} else if (targetEnemys != null) {
				SkillHitEnemy ();
			}
			break;
		case BattleSkillBase.eSkillType.HealFixedValue:
		case BattleSkillBase.eSkillType.HealPercent:
			if (targetEnemys != null) {
				SkillHitHealEnemy ();
			} else if (targetPlayers != null) {
				SkillHitHealPlayer ();
			}
			break;
		case BattleSkillBase.eSkillType.AtkUpFixedValue:
			// Up types pass false and go to enemies, Down types pass true and go to players. Each
			// lasts for mstSkill.timer under ActionSeconds.
			SkillHitChangeInStateTarget (false, BattleChangeInState.eChangeInState.AtkUPAdd, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.AtkUpPercent:
			SkillHitChangeInStateTarget (false, BattleChangeInState.eChangeInState.AtkUPMultiplication, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.AtkDownFixedValue:
			SkillHitChangeInStateTarget (true, BattleChangeInState.eChangeInState.AtkDownAdd, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.AtkDownPercent:
			SkillHitChangeInStateTarget (true, BattleChangeInState.eChangeInState.AtkDownMultiplication, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.DefUpFixedValue:
			SkillHitChangeInStateTarget (false, BattleChangeInState.eChangeInState.DefUPAdd, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.DefUpPercent:
			SkillHitChangeInStateTarget (false, BattleChangeInState.eChangeInState.DefUPMultiplication, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.DefDownFixedValue:
			SkillHitChangeInStateTarget (true, BattleChangeInState.eChangeInState.DefDownAdd, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.DefDownPercent:
			SkillHitChangeInStateTarget (true, BattleChangeInState.eChangeInState.DefDownMultiplication, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.EnergyUpFixedValue:
			SkillHitChangeInStateTarget (false, BattleChangeInState.eChangeInState.SpdUPAdd, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.EnergyUpPercent:
			SkillHitChangeInStateTarget (false, BattleChangeInState.eChangeInState.SpdUPMultiplication, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.EnergyDownFixedValue:
			SkillHitChangeInStateTarget (true, BattleChangeInState.eChangeInState.SpdDownAdd, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.EnergyDownPercent:
			SkillHitChangeInStateTarget (true, BattleChangeInState.eChangeInState.SpdDownMultiplication, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		case BattleSkillBase.eSkillType.DamagePercentCutElement:
			SkillHitChangeInStateTarget (false, BattleChangeInState.eChangeInState.DamageCut, BattleChangeInState.eLimitJudge.ActionSeconds, mstSkill.timer, attr, weaponCd);
			break;
		// Runs the player hit without damage, so PlayerDamageHit receives 0 and only the status
		// roll matters.
		case BattleSkillBase.eSkillType.BadStatusEstablishment:
			SkillHitPlayer(false);
			break;
		case BattleSkillBase.eSkillType.RegenerationFixedValue:
		case BattleSkillBase.eSkillType.RegenerationPercent:
			// Runs the enemy hit without damage, so only the status roll applies. It still needs
			// isMine.
			SkillHitEnemy(false);
			break;
		// These types, and any type not listed, do nothing here.
		case BattleSkillBase.eSkillType.RecoveryBadStatus:
		case BattleSkillBase.eSkillType.HateGetFixedValue:
			break;
		}
	}

	/// <summary>
	/// 対象プレイヤーHP回復
	/// </summary> 
	protected void SkillHitHealPlayer () {
		// This local shadows the field, so the heal uses the callback's count, not the stored
		// hitCount.
		int hitCount = hitSkillcallback.Invoke ();
		foreach (var target in targetPlayers) {
			BattlePlayer player = target as BattlePlayer;
			if (player == null) { continue; }
			long heal = player.CalcHeal (atk, hitCount);
			player.RecoveryHP(heal);
			// Only the first BattlePlayer in the list is healed. Entries that are not BattlePlayer
			// are skipped before it.
			break;
		}
	}

	/// <summary>
	/// 対象プレイヤー攻撃
	/// </summary> 
	protected void SkillHitPlayer (bool isDamage = true) {
		uint count = 100;
		foreach (var target in targetPlayers) {
			BattlePlayer player = target as BattlePlayer;
			if (player == null) { continue; }
			long damageValue = 0;
			if (isDamage) {
				damageValue = player.CalcDamage ((float)atk, thisEnemy.attr, true);
			}
			player.PlayerDamageHit (thisEnemy, damageValue, thisEnemy.attr, count, string.Empty, true, 0, isDamage);
			// Random.Range with int bounds returns 0 to 99, so a rate of 30 succeeds on rolls 0 to
			// 29, a 30% chance. A rate of 0 never succeeds and 100 always does, and dead players
			// are skipped.
			if (mstSkill.change_in_status_cd != 0 && !player.IsDead ()) {
				int rand = UnityEngine.Random.Range (0, 100);
				if (rand < mstSkill.change_in_status_rate) {
					player.AddChangeInState ((BattleChangeInState.eChangeInState)mstSkill.change_in_status_cd, BattleChangeInState.eMakerState.Skill, mstSkill.param, mstSkill.timer, 0f);
				}
			}
			// Only the first BattlePlayer is hit, even for skills that gathered several player
			// targets.
			break;
		}
	}

	/// <summary>
	/// 対象敵HP回復
	/// </summary> 
	protected void SkillHitHealEnemy () {
		if (!isMine) { return; }
		// The callback is called once, and its count is used for every enemy healed.
		int hitCount = hitSkillcallback.Invoke ();
		foreach (BattleEnemy target in targetEnemys) {
			long heal = target.CalcHeal (atk, hitCount);
			target.RecoveryHP(heal);
		}
	}
	
	/// <summary>
	/// 対象敵単純攻撃
	/// </summary> 
	/// <param name="isDamage">ダメージを与えるかどうか</param>
	protected void SkillHitEnemy (bool isDamage = true) {
		if (!isMine) { return; }
		// Every enemy in the list is processed. Break points are added only on damaging hits, and
		// each enemy gets its own status roll like the one for players.
		foreach (BattleEnemy target in targetEnemys) {
			long damageValue = 0;
			if (isDamage) {
				damageValue = target.CalcDamage ((float)atk, thisEnemy.attr, true);
				target.EnemyDamageHit (null, damageValue, 100, thisEnemy.attr, 0);
				target.AddBreakPoint (0, 0);
			}
			if (mstSkill.change_in_status_cd != 0 && !target.IsDead ()) {
				int rand = UnityEngine.Random.Range (0, 100);
				if (rand < mstSkill.change_in_status_rate) {
					target.AddChangeInState ((BattleChangeInState.eChangeInState)mstSkill.change_in_status_cd, BattleChangeInState.eMakerState.Skill, mstSkill.param, mstSkill.timer, 0f);
				}
			}
		}
	}

	/// <summary>
	/// プレイヤー/エネミー状態変化スキル発動（秒数で判定するパターン）
	/// </summary> 
	/// <param name="stateType">State type.</param>
	/// <param name="judgeType">Judge type.</param>
	/// <param name="targetAttr">Target attr.</param>
	/// <param name="targetWeaponCd">Target weapon cd.</param>
	protected void SkillHitChangeInStateTarget (bool isPlayer, BattleChangeInState.eChangeInState stateType, BattleChangeInState.eLimitJudge judgeType, float JudgeMaxSeconds, byte[] targetAttr, byte[] targetWeaponCd) {
		// The player branch ignores isMine and affects only the first BattlePlayer. The enemy
		// branch needs isMine and affects every listed enemy.
		if (isPlayer) {
			foreach (var target in targetPlayers) {
				BattlePlayer player = target as BattlePlayer;
				if (player == null) { continue; }
				// The seconds value comes before param here, while the count overload below passes
				// param first and the count in the sixth slot.
				player.AddChangeInState (stateType, judgeType, BattleChangeInState.eMakerState.Skill, JudgeMaxSeconds, mstSkill.param, 0, targetAttr, targetWeaponCd);
				break;
			}
		} else {
			if (!isMine) { return; }
			foreach (BattleEnemy target in targetEnemys) {
				target.AddChangeInState (stateType, judgeType, BattleChangeInState.eMakerState.Skill, JudgeMaxSeconds, mstSkill.param, 0, targetAttr, targetWeaponCd);
			}
		}
	}
	
	/// <summary>
	/// プレイヤー/エネミー状態変化スキル発動（回数で判定するパターン）
	/// </summary> 
	/// <param name="stateType">State type.</param>
	/// <param name="judgeType">Judge type.</param>
	/// <param name="targetAttr">Target attr.</param>
	/// <param name="targetWeaponCd">Target weapon cd.</param>
	protected void SkillHitChangeInStateTarget (bool isPlayer, BattleChangeInState.eChangeInState stateType, BattleChangeInState.eLimitJudge judgeType, int JudgeMaxCount, byte[] targetAttr, byte[] targetWeaponCd) {
		if (isPlayer) {
			foreach (var target in targetPlayers) {
				BattlePlayer player = target as BattlePlayer;
				if (player == null) { continue; }
				player.AddChangeInState (stateType, judgeType, BattleChangeInState.eMakerState.Skill, mstSkill.param, 0, JudgeMaxCount, targetAttr, targetWeaponCd);
				break;
			}
		} else {
			if (!isMine) { return; }
			foreach (BattleEnemy target in targetEnemys) {
				target.AddChangeInState (stateType, judgeType, BattleChangeInState.eMakerState.Skill, mstSkill.param, 0, JudgeMaxCount, targetAttr, targetWeaponCd);
			}
		}
	}

	private long CalcEnhanceJamming(uint attack)
	{
		int hitCount = hitSkillcallback.Invoke ();
		return thisEnemy.CalcEnhanceJamming(atk, hitCount);
	}

	/// <summary>
	/// ポーズ
	/// </summary> 
	public void Pause () {
		// Pause and Resume only forward to the effect when one was loaded.
		if (attackEffect != null) {
			attackEffect.Pause ();
		}
	}

	/// <summary>
	/// 再開
	/// </summary> 
	public void Resume () {
		if (attackEffect != null) {
			attackEffect.Resume ();
		}
	}

	/// <summary>
	/// スキル消えるときに消えたい系統
	/// </summary> 
	public void DestroyEffect () {
		// Ends the effect before destroying its GameObject. The field still refers to the
		// destroyed effect afterwards.
		if (attackEffect != null) {
			attackEffect.End ();
			Destroy (attackEffect.gameObject);
		}
	}
}
