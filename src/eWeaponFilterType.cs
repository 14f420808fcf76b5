/// <summary>
/// Eleven weapon filter types with sequential values 0 to 10, not bit flags.
/// </summary>
public enum eWeaponFilterType
{
	None,
	LargeSword,
	Axe,
	Spear,
	LongSword,
	Bow,
	Shield,
	Wand_MAG,
	Wand_ENH,
	Wand_JAM,
	Wand_HEAL
}
