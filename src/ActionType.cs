/// <summary>
/// mst_card.action_cd values. Kizuna (bond) cards are the skill-strengthening material, code 12 as
/// Configuration.eCardActionCd.SkillStren.
/// </summary>
public enum ActionType
{
	Kizuna = 12,
}
