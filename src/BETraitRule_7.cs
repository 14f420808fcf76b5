/*
 * Returns false from BGMSwitch, the value its summary ties to silence.
 */
using UnityEngine;

public class BETraitRule_7 : BETraitRuleBase {

	/// <summary>
	/// BGMを流すかどうか（falseの場合無音になる）
	/// </summary>
	public override bool BGMSwitch()
	{
		return false;
	}

}
