/*
 * Fires once when the defeated count of this enemy's own category reaches m_Param. The category is
 * looked up by category_cd as a string.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 特性ルール4
/// 自身の部族残り条件でスキル発動
/// </summary>
public class BETraitRule_4 : BETraitRuleBase {

	/// <summary>
	/// 死亡したらの条件判定
	/// </summary>
	public override bool CheckChangeTraitWithDeadCount (Dictionary<string, Dictionary<string, int>> dict)
	{
		if (!m_Enable) {
			return false;
		}
		Dictionary<string,int> dat = dict[m_EnemyData.category_cd.ToString()];		// 部族毎の数取得用
		int maxNum = -1;
		int nowNum = -1;
		if (dat.ContainsKey("MAX")) {
			maxNum = dat["MAX"];
		}
		if (dat.ContainsKey("NOW")) {
			nowNum = dat["NOW"];
		}
		if (maxNum == -1 || nowNum == -1) {
			return false;
		}
		// Example: category MAX 4, NOW 1 and m_Param 3 give 3 defeated, so it fires.
		if ((maxNum - nowNum) >= m_Param) {
			m_Enable = false;
			return true;
		}
		return false;
	}

}
