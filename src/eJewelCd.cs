/// <summary>
/// Jewel codes: stat kinds 0 to 4, guard kinds 100 to 106, and Max at 107.
/// </summary>
public enum eJewelCd
{
	None,
	Hp,
	Atk,
	Def,
	Energy,
	GuardNone = 100,
	GuardBurn,
	GuardFrozen,
	GuardParalysis,
	GuardDarkness,
	GuardSleep,
	GuardPoison,
	Max
}
