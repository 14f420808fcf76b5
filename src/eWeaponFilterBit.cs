/// <summary>
/// Weapon bit flags: Shield 192 joins 64 and 128, Wand 3840 joins 256 through 2048, and All 4095.
/// </summary>
public enum eWeaponFilterBit
{
	None,
	None_Weapon = 1,
	LargeSword = 2,
	Axe = 4,
	Spear = 8,
	LongSword = 16,
	Bow = 32,
	Shield_Attack = 64,
	Shield_Defence = 128,
	Wand_Attack = 256,
	Wand_Enhancement = 512,
	Wand_Jamming = 1024,
	Wand_Heal = 2048,
	Shield = 192,
	Wand = 3840,
	All = 4095
}
