using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 基底クラス
/// </summary>
public class BETraitRuleBase : MonoBehaviour {

	protected	BattleEnemy		m_EnemyData;
	protected	int				m_Param;

	/// <summary>
	/// Once a rule fires, it clears this so it fires only once per enemy.
	/// </summary>
	protected bool m_Enable = true; // 条件ルール１回実行判定用
	
	/// <summary>
	/// Must be called before any check. The meaning of param depends on the rule.
	/// </summary>
	public void SetupInit(BattleEnemy be,int param){
		m_EnemyData	= be;
		m_Param		= param;
	}

	/// <summary>
	/// 常時監視系
	/// </summary>
	public virtual bool CheckChangeTraitWithStatus () {
		return	false;
	}
	
	/// <summary>
	/// 特性変化判定（スキル終了後）
	/// </summary>
	public virtual bool CheckChangeTraitWithSkillEnd () {
		return	false;
	}

	/// <summary>
	/// 特性変化判定（死亡後）
	/// </summary>
	public virtual bool CheckChangeTraitWithDeadCount (Dictionary<string, Dictionary<string, int>> dict) {
		return	false;
		
	}
	
	/// <summary>
	/// BGM操作
	/// </summary>
	public virtual bool BGMSwitch(){return	true;}

	/// <summary>
	/// スキル変更
	/// </summary>
	public virtual void ChangeSkill(){

	}

}
