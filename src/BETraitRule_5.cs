/*
 * Fires once when every enemy still alive belongs to this enemy's category. It compares NOW in
 * "ALL" with NOW in the category's entry.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 特性ルール5
/// 自分以外敵居なくなった時スキル発動
/// </summary>
public class BETraitRule_5 : BETraitRuleBase {

	/// <summary>
	/// 死亡したらの条件判定
	/// </summary>
	public override bool CheckChangeTraitWithDeadCount (Dictionary<string, Dictionary<string, int>> dict)
	{
		if (!m_Enable) {
			return false;
		}
		Dictionary<string,int> datAll = dict["ALL"];												// 敵全体の数
		Dictionary<string,int> dat = dict[m_EnemyData.category_cd.ToString()];		// 部族毎の数取得用
		int allNowNum = -1;
		int partyNowNum = -1;
		if (datAll.ContainsKey("NOW")) {
			allNowNum = datAll["NOW"];
		}
		if (dat.ContainsKey("NOW")) {
			partyNowNum = dat["NOW"];
		}
		if (allNowNum == -1 || partyNowNum == -1) {
			return false;
		}
		// Example: ALL NOW 2 with category NOW 2 fires, but ALL NOW 3 with category NOW 2 does
		// not.
		if (allNowNum == partyNowNum) {
			m_Enable = false;
			return true;
		}
		return false;
	}

}
