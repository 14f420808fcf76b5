/// <summary>
/// Element bit flags: Five_element 31 joins Fire through Darkness, and All 63 adds Unknown 32.
/// </summary>
public enum eElementFilterBit
{
	None,
	Fire = 1,
	Water = 2,
	Wind = 4,
	Light = 8,
	Darkness = 16,
	Unknown = 32,
	Five_element = 31,
	All = 63
}
