/*
 * Maps each GuardianListPattern value to two strings: a localized button label fetched through
 * UtilText.GetText, and a fixed content object name used for protocol. Both extension methods
 * switch over the same eight members and return an empty string for any other value, so a new
 * pattern needs a case in each switch.
 */
using System.Collections.Generic;
using ExtensionsEnum;

public static class GuardianListPatternEx
{
    // 버튼 이름
    public static string GetPatternName(this GuardianListPattern _pattern)
    {
        switch (_pattern)
        {
            // Each case passes a text key, not display text, so the shown label depends on the
            // localization table.
            case GuardianListPattern.List:
                return UtilText.GetText("GuardianList_Bar");
            case GuardianListPattern.Organization:
                return UtilText.GetText("GuardianOrganization_Bar");
            case GuardianListPattern.Reinforcement_BaseList:
                return UtilText.GetText("Guardian_PowerUp_Base_Bar");
            case GuardianListPattern.Reinforcement_MaterialList:
                return UtilText.GetText("Guardian_PowerUp_SelectMaterial_Bar");
            case GuardianListPattern.Evolution_list:
                return UtilText.GetText("Guardian_GradeUp_Base_Bar");
            case GuardianListPattern.Return:
                return UtilText.GetText("Guardian_Return");
            case GuardianListPattern.Jewel:
                return UtilText.GetText("Guardian_JewelEquip_Bar");
            case GuardianListPattern.PictorialBook:
                return UtilText.GetText("Common_Book");
        }

        // Values without a case get an empty label rather than an error.
        return string.Empty;
    }

    // protocol을 위한 컨텐츠 오브젝트 이름
    public static string GetPatternObjectName(this GuardianListPattern _pattern)
    {
        switch (_pattern)
        {
            // :보관함 선택
            case GuardianListPattern.List:
                // List and Return give distinct names, "MenuGuardianListReturn" and
                // "MenuGuardianReturn".
                return "MenuGuardianListReturn";
            case GuardianListPattern.Organization:
                return "MenuGuardianOrganizationEdit";
            case GuardianListPattern.Reinforcement_BaseList:
                return "MenuGuardianReinforcementBaseList";
            case GuardianListPattern.Reinforcement_MaterialList:
                return "MenuGuardianReinforcementMaterialList";
            case GuardianListPattern.Evolution_list:
                return "MenuGuardianEvolutionlist";
            case GuardianListPattern.Return:
                return "MenuGuardianReturn";
            case GuardianListPattern.Jewel:
                return "MenuGuardianJewel";
            case GuardianListPattern.PictorialBook:
                return "MenuGuardianPictorialBook";
        }

        // Callers receive an empty object name for unlisted patterns.
        return string.Empty;
    }
}
