/// <summary>
/// Maps each guardian detail draw pattern to the name of the object used for that pattern, with one
/// name per listed case. Any value the switch does not list falls through to an empty string, so
/// callers should check for an empty result.
/// </summary>
public static class GuardianDetailPatternEx
{
	public static string GetPatternObjectName(this MenuGuardianDetail.eDrawPattern _pattern)
	{
		switch(_pattern)
		{
			case MenuGuardianDetail.eDrawPattern.Detail:				return "MenuGuardianDetail";
			case MenuGuardianDetail.eDrawPattern.Reinforcement_Check:	return "MenuGuardianDetailReinforceCheck";
			case MenuGuardianDetail.eDrawPattern.Reinforcement_Material:return "MenuGuardianDetailReinforceMaterial";
			case MenuGuardianDetail.eDrawPattern.Evolution_Check:		return "MenuGuardianDetailEvolutionCheck";
			case MenuGuardianDetail.eDrawPattern.Evolution_Result:		return "MenuGuardianDetailEvolutionResult";
			case MenuGuardianDetail.eDrawPattern.Jewel:					return "MenuGuardianDetailJewel";
			case MenuGuardianDetail.eDrawPattern.PictorialBook:			return "MenuGuardianDetailPictorialBook";
			case MenuGuardianDetail.eDrawPattern.Other_User:			return "MenuGuardianDetailOtherUser";
		}

		return string.Empty;
	}
}
