/// <summary>
/// Sort keys valued 0 to 9 in order, with None set apart at 999.
/// </summary>
public enum eSortType
{
	Element,
	Weapon,
	Rarity,
	Cost,
	GetDate,
	Level,
	Hp,
	Atk,
	Def,
	Card_Id,
	None = 999
}
