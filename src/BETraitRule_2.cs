/*
 * Fires once when the number of enemies defeated overall reaches m_Param, where that number is MAX
 * minus NOW in the "ALL" entry.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 特性ルール2
/// 敵全体の撃破数が一定以上でスキル発動
/// </summary>
public class BETraitRule_2 : BETraitRuleBase {

	/// <summary>
	/// 死亡したらの条件判定
	/// </summary>
	public override bool CheckChangeTraitWithDeadCount (Dictionary<string, Dictionary<string, int>> dict)
	{
		if (!m_Enable) {
			return false;
		}
		Dictionary<string,int> dat = dict["ALL"];
		int maxNum = -1;
		int nowNum = -1;
		if (dat.ContainsKey("MAX")) {
			maxNum = dat["MAX"];
		}
		if (dat.ContainsKey("NOW")) {
			nowNum = dat["NOW"];
		}
		// A missing MAX or NOW key leaves its value at -1, and the rule then reports no change.
		if (maxNum == -1 || nowNum == -1) {
			return false;
		}
		// Example: MAX 10, NOW 7 and m_Param 3 give 3 defeated, so it fires.
		if ((maxNum - nowNum) >= m_Param) {
			m_Enable = false;
			return true;
		}
		return false;
	}	
	
}
