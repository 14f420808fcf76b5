// Stand-in for the game's card role codes eActionCd (own code, written from the game's callers).
/// <summary>Card role codes of mst_card.action_cd, Attack = 1 to Magic = 8 (0 is a material).</summary>
public enum eActionCd
{
	Attack = 1,
	Break,
	Defence,
	Jamming,
	Enhancement,
	Cure,
	Rapid,
	Magic,
}
