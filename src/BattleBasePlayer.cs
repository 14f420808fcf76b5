// Playerのスクリプトの元

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract player base on top of BattleChara. It holds a status bar, action and motion
/// controllers, string-keyed attack effects, cached action coroutines and the skill to run.
/// Subclasses must implement Forward.
/// </summary>
public abstract class BattleBasePlayer : BattleChara
{
	/// <summary>
	/// Defaults to 1 and is read and written through sexCd.
	/// </summary>
	private byte sex_cd = 1;    // 性別(0:女 1:男)

	public BattlePlayer_StatusBar	statusBar		{ set; get; }		// ステータスバー

	public BattleActionControl		actionCtr		{ get; set; }		// 行動クラス

	public BattleMotionControl		motionCtr		{ get; set; }		// モーションクラス

	public Dictionary<string, BattleAttackEffect> attackEffectList { get; set; } // キャラが持つ攻撃エフェクトのリスト


	public IEnumerator actAnimPreparationIEnr { get; set; }				// バレットシュートの行動アニメーションのコルーチン

	public IEnumerator actAnimIEnr { get; set; }						// バレットシュートの行動アニメーションのコルーチン

	public BattleSkillBase runSkill { get; set; }						// 行動として実行するスキルのキャッシュ


	// 性別 0が女
	public byte sexCd
	{
		get { return sex_cd; }
		set { sex_cd = value; }
	}

	// バトル用アイデンティティ
	public ulong user_id { get; protected set; }

	// 前進して攻撃
    public abstract IEnumerator Forward(List<BattleChara> targetList, float offset = 0f, bool isInitPos = false);

	// モデルコントローラーに渡すエフェクト用の対象GameObject
	public virtual List<BattleChara> GetCreateEffectTargetList(BattleAttackEffect.eLocation locationType)
	{
		// The default returns a new empty list on each call; subclasses override it to supply the
		// effect targets.
		return new List<BattleChara>();
	}
}
