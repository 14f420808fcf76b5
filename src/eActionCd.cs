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
