/*
 * Fires once, the first time current HP falls below m_Param percent of max HP.
 */
using UnityEngine;

/// <summary>
/// 特性ルール1
/// HPが一定以上の時はスキルaを発動する、がそうじゃない時はスキルb発動
/// </summary>
public class BETraitRule_1 : BETraitRuleBase {

	public override bool CheckChangeTraitWithStatus () {
		if (!m_Enable) {
			return false;
		}
		// Example: with m_Param 50 and maxHP 1000, it fires at nowHP 499 but not at 500.
		if ((m_EnemyData.nowHP) < (m_EnemyData.maxHP * (m_Param / 100.0f))) {
			m_Enable = false;
			return true;
		}
		return false;
	}

}
