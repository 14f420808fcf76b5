using UnityEngine;

/// <summary>
/// 特性ルール
/// </summary>
public class BETraitRule_0 : BETraitRuleBase {
}
