/// <summary>
/// 特性ルール6
/// </summary>
public class BETraitRule_6 : BETraitRuleBase {

	// スキル発動毎に処理
	public override bool CheckChangeTraitWithSkillEnd () {
		// Fires after every skill and never clears m_Enable.
		return true;
	}
}
