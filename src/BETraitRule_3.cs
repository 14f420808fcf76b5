/*
 * Fires once when at most one enemy remains overall, meaning MAX minus NOW in "ALL" reaches MAX
 * minus 1.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 特性ルール3
/// 敵全体残り条件でスキル発動
/// </summary>
public class BETraitRule_3 : BETraitRuleBase {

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
		if (maxNum == -1 || nowNum == -1) {
			return false;
		}
		// Example: with MAX 5 it fires when NOW is 1 or 0. m_Param is not read here.
		if ((maxNum - nowNum) >= (maxNum-1)) {
			m_Enable = false;
			return true;
		}
		return false;
	}	
	
}
